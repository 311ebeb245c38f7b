/*
 * Wraps a dictionary and raises OnObjectChanged for edits made through Add, Remove and Clear,
 * passing the key, the kind of change, the previous value and the property tag. As IOctData it
 * writes the count, then each key followed by its value. Unmarshal reads that layout back through
 * Add.
 */
using System.Collections;
using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// A module that holds a dictionary. As IOctData it writes its count, then each key and value.
    /// </summary>
    public class CPropertyDictionaryModule<TKey, TValue> : CPropertyModule, IOctData, IEnumerable<KeyValuePair<TKey, TValue>>
    {
        /// <summary>
        /// Edits made on this dictionary directly raise no event.
        /// </summary>
        public Dictionary<TKey, TValue> Dictionary { get; } = new Dictionary<TKey, TValue>();

        public int Count => Dictionary.Count;

        public event DOnDictionaryItemChanged<TKey, TValue> OnObjectChanged;

        public CPropertyDictionaryModule()
        {
        }

        public CPropertyDictionaryModule(byte btPropertyTag)
            : base(btPropertyTag)
        {
        }

        /// <summary>
        /// Adds the key, or sets it when it is already there.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            // For a missing key, oPrev is default(TValue) and the event reports Add; for an
            // existing key it reports Modify with the old value.
            bool bExists = Dictionary.TryGetValue(key, out TValue oPrev);
            Dictionary[key] = value;
            OnObjectChanged?.Invoke(key, bExists ? EPropertyDictionaryEvent.Modify : EPropertyDictionaryEvent.Add, oPrev, PropertyTag);
        }

        public bool Remove(TKey key)
        {
            // A missing key returns false and raises nothing.
            if (!Dictionary.Remove(key, out TValue oPrev))
                return false;

            OnObjectChanged?.Invoke(key, EPropertyDictionaryEvent.Remove, oPrev, PropertyTag);
            return true;
        }

        public void Clear()
        {
            Dictionary.Clear();
            // Raised with default key and value even when the dictionary was already empty.
            OnObjectChanged?.Invoke(default(TKey), EPropertyDictionaryEvent.Clear, default(TValue), PropertyTag);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return Dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void MarshalAllFields(COctStream os)
        {
            // The count goes first so the reader knows how many pairs follow.
            os.Write(Count);
            foreach (KeyValuePair<TKey, TValue> oItem in Dictionary)
            {
                os.Write(oItem.Key);
                _WriteItem(os, oItem.Value);
            }
        }

        public void Unmarshal(COctStream os)
        {
            // Existing entries are not cleared first; a negative count reads nothing.
            int nCount = os.i32();
            for (int n = 0; n < nCount; ++n)
            {
                TKey oKey = default(TKey);
                os.Read(ref oKey);
                // Each read entry goes through Add, so it raises OnObjectChanged and overwrites a
                // key that is already present.
                Add(oKey, _ReadItem<TValue>(os));
            }
        }
    }
}
