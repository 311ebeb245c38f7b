/*
 * Reads a value of T_TYPE from the stream through its marshal and stores it in the basic-type
 * module that the getter finds in the given object. Writing goes through a serializer bound to
 * that same module and PropertyID. CompareTo orders fields by PropertyID and casts the other
 * object to IPropertyDataField<T_CLASS>.
 */
using System;

namespace RENVOTIX
{
    /// <summary>
    /// A field of a data module that is a basic-type module, found through its getter. Fields sort
    /// by property id.
    /// </summary>
    public class CPropertyBasicTypeDataField<T_CLASS, T_TYPE> : IPropertyDataField<T_CLASS>, IComparable
    {
        private readonly Func<T_CLASS, CPropertyBasicTypeModule<T_TYPE>> m_cbGetter;

        public ushort PropertyID { get; }

        public CPropertyBasicTypeDataField(ushort wPropertyID, Func<T_CLASS, CPropertyBasicTypeModule<T_TYPE>> cbGetter)
        {
            PropertyID = wPropertyID;
            m_cbGetter = cbGetter;
        }

        public void Unmarshal(T_CLASS oData, COctStream os, byte btSerializerTag)
        {
            T_TYPE oValue = default(T_TYPE);
            os.Read(ref oValue);
            // The getter runs on every read, so the value goes to whichever module the object
            // holds at that moment.
            m_cbGetter(oData).Value = oValue;
        }

        public IPropertyDataFieldSerializer CreateDataField(T_CLASS oData)
        {
            return new CPropertyBasicTypeFieldSerializer<T_TYPE>(PropertyID, m_cbGetter(oData));
        }

        public int CompareTo(object obj)
        {
            return PropertyID.CompareTo(((IPropertyDataField<T_CLASS>)obj).PropertyID);
        }
    }
}
