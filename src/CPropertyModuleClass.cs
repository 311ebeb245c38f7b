namespace RENVOTIX
{
    /// <summary>
    /// A property module of an entity. Its property tag goes with every change it reports; tag 0
    /// marks a change that is not replicated.
    /// </summary>
    public class CPropertyModule : IPropertyModule
    {
        public DOnPropertyModuleChanged OnModified { get; set; }

        public byte PropertyTag { get; }

        public CPropertyModule()
        {
        }

        public CPropertyModule(byte btPropertyTag)
        {
            PropertyTag = btPropertyTag;
        }

        /// <summary>
        /// Reports this module changed, with its own tag.
        /// </summary>
        protected void _SetModified()
        {
            OnModified?.Invoke(this, PropertyTag);
        }
    }
}
