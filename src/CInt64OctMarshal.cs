/*
 * Writes and reads a long through the stream's i64 calls, reporting INT64 as its type. The
 * property type byte is ignored.
 */
namespace RENVOTIX
{
    internal class CInt64OctMarshal : IPropertyOctMarshal<long>
    {
        public EOctDataType DataType
        {
            get
            {
                return EOctDataType.INT64;
            }
        }

        public void Marshal(COctStream os, byte btPropertyType, long data)
        {
            os.i64(data);
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref long data)
        {
            data = os.i64();
        }
    }
}
