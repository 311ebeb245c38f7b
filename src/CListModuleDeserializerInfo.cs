/*
 * Parses a list module's record straight from the outer stream through a throwaway module. It
 * copies the items into List and hands them with the entity's object to the creator's callback.
 */
using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// Reads a list module's count and items and hands them to its creator's callback.
    /// </summary>
    internal class CListModuleDeserializerInfo<T_CLASS, T> : IPropertyModuleDeserializer
        where T_CLASS : CPropertyModule, new()
    {
        private readonly CPropertyEntity<T_CLASS> m_oEntity;
        private readonly Action<T_CLASS, CListModuleDeserializerInfo<T_CLASS, T>> m_cbOnUnmarshal;

        public ushort Module { get; }

        public EPropertyFieldType Type => EPropertyFieldType.List;

        public List<T> List { get; private set; }

        public CListModuleDeserializerInfo(ushort wModule, CPropertyEntity<T_CLASS> oEntity, Action<T_CLASS, CListModuleDeserializerInfo<T_CLASS, T>> cbOnUnmarshal)
        {
            Module = wModule;
            m_oEntity = oEntity;
            m_cbOnUnmarshal = cbOnUnmarshal;
        }

        public void Unmarshal(COctStream os, byte btSerializerTag)
        {
            // A throwaway module with no subscribers, so parsing raises no events on the entity.
            CPropertyListModule<T> oRead = new CPropertyListModule<T>();
            oRead.Unmarshal(os);
            // A new list for each record, so the callback always gets only this record's items.
            List = new List<T>(oRead.Values);
            m_cbOnUnmarshal(m_oEntity.Object, this);
        }
    }
}
