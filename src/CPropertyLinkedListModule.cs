using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// A module that holds a linked list.
    /// </summary>
    public class CPropertyLinkedListModule<T> : CPropertyModule
    {
        private readonly LinkedList<T> m_oValues = new LinkedList<T>();

        public IReadOnlyCollection<T> Values => m_oValues;

        /// <summary>
        /// Raised with the property tag.
        /// </summary>
        public event Action<byte> OnObjectChanged;

        public CPropertyLinkedListModule()
        {
        }

        public CPropertyLinkedListModule(byte btPropertyTag)
            : base(btPropertyTag)
        {
        }

        public void AddLast(T item)
        {
            m_oValues.AddLast(item);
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
                AddLast(_ReadItem<T>(os));
        }
    }
}
