// Stands in for the platform's flag set over an enum: the value and its single flags.
using System;
using System.Collections.Generic;

namespace Ath_CSharp.Models.General
{
    public partial struct Bitmask<T> where T : struct
    {
        private readonly T _Value;

        public Bitmask(T value)
        {
            _Value = value;
        }

        public T Value => _Value;

        /// <summary>The single-bit members of the enum contained in the value, lowest first.</summary>
        public IEnumerable<T> GetFlags()
        {
            long value = Convert.ToInt64(_Value);
            var seen = new HashSet<long>();
            foreach (T member in Enum.GetValues(typeof(T)))
            {
                long bit = Convert.ToInt64(member);
                if (bit != 0 && (bit & (bit - 1)) == 0 && (value & bit) == bit && seen.Add(bit))
                {
                    yield return member;
                }
            }
        }

        public bool HasFlag(T flag)
        {
            long bit = Convert.ToInt64(flag);
            return (Convert.ToInt64(_Value) & bit) == bit;
        }

        public static implicit operator Bitmask<T>(T value) => new Bitmask<T>(value);

        public override string ToString() => _Value.ToString();
    }
}
