// Stands in for the platform's typed access to object data: reads that check the stored type, writes, removals, labels.
using System;
using Cpl_Net;

namespace NetBase.Model.General
{
    public static partial class DataHelper
    {
        /// <summary>Reads the value under the key; false when it is missing or of another kind than asked.</summary>
        public static bool TryGetValue<T>(DataItem data, DataKey key, out T value)
        {
            value = default(T);
            DataItem node = data?.Find(key);
            if (node == null)
            {
                return false;
            }
            object v = node.Value;
            if (typeof(T) == typeof(DataItem))
            {
                value = (T)(object)node.Clone();
                return true;
            }
            if (v is T t)
            {
                value = t;
                return true;
            }
            if (typeof(T) == typeof(Ename) && (v is long || v is int))
            {
                value = (T)(object)new Ename(Convert.ToInt64(v));
                return true;
            }
            if (v == null || v is string || typeof(T) == typeof(string) || !(v is IConvertible))
            {
                return false;
            }
            Type target = typeof(T).IsEnum ? Enum.GetUnderlyingType(typeof(T)) : typeof(T);
            if (!typeof(IConvertible).IsAssignableFrom(target) || v is bool != (target == typeof(bool)))
            {
                return false;
            }
            object converted = Convert.ChangeType(v, target, System.Globalization.CultureInfo.InvariantCulture);
            value = typeof(T).IsEnum ? (T)Enum.ToObject(typeof(T), converted) : (T)converted;
            return true;
        }

        public static bool TryGetValue<T>(DtaFilePointer data, DataKey key, out T value)
        {
            return TryGetValue(data?.get(null), key, out value);
        }

        public static void SetValue(DtaFilePointer data, DataKey key, object value)
        {
            data.set(key, value);
        }

        public static bool Remove(DataItem data, DataKey key)
        {
            return data != null && data.remove(key);
        }

        public static bool Remove(DtaFilePointer data, DataKey key)
        {
            return data != null && data.Remove(key);
        }

        /// <summary>The label of object data: its LABEL, else its type.</summary>
        public static Label GenToLabel(DataItem data)
        {
            string text;
            if (!TryGetValue(data, DataKeys.Label, out text))
            {
                TryGetValue(data, DataKeys.Type, out text);
            }
            return Label.Parse(text ?? string.Empty);
        }
    }
}
