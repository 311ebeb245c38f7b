/*
 * Parses a dictionary module's record straight from the outer stream, without a nested length. It
 * reads the clear flag, the removed keys, then the count and entries through a throwaway module.
 * It exposes them as Cleared, Removed and List before calling the creator's callback.
 */
using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// Reads a dictionary module's clear, removed keys, count and entries and hands them to its
    /// creator's callback.
    /// </summary>
    internal class CDictionaryModuleDeserializerInfo<T_CLASS, TKey, TValue> : IPropertyModuleDeserializer
        where T_CLASS : CPropertyModule, new()
    {
        private readonly CPropertyEntity<T_CLASS> m_oEntity;
        private readonly Action<T_CLASS, CDictionaryModuleDeserializerInfo<T_CLASS, TKey, TValue>> m_cbOnUnmarshal;

        public ushort Module { get; }

        public EPropertyFieldType Type => EPropertyFieldType.Dictionary;

        public List<KeyValuePair<TKey, TValue>> List { get; private set; }

        public bool Cleared { get; private set; }

        public List<TKey> Removed { get; private set; }

        public CDictionaryModuleDeserializerInfo(ushort wModule, CPropertyEntity<T_CLASS> oEntity, Action<T_CLASS, CDictionaryModuleDeserializerInfo<T_CLASS, TKey, TValue>> cbOnUnmarshal)
        {
            Module = wModule;
            m_oEntity = oEntity;
            m_cbOnUnmarshal = cbOnUnmarshal;
        }

        public void Unmarshal(COctStream os, byte btSerializerTag)
        {
            bool bCleared = false;
            List<TKey> oRemoved = null;
            // These two reads must precede the entries, matching the writer's order.
            os.Read(ref bCleared);
            os.Read(ref oRemoved);
            Cleared = bCleared;
            Removed = oRemoved;

            CPropertyDictionaryModule<TKey, TValue> oRead = new CPropertyDictionaryModule<TKey, TValue>();
            // Parsing goes through the module's Add, so a key sent twice keeps its last value, and
            // a negative count yields no entries.
            oRead.Unmarshal(os);
            // Copies the pairs out of the throwaway module into a plain list for the callback.
            List = new List<KeyValuePair<TKey, TValue>>(oRead);
            m_cbOnUnmarshal(m_oEntity.Object, this);
        }
    }
}
