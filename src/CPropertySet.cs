/*
 * Declares the callback for set item changes, carrying the item, the event and a tag.
 */
namespace RENVOTIX
{
    public delegate void DOnSetItemChanged<T>(T key, EPropertySetEvent events, byte btTag);
}
