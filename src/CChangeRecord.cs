using System.Text;

namespace RENVOTIX
{
    /// <summary>
    /// Builds the change records of the observable collections: "+key;" for an add, "-key;" for a
    /// delete and "=index;" for an assignment; and the member tags that mark a change inside a held
    /// module.
    /// </summary>
    public static class CChangeRecord
    {
        public const int MAX_BUFFER_LENGTH = 256;

        public static string ADD_1<T>(T key)
        {
            return "+" + key + ";";
        }

        public static void ADD_1<T>(T key, StringBuilder szRecords)
        {
            szRecords.Append(ADD_1(key));
        }

        public static string DELETE_1<T>(T key)
        {
            return "-" + key + ";";
        }

        public static void DELETE_1<T>(T key, StringBuilder szRecords)
        {
            szRecords.Append(DELETE_1(key));
        }

        public static string ASSIGNMENT_1(int nIndex)
        {
            return "=" + nIndex + ";";
        }

        /// <summary>
        /// The high bit marks a member's change and bits 4 to 6 carry the member, so the low four
        /// bits stay free for the property tag it is combined with.
        /// </summary>
        public static byte MemberTag(int nMember)
        {
            return (byte)(0x80 | ((nMember & 0x07) << 4));
        }
    }
}
