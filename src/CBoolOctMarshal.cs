/*
 * Encodes a bool as one byte via u08: true is written as 1 and false as 0. Any nonzero byte reads
 * back as true.
 */
namespace RENVOTIX
{
    internal class CBoolOctMarshal : IPropertyOctMarshal<bool>
    {
        public EOctDataType DataType
        {
            get
            {
                return EOctDataType.BOOL;
            }
        }

        public void Marshal(COctStream os, byte btPropertyType, bool data)
        {
            os.u08((byte)(data ? 1 : 0));
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref bool data)
        {
            byte b = os.u08();
            data = b != 0;
        }
    }
}
