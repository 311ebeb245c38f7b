using System;

namespace RENVOTIX
{
    /// <summary>
    /// A property module of an entity. Its property tag goes with every change it reports; tag 0
    /// marks a change that is not replicated.
    /// </summary>
    public class CPropertyModule : IPropertyModule, IDisposable
    {
        public ushort ID { get; internal set; }

        /// <summary>
        /// The entity object that owns this module, set when a serializer is bound to it.
        /// </summary>
        public object DomainObject { get; internal set; }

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
        /// Hands a member module's change, named by its module id, on to OnModified.
        /// </summary>
        public void OnChange(ushort wModuleID, EPropertyEvent eEvent, object oKey, object oPrev, byte btTag)
        {
            OnModified?.Invoke(_GetModule(wModuleID), btTag);
        }

        public void OnChange(ushort wModuleID, EPropertyEvent eEvent, object oKey, object oSubKey, object oPrev, byte btTag)
        {
            OnModified?.Invoke(_GetModule(wModuleID), btTag);
        }

        protected virtual CPropertyModule _GetModule(ushort wModuleID)
        {
            return this;
        }

        /// <summary>
        /// Reports this module changed, with its own tag.
        /// </summary>
        protected void _SetModified()
        {
            OnModified?.Invoke(this, PropertyTag);
        }

        public void Dispose()
        {
            OnModified = null;
        }

        /// <summary>
        /// Writes an item as the module serializers do: IOctData writes itself, anything else goes
        /// through its marshal.
        /// </summary>
        protected static void _WriteItem<T>(COctStream os, T oItem)
        {
            if (oItem is IOctData oData)
                oData.MarshalAllFields(os);
            else
                os.Write(oItem);
        }

        protected static T _ReadItem<T>(COctStream os)
        {
            T oItem = default(T);
            if (typeof(IOctData).IsAssignableFrom(typeof(T)))
            {
                oItem = Activator.CreateInstance<T>();
                ((IOctData)oItem).Unmarshal(os);
            }
            else
                os.Read(ref oItem);
            return oItem;
        }
    }
}
