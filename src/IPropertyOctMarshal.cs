/*
 * Marshals a value of T; Unmarshal hands its result back through ref.
 */
namespace RENVOTIX
{
    interface IPropertyOctMarshal<T>
    {
        EOctDataType DataType { get; }
        void Marshal(COctStream os, byte btPropertyType, T data);
        void Unmarshal(COctStream os, byte btPropertyType, ref T data);
    }
}
