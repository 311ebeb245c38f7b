/*
 * Handles a data module, a module that reads its own fields. The creator's callback first supplies
 * Data, the target object on the entity. Then a struct deserializer reads field records from the
 * outer stream straight into it; there is no length prefix, unlike the basic and two-key readers.
 */
using System;

namespace RENVOTIX
{
    /// <summary>
    /// Lets its creator's callback set Data, the entity's data module, then reads the field records
    /// into it.
    /// </summary>
    internal class CDataModuleDeserializerInfo<T_CLASS, T_TYPE> : IPropertyModuleDeserializer
        where T_CLASS : CPropertyModule, new()
        where T_TYPE : CPropertyObjectModule, IOctData
    {
        private readonly CPropertyEntity<T_CLASS> m_oEntity;
        private readonly Action<T_CLASS, CDataModuleDeserializerInfo<T_CLASS, T_TYPE>> m_cbOnUnmarshal;

        public ushort Module { get; }

        public EPropertyFieldType Type => EPropertyFieldType.Object;

        public T_TYPE Data { get; set; }

        public CDataModuleDeserializerInfo(ushort wModule, CPropertyEntity<T_CLASS> oEntity, Action<T_CLASS, CDataModuleDeserializerInfo<T_CLASS, T_TYPE>> cbOnUnmarshal)
        {
            Module = wModule;
            m_oEntity = oEntity;
            m_cbOnUnmarshal = cbOnUnmarshal;
        }

        public void Unmarshal(COctStream os, byte btSerializerTag)
        {
            // The callback must run first because it is what sets Data, which the next line reads
            // into.
            m_cbOnUnmarshal(m_oEntity.Object, this);
            // Reads directly from the outer stream, so it must consume exactly this module's field
            // records.
            new CStructPropertyModuleDeserializer<T_TYPE>(Data).Unmarshal(os, null);
        }
    }
}
