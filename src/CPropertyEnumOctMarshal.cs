/*
 * Encodes an enum by reinterpreting its bits as TUnderlying with Unsafe.As and passing them to
 * that type's marshal. For example, an enum over byte goes out as one UINT8 byte.
 */
using System.Runtime.CompilerServices;

namespace RENVOTIX
{
    public class CPropertyEnumOctMarshal<TEnum, TUnderlying> : IPropertyOctMarshal<TEnum>
        where TEnum : struct
        where TUnderlying : struct
    {
        public EOctDataType DataType => EOctDataType.ENUM;

        public void Marshal(COctStream os, byte btPropertyType, TEnum data)
        {
            // Unsafe.As makes no size check, so TUnderlying must be the enum's own underlying
            // type.
            CPropertySerializerOctMarshalManager.GetMarshal<TUnderlying>().Marshal(os, btPropertyType, Unsafe.As<TEnum, TUnderlying>(ref data));
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref TEnum data)
        {
            TUnderlying oValue = default(TUnderlying);
            CPropertySerializerOctMarshalManager.GetMarshal<TUnderlying>().Unmarshal(os, btPropertyType, ref oValue);
            data = Unsafe.As<TUnderlying, TEnum>(ref oValue);
        }
    }
}
