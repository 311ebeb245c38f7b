/*
 * Wraps a Dictionary and reports every add, delete and overwrite as a change record that
 * CChangeRecord builds from the key and passes to _OnItemChanged. Reads and lookups go straight to
 * the inner dictionary. When TValue derives from CPropertyModule, _SetChangedDelegate hooks each
 * value present at that time, so its own changes reach _SetModified tagged with a member tag from
 * its key's hash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RENVOTIX
{
	public class CPDictionary<TKey, TValue> : CPropertyObject, IDictionary<TKey, TValue>, ICollection<KeyValuePair<TKey, TValue>>, IEnumerable<KeyValuePair<TKey, TValue>>, IEnumerable
	{
		/// <summary>
		/// Set per closed generic type; true when TValue derives from CPropertyModule.
		/// </summary>
		private static bool m_bIsPropertyModule;
		private Dictionary<TKey, TValue> m_oItems;

		public TValue this[TKey key]
		{
			get
			{
				return m_oItems[key];
			}
			set
			{
				// Reports a delete followed by an add for the key, whether the key was new or
				// already present.
				m_oItems[key] = value;
				_OnItemChanged(CChangeRecord.DELETE_1(key), CChangeRecord.ADD_1(key));
			}
		}

		public ICollection<TKey> Keys
		{
			get
			{
				return m_oItems.Keys;
			}
		}
		public ICollection<TValue> Values
		{
			get
			{
				return m_oItems.Values;
			}
		}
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

		static CPDictionary()
		{
			m_bIsPropertyModule = typeof(CPropertyModule).IsAssignableFrom(typeof(TValue));
		}

		public CPDictionary()
		{
			m_oItems = new Dictionary<TKey, TValue>();
		}
		public CPDictionary(byte btPropertyTag)
			: base(btPropertyTag)
		{
			m_oItems = new Dictionary<TKey, TValue>();
		}

		public void Add(TKey key, TValue value)
		{
			m_oItems.Add(key, value);
			_OnItemChanged(CChangeRecord.ADD_1(key));
		}
		public void Add(KeyValuePair<TKey, TValue> item)
		{
			m_oItems.Add(item.Key, item.Value);
			_OnItemChanged(CChangeRecord.ADD_1(item.Key));
		}
		public void Clear()
		{
			Clear(false);
		}
		public void Clear(bool bSilent)
		{
			// When bSilent is false, one delete record per key is collected into a single string
			// while the keys still exist and reported in one call before clearing. When bSilent is
			// true, the dictionary is cleared with no record.
			if (!bSilent)
			{
				StringBuilder szDelete = new StringBuilder(CChangeRecord.MAX_BUFFER_LENGTH);
				foreach (TKey key in m_oItems.Keys)
				{
					CChangeRecord.DELETE_1(key, szDelete);
				}
				_OnItemChanged(szDelete.ToString());
			}
			m_oItems.Clear();
		}
		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			return m_oItems.Contains(item);
		}
		public bool ContainsKey(TKey key)
		{
			return m_oItems.ContainsKey(key);
		}
		/// <summary>
		/// Stops without error once the array is full.
		/// </summary>
		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			IEnumerator<KeyValuePair<TKey, TValue>> enumerator = GetEnumerator();
			while(enumerator.MoveNext())
			{
				if (arrayIndex >= array.Length)
				{
					break;
				}
				array[arrayIndex++] = enumerator.Current;
			}
		}
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return m_oItems.GetEnumerator();
		}
		public bool Remove(TKey key)
		{
			if (m_oItems.Remove(key))
			{
				_OnItemChanged(CChangeRecord.DELETE_1(key));
				return true;
			}
			return false;
		}
		public bool Remove(KeyValuePair<TKey, TValue> item)
		{
			if (m_oItems.Remove(item.Key))
			{
				_OnItemChanged(CChangeRecord.DELETE_1(item.Key));
				return true;
			}
			return false;
		}
		public bool TryGetValue(TKey key, out TValue value)
		{
			return m_oItems.TryGetValue(key, out value);
		}

		/// <summary>
		/// Points each current value's OnModified at a closure over its key. It then calls
		/// _SetModified() whenever a parent is given, even when the dictionary is empty.
		/// </summary>
		protected override void _SetChangedDelegate(CPropertyObjectModule oParent, DOnPropertyModuleChanged cbOnChanged)
		{
			if (m_bIsPropertyModule)
			{
				foreach (var item in m_oItems)
				{
					((CPropertyModule)(object)item.Value).OnModified = delegate(CPropertyModule oModule, byte btTag)
					{
						_OnItemChanged(oModule, (byte)(btTag | CChangeRecord.MemberTag(item.Key.GetHashCode())));
					};
				}
			}
			if (null != oParent)
			{
				_SetModified();
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		private void _OnItemChanged(CPropertyModule oModule, byte btTag)
		{
			_SetModified(oModule, btTag);
		}
	}
}
