namespace RENVOTIX
{
    /// <summary>
    /// A data module fills the map with its fields; the map it is handed may be replaced.
    /// </summary>
    public interface IPropertyDataFieldInitializer
    {
        void InitializeProperty<T>(ref IPropertyDataField<T>[] map);
    }
}
