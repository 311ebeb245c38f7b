namespace RENVOTIX
{
    /// <summary>
    /// The serializer tags: BRIEF writes a whole snapshot, PROPERTY writes changes.
    /// </summary>
    public static class COctSerializer<T>
    {
        public const byte BRIEF = 1;
        public const byte PROPERTY = 2;
    }
}
