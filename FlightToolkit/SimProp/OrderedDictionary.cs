/*
 * Keeps values in insertion order and maps each key to its position, so a key can become a
 * zero-based index and an index its key again. Add records the current count as the key's index
 * before appending, and nothing is removed, so indices run 0 to Count-1 with no gaps.
 */
using System.Collections.Generic;
using System.Linq;

namespace FlightToolkit.SimProp
{
    internal class OrderedDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        Dictionary<TKey, int> keyToIndex;
        List<TValue> values;

        internal OrderedDictionary()
        {
            keyToIndex = new Dictionary<TKey, int>();
            values = new List<TValue>();
        }

        internal void Add(TKey key, TValue value)
        {
            // A duplicate key throws here before the value is appended, so both collections stay
            // in step.
            keyToIndex.Add(key, values.Count);
            values.Add(value);
        }

        internal bool ContainsKey(TKey key)
        {
            return keyToIndex.ContainsKey(key);
        }

        internal int IndexOfKey(TKey key)
        {
            return keyToIndex[key];
        }

        internal TKey GetKeyByIndex(int index)
        {
            // Scans the whole map for this index; an index that no key holds throws.
            return keyToIndex.First(x => (x.Value == index)).Key;
        }

        internal TValue GetValueByIndex(int index)
        {
            return values[index];
        }

        internal int Count
        {
            get
            {
                return values.Count;
            }
        }

        #region IEnumerable<T> Members

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            for(int i = 0; i < values.Count; i++)
                yield return new KeyValuePair<TKey,TValue>(GetKeyByIndex(i), GetValueByIndex(i));
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
