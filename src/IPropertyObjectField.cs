/*
 * Reads or writes one property of an object through a stream, tagged by a type byte.
 */
namespace RENVOTIX
{
    interface IPropertyObjectField<T_CLASS>
    {
        void MarshalTo(COctStream os, byte btPropertyType, T_CLASS oObject);
        void UnmarshalFrom(COctStream os, byte btPropertyType, T_CLASS oObject);
    }
}
