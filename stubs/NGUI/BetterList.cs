// Stand-in for the NGUI UI library (BetterList): a small working replacement of the members the game calls.
using System;
using System.Collections.Generic;

/// <summary>
/// A growable list over an array. The element count is the public field size, as in NGUI.
/// </summary>
public class BetterList<T>
{
	T[] mBuffer = new T[0];

	public int size = 0;

	public T this[int i]
	{
		get { return mBuffer[i]; }
		set { mBuffer[i] = value; }
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i)
		{
			yield return mBuffer[i];
		}
	}

	public void Add(T item)
	{
		if (size == mBuffer.Length)
		{
			Array.Resize(ref mBuffer, Math.Max(8, size * 2));
		}
		mBuffer[size++] = item;
	}

	/// <summary>
	/// Inserts before index; an index outside the list appends, as NGUI does.
	/// </summary>
	public void Insert(int index, T item)
	{
		if (index < 0 || index >= size)
		{
			Add(item);
			return;
		}
		Add(item);
		Array.Copy(mBuffer, index, mBuffer, index + 1, size - 1 - index);
		mBuffer[index] = item;
	}

	public bool Contains(T item)
	{
		return IndexOf(item) >= 0;
	}

	public bool Remove(T item)
	{
		int index = IndexOf(item);
		if (index < 0)
		{
			return false;
		}
		RemoveAt(index);
		return true;
	}

	public void RemoveAt(int index)
	{
		if (index < 0 || index >= size)
		{
			return;
		}
		--size;
		Array.Copy(mBuffer, index + 1, mBuffer, index, size - index);
		mBuffer[size] = default(T);
	}

	public void Clear()
	{
		Array.Clear(mBuffer, 0, size);
		size = 0;
	}

	/// <summary>
	/// Stable sort: elements that compare equal keep their order.
	/// </summary>
	public void Sort(Comparison<T> comparer)
	{
		for (int i = 1; i < size; ++i)
		{
			T item = mBuffer[i];
			int j = i - 1;
			while (j >= 0 && comparer(mBuffer[j], item) > 0)
			{
				mBuffer[j + 1] = mBuffer[j];
				--j;
			}
			mBuffer[j + 1] = item;
		}
	}

	int IndexOf(T item)
	{
		EqualityComparer<T> comparer = EqualityComparer<T>.Default;
		for (int i = 0; i < size; ++i)
		{
			if (comparer.Equals(mBuffer[i], item))
			{
				return i;
			}
		}
		return -1;
	}
}
