// Stand-in for the NGUI UI library (UIGrid): a small working replacement of the members the game calls.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out its active children in cells of cellWidth x cellHeight, in name order (the game names
/// its cells "000", "001"... for this): along x, then a new row every maxPerLine cells
/// (Horizontal), or along -y, then a new column (Vertical). maxPerLine 0 means one line.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>
	/// Set to lay the grid out again in its next Update.
	/// </summary>
	public bool repositionNow = false;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		int x = 0;
		int y = 0;
		foreach (Transform t in ActiveChildrenByName(transform))
		{
			float z = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal)
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}

	internal static List<Transform> ActiveChildrenByName(Transform parent)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform t = parent.GetChild(i);
			if (t.gameObject.activeSelf)
			{
				list.Add(t);
			}
		}
		// Stable, so children with the same name keep their order.
		List<Transform> sorted = new List<Transform>(list.Count);
		foreach (Transform t in list)
		{
			int index = sorted.Count;
			while (index > 0 && string.CompareOrdinal(sorted[index - 1].name, t.name) > 0)
			{
				--index;
			}
			sorted.Insert(index, t);
		}
		return sorted;
	}
}
