namespace RENVOTIX
{
    /// <summary>
    /// Marshals enum values as the ENUM data type. TUnderlying names the enum's underlying type.
    /// </summary>
    public class CPropertyEnumOctMarshal<TEnum, TUnderlying> : IPropertyOctMarshal<TEnum>
        where TEnum : struct
        where TUnderlying : struct
    {
        public EOctDataType DataType => EOctDataType.ENUM;

        public void Marshal(COctStream os, byte btPropertyType, TEnum data)
        {
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref TEnum data)
        {
        }
    }
}
