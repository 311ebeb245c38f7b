/*
 * Parses a linked-list module's record straight from the outer stream through a throwaway module.
 * It copies the items into LinkedList in enumeration order and passes them to the creator's
 * callback.
 */
using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// Reads a linked-list module's count and items and hands them to its creator's callback.
    /// </summary>
    internal class CLinkedListModuleDeserializerInfo<T_CLASS, T> : IPropertyModuleDeserializer
        where T_CLASS : CPropertyModule, new()
    {
        private readonly CPropertyEntity<T_CLASS> m_oEntity;
        private readonly Action<T_CLASS, CLinkedListModuleDeserializerInfo<T_CLASS, T>> m_cbOnUnmarshal;

        public ushort Module { get; }

        /// <summary>
        /// Reports List, the same field type the plain list reader uses.
        /// </summary>
        public EPropertyFieldType Type => EPropertyFieldType.List;

        public LinkedList<T> LinkedList { get; private set; }

        public CLinkedListModuleDeserializerInfo(ushort wModule, CPropertyEntity<T_CLASS> oEntity, Action<T_CLASS, CLinkedListModuleDeserializerInfo<T_CLASS, T>> cbOnUnmarshal)
        {
            Module = wModule;
            m_oEntity = oEntity;
            m_cbOnUnmarshal = cbOnUnmarshal;
        }

        public void Unmarshal(COctStream os, byte btSerializerTag)
        {
            CPropertyLinkedListModule<T> oRead = new CPropertyLinkedListModule<T>();
            oRead.Unmarshal(os);
            // LinkedList takes the items in the order Values yields them.
            LinkedList = new LinkedList<T>(oRead.Values);
            // A fresh LinkedList is built for each record, so the callback never sees items from
            // an earlier record.
            m_cbOnUnmarshal(m_oEntity.Object, this);
        }
    }
}
