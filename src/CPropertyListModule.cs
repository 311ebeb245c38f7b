using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// A module that holds a list.
    /// </summary>
    public class CPropertyListModule<T> : CPropertyModule
    {
        private readonly List<T> m_oValues = new List<T>();

        public IReadOnlyList<T> Values => m_oValues;

        /// <summary>
        /// Raised with the property tag.
        /// </summary>
        public event Action<byte> OnObjectChanged;

        public CPropertyListModule()
        {
        }

        public CPropertyListModule(byte btPropertyTag)
            : base(btPropertyTag)
        {
        }

        public void Add(T item)
        {
            m_oValues.Add(item);
            OnObjectChanged?.Invoke(PropertyTag);
            _SetModified();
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
