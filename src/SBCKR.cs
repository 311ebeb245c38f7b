namespace RENVOTIX
{
    /// <summary>
    /// Member tags for values held under two keys.
    /// </summary>
    public static class SBCKR
    {
        public static byte MemberTag(int nKey, int nSubKey)
        {
            return MELREDEX.MemberTag(nKey * 31 + nSubKey);
        }
    }
}
