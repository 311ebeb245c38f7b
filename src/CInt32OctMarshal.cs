/*
 * Writes and reads an int through the stream's i32 calls, reporting INT32 as its type. The
 * property type byte is ignored.
 */
namespace RENVOTIX
{
    internal class CInt32OctMarshal : IPropertyOctMarshal<int>
    {
        public EOctDataType DataType
        {
            get
            {
                return EOctDataType.INT32;
            }
        }

        public void Marshal(COctStream os, byte btPropertyType, int data)
        {
            os.i32(data);
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref int data)
        {
            data = os.i32();
        }
    }
}
