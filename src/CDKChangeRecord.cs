namespace RENVOTIX
{
    /// <summary>
    /// Member tags for values held under two keys.
    /// </summary>
    public static class CDKChangeRecord
    {
        public static byte MemberTag(int nKey, int nSubKey)
        {
            return CChangeRecord.MemberTag(nKey * 31 + nSubKey);
        }
    }
}
