using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// A module that holds a set.
    /// </summary>
    public class CPropertyHashSetModule<T> : CPropertyModule
    {
        private readonly HashSet<T> m_oValues = new HashSet<T>();

        public IReadOnlyCollection<T> Values => m_oValues;

        /// <summary>
        /// When set, the set's changes go out as events and its serializer sends no changes.
        /// </summary>
        public bool WithEvents { get; set; }

        public event DOnSetItemChanged<T> OnObjectChanged;

        public CPropertyHashSetModule()
        {
        }

        public CPropertyHashSetModule(byte btPropertyTag)
            : base(btPropertyTag)
        {
        }

        public bool Add(T item)
        {
            if (!m_oValues.Add(item))
                return false;

            OnObjectChanged?.Invoke(item, EPropertySetEvent.Add, PropertyTag);
            _SetModified();
            return true;
        }

        /// <summary>
        /// Reads the body its serializer writes: the count, then each item.
        /// </summary>
        public void Unmarshal(COctStream os)
        {
            int nCount = os.i32();
            for (int n = 0; n < nCount; ++n)
                Add(_ReadItem<T>(os));
        }
    }
}
