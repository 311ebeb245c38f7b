/*
 * Decodes a hash-set property into a CPropertyHashSetModule that it owns. The static constructor
 * runs once per element type T and logs an error unless T implements IOctData, is a value type or
 * is string. Unmarshal expects only the BRIEF tag and logs an error for any other, but it still
 * hands the stream to the module.
 */
using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    internal class CPropertyHashSetModuleDeserializer<T> : IPropertyModuleDeserializer
    {
        private static bool m_bIsValueSerializerOctData;

        /// <summary>
        /// Created with the deserializer, so every Unmarshal call reads into this one module.
        /// </summary>
        private CPropertyHashSetModule<T> m_oData = new CPropertyHashSetModule<T>();

        public ushort Module
        {
            get;
        }

        public EPropertyFieldType Type
        {
            get { return EPropertyFieldType.HashSet; }
        }

        static CPropertyHashSetModuleDeserializer()
        {
            bool bIsValueSerializerOctData = typeof(IOctData).IsAssignableFrom(typeof(T));
            if (bIsValueSerializerOctData == false)
            {
                if (!typeof(T).IsValueType && typeof(T) != typeof(string))
                    Debug.LogError($"{typeof(CPropertyHashSetModule<T>)}의 Element는 Octdata가 아니므로 T는 valuetype 또는 string type만을 지원합니다");
            }

            m_bIsValueSerializerOctData = bIsValueSerializerOctData;
        }

        public void Unmarshal(COctStream os, byte btSerializerTag)
        {
            if (btSerializerTag != COctSerializer<HashSet<T>>.BRIEF)
                Debug.LogError($"CHashSetPropertyDeserialzer는 Brief 전용입니다. 유니캐스팅 이벤트의 Brief방식만 지원됩니다.");

            m_oData.Unmarshal(os);
        }
    }
}
