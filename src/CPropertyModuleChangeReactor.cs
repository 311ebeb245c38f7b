/*
 * Declares the callback raised with a changed property module and a tag byte.
 */
namespace RENVOTIX
{
    public delegate void DOnPropertyModuleChanged(CPropertyModule oPropertyModule, byte btPropertyTag);
}
