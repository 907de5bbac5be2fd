// Stand-in for Spine's ExposedList<T>: a growable list whose backing array is public.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
	/// <summary>
	/// A list that lets callers reach its backing array (Items) directly; Count tells how much of
	/// it is in use.
	/// </summary>
	public class ExposedList<T> : IEnumerable<T>
	{
		public T[] Items;
		public int Count;

		public ExposedList() : this(4) { }

		public ExposedList(int capacity)
		{
			Items = new T[Math.Max(0, capacity)];
		}

		public ExposedList(IEnumerable<T> items) : this(4)
		{
			foreach (T item in items) Add(item);
		}

		public T this[int index]
		{
			get
			{
				if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index");
				return Items[index];
			}
			set
			{
				if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index");
				Items[index] = value;
			}
		}

		public void Add(T item)
		{
			if (Count == Items.Length) Array.Resize(ref Items, Math.Max(4, Items.Length * 2));
			Items[Count++] = item;
		}

		public void Clear()
		{
			Array.Clear(Items, 0, Count);
			Count = 0;
		}

		public int IndexOf(T item)
		{
			return Array.IndexOf(Items, item, 0, Count);
		}

		public bool Contains(T item)
		{
			return IndexOf(item) >= 0;
		}

		public bool Remove(T item)
		{
			int index = IndexOf(item);
			if (index < 0) return false;
			RemoveAt(index);
			return true;
		}

		public void RemoveAt(int index)
		{
			if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index");
			Count--;
			Array.Copy(Items, index + 1, Items, index, Count - index);
			Items[Count] = default(T);
		}

		public T[] ToArray()
		{
			T[] copy = new T[Count];
			Array.Copy(Items, copy, Count);
			return copy;
		}

		/// <summary>
		/// Walks the items by index, so items added while walking are visited too.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			for (int i = 0; i < Count; i++) yield return Items[i];
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
