namespace RENVOTIX
{
    /// <summary>
    /// Formatted error logging that names the type it is about.
    /// </summary>
    public static class Log<T>
    {
        public static void Error(string szFormat, params object[] aArgs)
        {
            Debug.LogError(typeof(T).Name + ": " + string.Format(szFormat, aArgs));
        }
    }
}
