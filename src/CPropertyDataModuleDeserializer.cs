/*
 * Reflects once per type T over its public fields that carry CPropertyIDAttribute, logging
 * duplicate property IDs and field types derived from CPropertyObjectModule, and sizes a static
 * map to the largest ID plus one. Unmarshal then fills an instance of T through
 * CStructPropertyModuleDeserializer. A BRIEF tag reads a nested stream into a fresh T, and a
 * PROPERTY tag reads straight from the stream into the instance kept from earlier calls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RENVOTIX
{
    internal class CPropertyDataModuleDeserializer<T> : IPropertyModuleDeserializer
            where T : CPropertyObjectModule
    {
        private static IPropertyDataField<T>[] PropertyMap
        {
            get;
            set;
        }
        private static List<ushort> PropertyIDList
        {
            get;
        } = new List<ushort>();

        private T m_oData = null;

        public ushort Module
        {
            get;
        }

        public EPropertyFieldType Type
        {
            get { return EPropertyFieldType.Object; }
        }

        static CPropertyDataModuleDeserializer()
        {
            foreach (var oFieldInfo in typeof(T).GetFields())
            {
                CPropertyIDAttribute oAttribute = oFieldInfo.GetCustomAttribute<CPropertyIDAttribute>();
                if (oAttribute == null)
                    continue;

                ushort wPropertyID = oAttribute.PropertyID;

                if (_ContainsPropertyID(wPropertyID) == true)
                    Debug.LogError($"Property({typeof(T)})에 PropertyID({wPropertyID})가 중복으로 사용되어있습니다.");

                Type oCheck = oFieldInfo.FieldType;
                // Walks the whole base chain, so a field whose type is CPropertyObjectModule, or
                // derives from it at any depth, is reported.
                while (oCheck.BaseType != null)
                {
                    if (oCheck == typeof(CPropertyObjectModule) || oCheck.BaseType == typeof(CPropertyObjectModule))
                        Debug.LogError($"CPropertyObjectModule를 상속받는 Obejct는 내부 변수로 사용할 수 없습니다.");
                    oCheck = oCheck.BaseType;
                }

                // Example: IDs 3 then 7 give lengths 4 then 8, and a later ID 5 leaves the length
                // at 8.
                if (PropertyMap == null || PropertyMap.Length <= wPropertyID)
                    _ReservePropertyMap(wPropertyID + 1);

                PropertyIDList.Add(wPropertyID);
            }
        }

        private static void _ReservePropertyMap(int dwCapacity)
        {
            IPropertyDataField<T>[] oPropertyMap = PropertyMap;

            if (oPropertyMap != null)
                Array.Resize(ref oPropertyMap, dwCapacity);
            else
                oPropertyMap = new IPropertyDataField<T>[dwCapacity];

            PropertyMap = oPropertyMap;
        }

        private static bool _ContainsPropertyID(ushort wPropertyID)
        {
            return PropertyIDList.Contains(wPropertyID);
        }

        public void Unmarshal(COctStream os, byte btSerializerTag)
        {
            COctStream oDataField = null;

            // Any tag other than BRIEF or PROPERTY reads nothing and leaves m_oData as it was.
            switch (btSerializerTag)
            {
                case COctSerializer<T>.BRIEF:
                    // m_oData is replaced by a new T only when ReadValueEx reports success.
                    if (os.ReadValueEx(ref oDataField))
                        new CStructPropertyModuleDeserializer<T>(m_oData = Activator.CreateInstance<T>()).Unmarshal(oDataField, null);
                    break;

                case COctSerializer<T>.PROPERTY:
                    // The first PROPERTY read creates T, and later ones apply onto that same
                    // object.
                    if (m_oData == null)
                        m_oData = Activator.CreateInstance<T>();

                    new CStructPropertyModuleDeserializer<T>(m_oData).Unmarshal(os, null);
                    break;
            }
        }
    }
}
