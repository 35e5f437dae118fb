/*
 * A Dictionary whose indexer returns a default fixed at construction instead of throwing for an
 * absent key. Its indexer setter adds the key or overwrites the existing value.
 */
using System.Collections.Generic;

namespace PubgCompanion.Core.Helpers
{
    public class SafeDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SafeDictionary(TValue defaultValue = default(TValue))
        {
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// This hides the base indexer with new rather than overriding it. Access through a
        /// Dictionary or IDictionary reference still throws KeyNotFoundException for a missing key.
        /// </summary>
        public new TValue this[TKey key]
        {
            get
            {
                return ContainsKey(key) ? base[key] : _defaultValue;
            }
            set
            {
                if (!ContainsKey(key))
                {
                    Add(key, value);
                    return;
                }

                base[key] = value;
            }
        }

        private TValue _defaultValue;
    }
}
