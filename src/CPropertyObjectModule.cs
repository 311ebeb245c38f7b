using System.Collections.Generic;
using System.Reflection;

namespace RENVOTIX
{
    /// <summary>
    /// A module made of members. When made, it hooks the modules and property objects that its
    /// public fields hold, so that their changes reach its own OnModified; a field must therefore
    /// be set by its initializer.
    /// </summary>
    public class CPropertyObjectModule : CPropertyModule
    {
        private readonly List<CPropertyModule> m_oModules = new List<CPropertyModule>();

        public CPropertyObjectModule()
            : this(0)
        {
        }

        public CPropertyObjectModule(byte btPropertyTag)
            : base(btPropertyTag)
        {
            foreach (FieldInfo oField in GetType().GetFields())
            {
                object oMember = oField.GetValue(this);
                if (oMember is CPropertyModule oModule)
                {
                    oModule.OnModified = _OnMemberModified;
                    m_oModules.Add(oModule);
                }
                else if (oMember is CPropertyObject oObject)
                    oObject.SetChangedDelegate(this, _OnMemberModified);
            }
        }

        private void _OnMemberModified(CPropertyModule oModule, byte btTag)
        {
            OnModified?.Invoke(oModule, btTag);
        }

        protected override CPropertyModule _GetModule(ushort wModuleID)
        {
            return m_oModules.Find(o => o.ID == wModuleID) ?? this;
        }
    }
}
