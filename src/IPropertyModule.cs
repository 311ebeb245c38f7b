namespace RENVOTIX
{
    /// <summary>
    /// A module whose changes are reported through OnModified.
    /// </summary>
    public interface IPropertyModule
    {
        DOnPropertyModuleChanged OnModified { get; set; }
    }
}
