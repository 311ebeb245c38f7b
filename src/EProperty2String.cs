/*
 * Turns a property type byte into text for log messages, naming the serializer's BRIEF and
 * PROPERTY constants.
 */
namespace RENVOTIX
{
    /// <summary>
    /// Names a property type byte for log messages.
    /// </summary>
    public static class EProperty2String
    {
        public static string Get(byte btPropertyType)
        {
            switch (btPropertyType)
            {
                case COctSerializer<object>.BRIEF:
                    return "BRIEF";
                case COctSerializer<object>.PROPERTY:
                    return "PROPERTY";
                // Any other byte comes back as its decimal digits.
                default:
                    return btPropertyType.ToString();
            }
        }
    }
}
