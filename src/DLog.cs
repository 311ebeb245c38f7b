/*
 * Fills the format with string.Format and writes the result through Debug.LogError.
 */
namespace RENVOTIX
{
    /// <summary>
    /// Formatted error logging.
    /// </summary>
    public static class DLog
    {
        public static void ErrorFormat(string szFormat, params object[] aArgs)
        {
            Debug.LogError(string.Format(szFormat, aArgs));
        }
    }
}
