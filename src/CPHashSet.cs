/*
 * Wraps a HashSet and reports each change as add or delete records identified by the items' hash
 * codes, passed to _OnItemChanged as one string per operation. Bulk operations build their records
 * in a StringBuilder. IntersectWith and SymmetricExceptWith snapshot the set first and let
 * _Records compare the contents before and after. Queries and copies go straight to the inner set.
 * When T derives from CPropertyModule, _SetChangedDelegate hooks each item so its own changes
 * arrive tagged by its hash code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace RENVOTIX
{
	public class CPHashSet<T> : CPropertyObject, ISet<T>, ICollection<T>, IEnumerable<T>, IEnumerable
	{
		private static bool m_bIsPropertyModule;
		private HashSet<T> m_oItems;

		public int Count
		{
			get
			{
				return m_oItems.Count;
			}
		}
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		static CPHashSet()
		{
			m_bIsPropertyModule = typeof(CPropertyModule).IsAssignableFrom(typeof(T));
		}

		public CPHashSet()
		{
			m_oItems = new HashSet<T>();
		}
		public CPHashSet(byte btPropertyTag)
			: base(btPropertyTag)
		{
			m_oItems = new HashSet<T>();
		}

		public bool Add(T item)
		{
			// A duplicate returns false with no record. A new item is recorded by its hash code,
			// so two distinct items with equal hashes produce the same record.
			if (m_oItems.Add(item))
			{
				_OnItemChanged(CChangeRecord.ADD_1(item.GetHashCode()));
				return true;
			}
			return false;
		}
		public void Clear()
		{
			// The records are gathered while the items are still present; then the set is cleared
			// and the whole batch goes out in one call.
			StringBuilder szDelete = new StringBuilder(CChangeRecord.MAX_BUFFER_LENGTH);
			foreach (T value in m_oItems)
			{
				CChangeRecord.DELETE_1(value.GetHashCode(), szDelete);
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
		public void CopyTo(T[] array, int arrayIndex, int count)
		{
			m_oItems.CopyTo(array, arrayIndex, count);
		}
		public void CopyTo(T[] array)
		{
			m_oItems.CopyTo(array);
		}
		public void ExceptWith(IEnumerable<T> other)
		{
			m_oItems.ExceptWith(other);
			StringBuilder szDelete = new StringBuilder(CChangeRecord.MAX_BUFFER_LENGTH);
			foreach (T value in other)
			{
				CChangeRecord.DELETE_1(value.GetHashCode(), szDelete);
			}
			_OnItemChanged(szDelete.ToString());
		}
		public IEnumerator<T> GetEnumerator()
		{
			return m_oItems.GetEnumerator();
		}
		/// <summary>
		/// A delete record is made for each item that other does not hold.
		/// </summary>
		public void IntersectWith(IEnumerable<T> other)
		{
			// The copy is taken before the change because _Records needs the old contents to find
			// what left.
			HashSet<T> oBefore = new HashSet<T>(m_oItems);
			m_oItems.IntersectWith(other);
			_OnItemChanged(_Records(oBefore));
		}
		public bool IsProperSubsetOf(IEnumerable<T> other)
		{
			return m_oItems.IsProperSubsetOf(other);
		}
		public bool IsProperSupersetOf(IEnumerable<T> other)
		{
			return m_oItems.IsProperSupersetOf(other);
		}
		public bool IsSubsetOf(IEnumerable<T> other)
		{
			return m_oItems.IsSubsetOf(other);
		}
		public bool IsSupersetOf(IEnumerable<T> other)
		{
			return m_oItems.IsSupersetOf(other);
		}
		public bool Overlaps(IEnumerable<T> other)
		{
			return m_oItems.Overlaps(other);
		}
		public bool Remove(T item)
		{
			if (m_oItems.Remove(item))
			{
				_OnItemChanged(CChangeRecord.DELETE_1(item.GetHashCode()));
				return true;
			}
			return false;
		}
		public bool SetEquals(IEnumerable<T> other)
		{
			return m_oItems.SetEquals(other);
		}
		public void SymmetricExceptWith(IEnumerable<T> other)
		{
			HashSet<T> oBefore = new HashSet<T>(m_oItems);
			// Example: the set {1,2} with other {2,3} becomes {1,3}, and _Records then gives a
			// delete for 2 and an add for 3.
			m_oItems.SymmetricExceptWith(other);
			_OnItemChanged(_Records(oBefore));
		}
		public void UnionWith(IEnumerable<T> other)
		{
			m_oItems.UnionWith(other);
			StringBuilder szAdd = new StringBuilder(CChangeRecord.MAX_BUFFER_LENGTH);
			foreach (T value in other)
			{
				CChangeRecord.ADD_1(value.GetHashCode(), szAdd);
			}
			_OnItemChanged(szAdd.ToString());
		}

		void ICollection<T>.Add(T item)
		{
			m_oItems.Add(item);
			_OnItemChanged(CChangeRecord.ADD_1(item.GetHashCode()));
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_oItems.GetEnumerator();
		}
		private void _OnItemChanged(CPropertyModule oModule, byte btTag)
		{
			_SetModified(oModule, btTag);
		}
		/// <summary>
		/// Delete records for the items of oBefore that the set no longer holds, then add records
		/// for the items it holds that oBefore did not.
		/// </summary>
		private string _Records(HashSet<T> oBefore)
		{
			// One string holds all deletes followed by all adds, with one lookup per item in each
			// of the two sets.
			StringBuilder szRecords = new StringBuilder(CChangeRecord.MAX_BUFFER_LENGTH);
			foreach (T value in oBefore)
			{
				if (!m_oItems.Contains(value))
				{
					CChangeRecord.DELETE_1(value.GetHashCode(), szRecords);
				}
			}
			foreach (T value in m_oItems)
			{
				if (!oBefore.Contains(value))
				{
					CChangeRecord.ADD_1(value.GetHashCode(), szRecords);
				}
			}
			return szRecords.ToString();
		}

		/// <summary>
		/// Sets each module's OnModified, so a repeated call replaces the hook it made before.
		/// </summary>
		protected override void _SetChangedDelegate(CPropertyObjectModule oParent, DOnPropertyModuleChanged cbOnChanged)
		{
			if (m_bIsPropertyModule)
			{
				foreach (T oItem in m_oItems)
				{
					// The static flag means T derives from CPropertyModule, so this cast succeeds
					// for any non-null item.
					CPropertyModule oModule = oItem as CPropertyModule;
					oModule.OnModified = delegate(CPropertyModule oChangedModule, byte btTag)
					{
						// The member tag is taken from the item's hash code at the moment of the
						// change.
						_OnItemChanged(oChangedModule, (byte)(btTag | CChangeRecord.MemberTag(oItem.GetHashCode())));
					};
				}
			}
			// Without a parent, or with an empty set, _SetModified() is not called.
			if (null != oParent && m_oItems.Count > 0)
			{
				_SetModified();
			}
		}
	}
}
