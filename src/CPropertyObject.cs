using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// The base of the observable collections. Once an owner and a changed callback are set, each
    /// change is kept as a record, in order, and reported to the callback with the owner and this
    /// object's tag.
    /// </summary>
    public abstract class CPropertyObject
    {
        private DOnPropertyModuleChanged m_cbOnChanged;

        public byte PropertyTag { get; }

        public CPropertyObjectModule Owner { get; private set; }

        /// <summary>
        /// The change records not yet taken: strings from CChangeRecord, bytes from CPDKDictionary,
        /// and for a modify with values before and after, the byte with both flags. The owner
        /// reads and clears them.
        /// </summary>
        public List<object> Records { get; } = new List<object>();

        protected CPropertyObject()
        {
        }

        protected CPropertyObject(byte btPropertyTag)
        {
            PropertyTag = btPropertyTag;
        }

        public void SetChangedDelegate(CPropertyObjectModule oParent, DOnPropertyModuleChanged cbOnChanged)
        {
            Owner = oParent;
            m_cbOnChanged = cbOnChanged;
            _SetChangedDelegate(oParent, cbOnChanged);
        }

        protected abstract void _SetChangedDelegate(CPropertyObjectModule oParent, DOnPropertyModuleChanged cbOnChanged);

        protected void _SetModified()
        {
            m_cbOnChanged?.Invoke(Owner, PropertyTag);
        }

        /// <summary>
        /// Reports the change of a module that this object holds.
        /// </summary>
        protected void _SetModified(CPropertyModule oModule, byte btTag)
        {
            m_cbOnChanged?.Invoke(oModule, btTag);
        }

        private void _AddRecord(object oRecord)
        {
            Records.Add(oRecord);
            _SetModified();
        }

        protected void _OnItemChanged(string szRecord)
        {
            _AddRecord(szRecord);
        }

        protected void _OnItemChanged(string szRecord1, string szRecord2)
        {
            Records.Add(szRecord1);
            _AddRecord(szRecord2);
        }

        protected void _SetModified(byte btRecord)
        {
            _AddRecord(btRecord);
        }

        protected void _SetModified(byte btRecord, bool bHadValue, bool bHasValue)
        {
            _AddRecord((btRecord, bHadValue, bHasValue));
        }
    }
}
