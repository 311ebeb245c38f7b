/*
 * Parses one basic module's record for a deserializer. The body is a length-prefixed nested stream
 * holding a u16 id and then the value. The value is wrapped in a one-item List and passed with the
 * entity's object to the creator's callback, which applies it.
 */
using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// Reads a basic module's nested value stream (its id, then the value) and hands the value to
    /// its creator's callback.
    /// </summary>
    internal class CBasicModuleDeserializerInfo<T_CLASS, T_TYPE> : IPropertyModuleDeserializer
        where T_CLASS : CPropertyModule, new()
    {
        private readonly CPropertyEntity<T_CLASS> m_oEntity;
        private readonly Action<T_CLASS, CBasicModuleDeserializerInfo<T_CLASS, T_TYPE>> m_cbOnUnmarshal;

        public ushort Module { get; }

        /// <summary>
        /// Taken from the module's own mapping, so an int value reports Int32 and an enum reports
        /// Enum.
        /// </summary>
        public EPropertyFieldType Type => CPropertyBasicTypeModule<T_TYPE>.FieldType;

        public List<T_TYPE> List { get; private set; }

        public CBasicModuleDeserializerInfo(ushort wModule, CPropertyEntity<T_CLASS> oEntity, Action<T_CLASS, CBasicModuleDeserializerInfo<T_CLASS, T_TYPE>> cbOnUnmarshal)
        {
            Module = wModule;
            m_oEntity = oEntity;
            m_cbOnUnmarshal = cbOnUnmarshal;
        }

        public void Unmarshal(COctStream os, byte btSerializerTag)
        {
            COctStream oValueStream = null;
            // A short body is logged and skipped without calling the callback, so the entity keeps
            // its old value.
            if (!os.ReadValueEx(ref oValueStream))
            {
                Debug.LogError($"Module {Module}: the value is cut short");
                return;
            }

            T_TYPE oValue = default(T_TYPE);
            // The id inside the nested stream is read only to move past it; Module already names
            // the target.
            oValueStream.u16();
            oValueStream.Read(ref oValue);
            List = new List<T_TYPE> { oValue };
            // The callback runs after List is set, so it always sees this record's value.
            m_cbOnUnmarshal(m_oEntity.Object, this);
        }
    }
}
