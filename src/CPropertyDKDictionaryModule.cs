/*
 * Keeps its values in one Dictionary keyed by a pair of key and sub key, and raises
 * OnObjectChanged after each Add, Remove or Clear with the event kind, the earlier value and the
 * property tag. Unmarshal reads back the layout MarshalAllFields writes through Add, so every
 * entry it reads raises an event too.
 */
using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// A module that holds values under a key and a sub key. It writes its count, then each key,
    /// sub key and value.
    /// </summary>
    public class CPropertyDKDictionaryModule<TKey, TSubKey, TValue> : CPropertyModule, IOctData
    {
        public Dictionary<KeyValuePair<TKey, TSubKey>, TValue> Dictionary { get; } = new Dictionary<KeyValuePair<TKey, TSubKey>, TValue>();

        public int Count => Dictionary.Count;

        public event DOnDKDictionaryItemChanged<TKey, TSubKey, TValue> OnObjectChanged;

        public CPropertyDKDictionaryModule()
        {
        }

        public CPropertyDKDictionaryModule(byte btPropertyTag)
            : base(btPropertyTag)
        {
        }

        /// <summary>
        /// Adds the pair, or sets it when it is already there.
        /// </summary>
        public void Add(TKey key, TSubKey subKey, TValue value)
        {
            KeyValuePair<TKey, TSubKey> oKey = new KeyValuePair<TKey, TSubKey>(key, subKey);
            // The lookup comes before the store so the event can tell Modify from Add and carry
            // the replaced value; on an Add, oPrev is default(TValue).
            bool bExists = Dictionary.TryGetValue(oKey, out TValue oPrev);
            Dictionary[oKey] = value;
            OnObjectChanged?.Invoke(key, subKey, bExists ? EPropertyDKDictionaryEvent.Modify : EPropertyDKDictionaryEvent.Add, oPrev, PropertyTag);
        }

        public bool Remove(TKey key, TSubKey subKey)
        {
            // This Remove overload hands back the removed value for the event; a missing pair
            // returns false and raises nothing.
            if (!Dictionary.Remove(new KeyValuePair<TKey, TSubKey>(key, subKey), out TValue oPrev))
                return false;

            OnObjectChanged?.Invoke(key, subKey, EPropertyDKDictionaryEvent.Remove, oPrev, PropertyTag);
            return true;
        }

        public void Clear()
        {
            Dictionary.Clear();
            // One event with default keys and value stands for the whole clear, and it is raised
            // even when the dictionary was already empty.
            OnObjectChanged?.Invoke(default(TKey), default(TSubKey), EPropertyDKDictionaryEvent.Clear, default(TValue), PropertyTag);
        }

        /// <summary>
        /// Copies the entries that hold a value and pass the filter (every one, when it is null);
        /// true when none was left out.
        /// </summary>
        public bool VerifyKeyValue(Func<KeyValuePair<TKey, TSubKey>, TValue, bool> cbFilter, out Dictionary<KeyValuePair<TKey, TSubKey>, TValue> oCleaned)
        {
            oCleaned = new Dictionary<KeyValuePair<TKey, TSubKey>, TValue>();
            foreach (KeyValuePair<KeyValuePair<TKey, TSubKey>, TValue> oItem in Dictionary)
            {
                // A null value is left out whatever the filter says, so the filter only ever sees
                // non-null values; for example, three entries with one null value copy two and
                // return false.
                if (oItem.Value != null && (cbFilter == null || cbFilter(oItem.Key, oItem.Value)))
                    oCleaned.Add(oItem.Key, oItem.Value);
            }
            return oCleaned.Count == Dictionary.Count;
        }

        public void Marshal(COctStream os)
        {
            MarshalAllFields(os);
        }

        public void MarshalAllFields(COctStream os)
        {
            os.Write(Count);
            foreach (KeyValuePair<KeyValuePair<TKey, TSubKey>, TValue> oItem in Dictionary)
            {
                os.Write(oItem.Key.Key);
                os.Write(oItem.Key.Value);
                _WriteItem(os, oItem.Value);
            }
        }

        public void Unmarshal(COctStream os)
        {
            // This is the count MarshalAllFields writes first; a count of zero or less reads
            // nothing more.
            int nCount = os.i32();
            for (int n = 0; n < nCount; ++n)
            {
                TKey oKey = default(TKey);
                TSubKey oSubKey = default(TSubKey);
                os.Read(ref oKey);
                os.Read(ref oSubKey);
                Add(oKey, oSubKey, _ReadItem<TValue>(os));
            }
        }
    }
}
