// Stands in for the platform's definition factory: a type's definition read from its attributes (*HZ_<type>*/GEN).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Cpl_Net;
using PLATIUM.Model.Data.Objects;

namespace Ath_CSharp.Data
{
    public static partial class Factory
    {
        private static Dictionary<string, Type> _DefinitionTypes;
        private static readonly ConditionalWeakTable<DefinitionObject, DataItem> _ReadData = new ConditionalWeakTable<DefinitionObject, DataItem>();

        /// <summary>The definition of the type as its attributes hold it now; null for a type without a definition class.</summary>
        public static DefinitionObject ReadDefinition(string objType)
        {
            DefinitionObject definition = CreateDefinition(objType);
            if (definition == null)
            {
                return null;
            }
            using (var attributes = new AttributeMgr(objType))
            {
                definition.Data = attributes.gen_from_cfg() ?? new DataItem();
            }
            _ReadData.Add(definition, definition.Data.Clone());
            return definition;
        }

        /// <summary>
        /// The definition written to the type's attributes: the attributes it changed since it was read (all it holds
        /// when it was not read) replace the stored ones; the others stay as stored (hatch, layer, label written meanwhile).
        /// </summary>
        public static DataItem WriteDefinition(DefinitionObject definition)
        {
            DataItem gen = GetGendata(definition);
            if (definition?.Type != null)
            {
                var attributes = new AttributeMgr(definition.Type);
                DataItem read;
                _ReadData.TryGetValue(definition, out read);
                DataItem stored = attributes.gen_from_cfg() ?? new DataItem();
                foreach (object key in gen.Children.Concat(read?.Children ?? Enumerable.Empty<KeyValuePair<object, DataItem>>()).Select(c => c.Key).Distinct())
                {
                    if (read == null || !Same(gen.Find(key), read.Find(key)))
                    {
                        stored.set(key, gen.Find(key));
                    }
                }
                attributes.gen_to_cfg(stored);
                gen = stored;
            }
            return gen;
        }

        /// <summary>Whether two data trees hold the same values under the same keys (both missing counts as same).</summary>
        private static bool Same(DataItem a, DataItem b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            return Equals(a.Value, b.Value) && a.Count == b.Count && a.Children.All(c => Same(c.Value, b.Find(c.Key)));
        }

        /// <summary>The definition's data with its type, without storing it.</summary>
        public static DataItem GetGendata(DefinitionObject definition)
        {
            DataItem gen = definition?.Data?.Clone() ?? new DataItem();
            if (definition?.Type != null)
            {
                gen.set("TYPE", definition.Type);
            }
            return gen;
        }

        /// <summary>The platform's types that load here (the views need WPF, which may be missing).</summary>
        private static Type[] LoadableTypes()
        {
            try
            {
                return typeof(DefinitionObject).Assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }

        /// <summary>Whether the type is a definition class that can be made (one that cannot load here is none).</summary>
        private static bool IsDefinition(Type type)
        {
            try
            {
                return typeof(DefinitionObject).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        private static DefinitionObject CreateDefinition(string objType)
        {
            if (_DefinitionTypes == null)
            {
                _DefinitionTypes = LoadableTypes()
                    .Where(t => t != null && t.Namespace == typeof(Factory).Namespace && t.Name.EndsWith("Definition") && IsDefinition(t))
                    .Select(t => (DefinitionObject)Activator.CreateInstance(t))
                    .Where(d => d.Type != null)
                    .GroupBy(d => d.Type)
                    .ToDictionary(g => g.Key, g => g.First().GetType());
            }
            Type type;
            return objType != null && _DefinitionTypes.TryGetValue(objType, out type) ? (DefinitionObject)Activator.CreateInstance(type) : null;
        }
    }
}
