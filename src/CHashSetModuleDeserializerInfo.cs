/*
 * Parses a hash-set module's record straight from the outer stream through a throwaway module. It
 * copies the items into HashSet and passes them with the entity's object to the creator's
 * callback.
 */
using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// Reads a hash-set module's count and items and hands them to its creator's callback.
    /// </summary>
    internal class CHashSetModuleDeserializerInfo<T_CLASS, T> : IPropertyModuleDeserializer
        where T_CLASS : CPropertyModule, new()
    {
        private readonly CPropertyEntity<T_CLASS> m_oEntity;
        private readonly Action<T_CLASS, CHashSetModuleDeserializerInfo<T_CLASS, T>> m_cbOnUnmarshal;

        public ushort Module { get; }

        public EPropertyFieldType Type => EPropertyFieldType.HashSet;

        public HashSet<T> HashSet { get; private set; }

        public CHashSetModuleDeserializerInfo(ushort wModule, CPropertyEntity<T_CLASS> oEntity, Action<T_CLASS, CHashSetModuleDeserializerInfo<T_CLASS, T>> cbOnUnmarshal)
        {
            Module = wModule;
            m_oEntity = oEntity;
            m_cbOnUnmarshal = cbOnUnmarshal;
        }

        public void Unmarshal(COctStream os, byte btSerializerTag)
        {
            CPropertyHashSetModule<T> oRead = new CPropertyHashSetModule<T>();
            oRead.Unmarshal(os);
            // The HashSet constructor drops repeated items, so a duplicate in the stream appears
            // once.
            HashSet = new HashSet<T>(oRead.Values);
            // Called only after HashSet is rebuilt for this record; an earlier record's set is
            // replaced, not merged.
            m_cbOnUnmarshal(m_oEntity.Object, this);
        }
    }
}
