/*
 * Wraps a LinkedList and reports each insertion or removal as a change record identified by list
 * position, passed to _OnItemChanged. When T is not a property module, records carry an index
 * derived from Count. When it is, every record uses index 0, and a module's own changes carry its
 * position through the member tag. Node-based methods pass straight through to LinkedList, so its
 * rules on null nodes and on nodes that belong to another list apply. _SetChangedDelegate hooks
 * only the modules present when it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RENVOTIX
{
	public class CPLinkedList<T> : CPropertyObject, ICollection<T>, IEnumerable<T>, IEnumerable
	{
		private static bool m_bIsPropertyModule;
		private LinkedList<T> m_oItems;

		public int Count
		{
			get
			{
				return m_oItems.Count;
			}
		}
		public LinkedListNode<T> First
		{
			get
			{
				return m_oItems.First;
			}
		}
		public LinkedListNode<T> Last
		{
			get
			{
				return m_oItems.Last;
			}
		}
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		static CPLinkedList()
		{
			m_bIsPropertyModule = typeof(CPropertyModule).IsAssignableFrom(typeof(T));
		}

		public CPLinkedList()
		{
			m_oItems = new LinkedList<T>();
		}
		public CPLinkedList(byte btTag)
			: base(btTag)
		{
			m_oItems = new LinkedList<T>();
		}

		public void Add(T item)
		{
			m_oItems.AddLast(item);
			// Example: appending to a list of 3 makes Count 4 and records ADD_1(3), the new last
			// index.
			_OnItemChanged(CChangeRecord.ADD_1(!m_bIsPropertyModule ? (m_oItems.Count - 1) : 0));
		}
		public LinkedListNode<T> AddAfter(LinkedListNode<T> node, T value)
		{
			LinkedListNode<T> oNode = m_oItems.AddAfter(node, value);
			_OnItemChanged(CChangeRecord.ADD_1(!m_bIsPropertyModule ? (m_oItems.Count - 1) : 0));
			return oNode;
		}
		public void AddAfter(LinkedListNode<T> node, LinkedListNode<T> newNode)
		{
			m_oItems.AddAfter(node, newNode);
			_OnItemChanged(CChangeRecord.ADD_1(!m_bIsPropertyModule ? (m_oItems.Count - 1) : 0));
		}
		public LinkedListNode<T> AddBefore(LinkedListNode<T> node, T value)
		{
			LinkedListNode<T> oNode = m_oItems.AddBefore(node, value);
			_OnItemChanged(CChangeRecord.ADD_1(!m_bIsPropertyModule ? (m_oItems.Count - 1) : 0));
			return oNode;
		}
		public void AddBefore(LinkedListNode<T> node, LinkedListNode<T> newNode)
		{
			m_oItems.AddBefore(node, newNode);
			_OnItemChanged(CChangeRecord.ADD_1(!m_bIsPropertyModule ? (m_oItems.Count - 1) : 0));
		}
		public LinkedListNode<T> AddFirst(T value)
		{
			LinkedListNode<T> oNode = m_oItems.AddFirst(value);
			_OnItemChanged(CChangeRecord.ADD_1(0));
			return oNode;
		}
		public void AddFirst(LinkedListNode<T> node)
		{
			m_oItems.AddFirst(node);
			_OnItemChanged(CChangeRecord.ADD_1(0));
		}
		public LinkedListNode<T> AddLast(T value)
		{
			LinkedListNode<T> oNode = m_oItems.AddLast(value);
			_OnItemChanged(CChangeRecord.ADD_1(!m_bIsPropertyModule ? (m_oItems.Count - 1) : 0));
			return oNode;
		}
		public void AddLast(LinkedListNode<T> node)
		{
			m_oItems.AddLast(node);
			_OnItemChanged(CChangeRecord.ADD_1(!m_bIsPropertyModule ? (m_oItems.Count - 1) : 0));
		}
		public void Clear()
		{
			int nCount = m_oItems.Count;
			StringBuilder szDelete = new StringBuilder(CChangeRecord.MAX_BUFFER_LENGTH);
			for (int i = 0; i < nCount; ++i)
			{
				// Example: 3 items give DELETE_1 for 0, 1 and 2 in one string; for modules the
				// same number of DELETE_1(0) records.
				CChangeRecord.DELETE_1(!m_bIsPropertyModule ? i : 0, szDelete);
			}
			m_oItems.Clear();
			_OnItemChanged(szDelete.ToString());
		}
		public bool Contains(T item)
		{
			return m_oItems.Contains(item);
		}
		public void CopyTo(T[] array, int arrayIndex)
		{
			m_oItems.CopyTo(array, arrayIndex);
		}
		public LinkedListNode<T> Find(T value)
		{
			return m_oItems.Find(value);
		}
		public LinkedListNode<T> FindLast(T value)
		{
			return m_oItems.FindLast(value);
		}
		public IEnumerator<T> GetEnumerator()
		{
			return m_oItems.GetEnumerator();
		}
		public bool Remove(T item)
		{
			// Find returns the first node whose value equals item, so only the first of several
			// equal values is removed.
			LinkedListNode<T> oNode = m_oItems.Find(item);
			if (null != oNode)
			{
				Remove(oNode);
				return true;
			}
			return false;
		}
		public void Remove(LinkedListNode<T> node)
		{
			if (null != node)
			{
				// Count and the successor are read before removal, because LinkedList clears the
				// links of a removed node.
				int nCount = m_oItems.Count;
				LinkedListNode<T> oNext = node.Next;
				m_oItems.Remove(node);

				// With a successor, the loop makes one ASSIGNMENT_1 for the new last index (0 for
				// modules) and stops, since node is never its own old successor. The DELETE_1
				// below then names the old last index. Example: removing the second of four items
				// records ASSIGNMENT_1(2) and then DELETE_1(3).
				if (null != oNext)
				{
					for (int i = m_oItems.Count; i > 0; --i)
					{
						_OnItemChanged(CChangeRecord.ASSIGNMENT_1(m_bIsPropertyModule ? 0 : (i - 1)));
						if (!ReferenceEquals(node, oNext))
						{
							break;
						}
						oNext = node.Next;
					}
				}
				_OnItemChanged(CChangeRecord.DELETE_1(!m_bIsPropertyModule ? (nCount - 1) : 0));
			}
		}
		public void RemoveFirst()
		{
			// On an empty list LinkedList throws here, before any record is made.
			m_oItems.RemoveFirst();
			_OnItemChanged(CChangeRecord.DELETE_1(0));
		}
		public void RemoveLast()
		{
			m_oItems.RemoveLast();
			// After the removal, Count equals the old last index. Example: 3 items record
			// DELETE_1(2).
			_OnItemChanged(CChangeRecord.DELETE_1(!m_bIsPropertyModule ? m_oItems.Count : 0));
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_oItems.GetEnumerator();
		}
		private void _OnItemChanged(CPropertyModule oModule, byte btTag)
		{
			_SetModified(oModule, btTag);
		}

		protected override void _SetChangedDelegate(CPropertyObjectModule oParent, DOnPropertyModuleChanged cbOnChanged)
		{
			if (m_bIsPropertyModule)
			{
				foreach (T oItem in m_oItems)
				{
					CPropertyModule oModule = oItem as CPropertyModule;
					// Example: for a module third in the list, TakeWhile passes two items, so
					// MemberTag(2) is used. The list is walked again on every change.
					oModule.OnModified = delegate (CPropertyModule oChangedModule, byte btTag)
					{
						// The tag carries the module's own position at the time it changes.
						_OnItemChanged(oChangedModule, (byte)(btTag | CChangeRecord.MemberTag(m_oItems.TakeWhile(o => !ReferenceEquals(o, oItem)).Count())));
					};
				}
			}
			// Without a parent, or with an empty list, _SetModified() is not called.
			if (null != oParent && m_oItems.Count > 0)
			{
				_SetModified();
			}
		}
	}
}
