/*
 * Carries an sbyte as one byte through u08, with a cast to byte on the way out and back on the way
 * in. So -1 is written as 255, and a 255 byte reads back as -1.
 */
namespace RENVOTIX
{
    internal class CInt8OctMarshal : IPropertyOctMarshal<sbyte>
    {
        public EOctDataType DataType
        {
            get
            {
                return EOctDataType.INT8;
            }
        }

        public void Marshal(COctStream os, byte btPropertyType, sbyte data)
        {
            os.u08((byte)(data));
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref sbyte data)
        {
            data = (sbyte)os.u08();
        }
    }
}
