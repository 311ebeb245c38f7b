/*
 * Parses a two-key dictionary module's record. The body is a length-prefixed nested stream. After
 * skipping its id, the method reads the clear flag and removed pairs, then lets a throwaway module
 * parse the entries. The results are exposed as Cleared, Removed and Dictionary for the creator's
 * callback, which gets them all at once.
 */
using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// Reads a two-key dictionary module's nested table stream (its id, clear, removed pairs, count
    /// and entries) and hands them to its creator's callback.
    /// </summary>
    internal class CDKDictionaryModuleDeserializerInfo<T_CLASS, TKey, TSubKey, TValue> : IPropertyModuleDeserializer
        where T_CLASS : CPropertyModule, new()
    {
        private readonly CPropertyEntity<T_CLASS> m_oEntity;
        private readonly Action<T_CLASS, CDKDictionaryModuleDeserializerInfo<T_CLASS, TKey, TSubKey, TValue>> m_cbOnUnmarshal;

        public ushort Module { get; }

        public EPropertyFieldType Type => EPropertyFieldType.DoubleKeyDictionary;

        public Dictionary<KeyValuePair<TKey, TSubKey>, TValue> Dictionary { get; private set; }

        public bool Cleared { get; private set; }

        public List<KeyValuePair<TKey, TSubKey>> Removed { get; private set; }

        public CDKDictionaryModuleDeserializerInfo(ushort wModule, CPropertyEntity<T_CLASS> oEntity, Action<T_CLASS, CDKDictionaryModuleDeserializerInfo<T_CLASS, TKey, TSubKey, TValue>> cbOnUnmarshal)
        {
            Module = wModule;
            m_oEntity = oEntity;
            m_cbOnUnmarshal = cbOnUnmarshal;
        }

        public void Unmarshal(COctStream os, byte btSerializerTag)
        {
            COctStream oTable = null;
            if (!os.ReadValueEx(ref oTable))
            {
                // On a short body nothing is set and the callback is not called, so the three
                // properties keep their earlier values.
                Debug.LogError($"Module {Module}: the table is cut short");
                return;
            }

            // A throwaway module with no subscribers, used only for its parsing code.
            CPropertyDKDictionaryModule<TKey, TSubKey, TValue> oRead = new CPropertyDKDictionaryModule<TKey, TSubKey, TValue>();
            oTable.u16();
            bool bCleared = false;
            List<KeyValuePair<TKey, TSubKey>> oRemoved = null;
            // The flag and removed pairs must be read in this order and before the entries,
            // matching the writer's layout.
            oTable.Read(ref bCleared);
            oTable.Read(ref oRemoved);
            Cleared = bCleared;
            Removed = oRemoved;
            oRead.Unmarshal(oTable);
            // Keys are KeyValuePair(key, subKey), the same pairing the module uses.
            Dictionary = oRead.Dictionary;
            m_cbOnUnmarshal(m_oEntity.Object, this);
        }
    }
}
