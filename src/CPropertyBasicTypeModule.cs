/*
 * Holds one value of T and tells listeners about each assignment. Value's setter raises
 * OnObjectChanged with the old value and the property tag, then marks the module modified.
 * FieldType maps T to a field type once per closed generic type.
 */
using System;

namespace RENVOTIX
{
    /// <summary>
    /// A module that holds one value.
    /// </summary>
    public class CPropertyBasicTypeModule<T> : CPropertyModule
    {
        private T m_oValue;

        /// <summary>
        /// Raised with the previous value and the property tag.
        /// </summary>
        public event Action<T, byte> OnObjectChanged;

        /// <summary>
        /// The field type of T: Bool to String, Enum, or Object for any other type.
        /// </summary>
        public static EPropertyFieldType FieldType { get; } = _GetFieldType();

        public CPropertyBasicTypeModule()
        {
        }

        /// <summary>
        /// The tag given here is what PropertyTag later reports to listeners.
        /// </summary>
        public CPropertyBasicTypeModule(byte btPropertyTag)
            : base(btPropertyTag)
        {
        }

        public T Value
        {
            get { return m_oValue; }
            // Assigning an equal value still raises the event and marks the module modified.
            set
            {
                // The old value is kept before the write, so handlers get it as an argument and
                // the new one through Value.
                T oPrev = m_oValue;
                m_oValue = value;
                OnObjectChanged?.Invoke(oPrev, PropertyTag);
                // Marked modified only after listeners have run.
                _SetModified();
            }
        }

        private static EPropertyFieldType _GetFieldType()
        {
            // Checked first because Type.GetTypeCode reports an enum's underlying type; an enum
            // over byte would otherwise map to UInt8.
            if (typeof(T).IsEnum)
                return EPropertyFieldType.Enum;

            switch (Type.GetTypeCode(typeof(T)))
            {
                case TypeCode.Boolean: return EPropertyFieldType.Bool;
                case TypeCode.SByte: return EPropertyFieldType.Int8;
                case TypeCode.Byte: return EPropertyFieldType.UInt8;
                case TypeCode.Int16: return EPropertyFieldType.Int16;
                case TypeCode.UInt16: return EPropertyFieldType.UInt16;
                case TypeCode.Int32: return EPropertyFieldType.Int32;
                case TypeCode.UInt32: return EPropertyFieldType.UInt32;
                case TypeCode.Int64: return EPropertyFieldType.Int64;
                case TypeCode.UInt64: return EPropertyFieldType.UInt64;
                case TypeCode.Single: return EPropertyFieldType.Float;
                case TypeCode.Double: return EPropertyFieldType.Double;
                case TypeCode.String: return EPropertyFieldType.String;
                // Types such as char, decimal, DateTime and any class or struct fall here and
                // report Object.
                default: return EPropertyFieldType.Object;
            }
        }
    }
}
