/*
 * Binds one readable member of a class to the property serializer. A getter pulls the value, and
 * the marshal registered for the member's type writes it. Reading is not supported: the encoded
 * value is consumed and dropped instead of being stored.
 */
using System;

namespace RENVOTIX
{
    internal class CClassField<T_CLASS, T_TYPE> : IPropertyObjectField<T_CLASS>
    {
        private readonly Func<T_CLASS, T_TYPE> m_cbGetter;

        public CClassField(Func<T_CLASS, T_TYPE> cbGetter)
        {
            m_cbGetter = cbGetter;
        }

        public void MarshalTo(COctStream os, byte btPropertyType, T_CLASS oObject)
        {
            // The marshal is fetched from the manager by T_TYPE on every call rather than kept in
            // a field.
            IPropertyOctMarshal<T_TYPE> marshal = CPropertySerializerOctMarshalManager.GetMarshal<T_TYPE>();
            T_TYPE fieldValue = m_cbGetter(oObject);
            marshal.Marshal(os, btPropertyType, fieldValue);
        }

        public void UnmarshalFrom(COctStream os, byte btPropertyType, T_CLASS oObject)
        {
            // Logs an error and leaves the field unset. The value is still read and dropped, so
            // later reads stay aligned.
            Log<T_CLASS>.Error("This property '{0}'({1}) is readonly.", new object[]
            {
                EProperty2String.Get(btPropertyType),
                btPropertyType
            });
            T_TYPE fieldValue = default;
            CPropertySerializerOctMarshalManager.GetMarshal<T_TYPE>().Unmarshal(os, btPropertyType, ref fieldValue);
        }
    }
}
