// Stand-in for the NGUI UI library (UIWidget): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// Base of the drawn elements. Nothing is drawn here: a widget keeps its state (colour, depth,
/// pivot, material) for the game and the host to read. Its size is its transform's local scale
/// times relativeSize, placed around the transform's origin by the pivot, as in NGUI 2.x.
/// Not abstract, so a field typed UIWidget can be given a component of its own.
/// </summary>
public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] int mDepth = 0;
	[SerializeField] Material mMaterial;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public virtual Material material
	{
		get { return mMaterial; }
		set { mMaterial = value; }
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	/// <summary>
	/// Size in local units before the transform's scale: one unit, or the printed text for a label.
	/// </summary>
	public virtual Vector2 relativeSize
	{
		get { return Vector2.one; }
	}

	/// <summary>
	/// The sliced border (left, bottom, right, top); the sprites here carry no border data.
	/// </summary>
	public virtual Vector4 border
	{
		get { return Vector4.zero; }
	}

	/// <summary>
	/// Snaps the position and scale to whole pixels.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
		Vector3 scale = t.localScale;
		t.localScale = new Vector3(Mathf.Round(scale.x), Mathf.Round(scale.y), scale.z);
	}

	/// <summary>
	/// NGUI rebuilds the widget's geometry after this; nothing is drawn here, so there is nothing
	/// to rebuild.
	/// </summary>
	public void MarkAsChanged()
	{
	}

	/// <summary>
	/// The widget's rectangle in its own local space (before the transform's scale).
	/// </summary>
	internal void GetLocalRect(out Vector2 min, out Vector2 max)
	{
		Vector2 size = relativeSize;
		float left;
		float bottom;
		switch (mPivot)
		{
			case Pivot.TopLeft: case Pivot.Left: case Pivot.BottomLeft: left = 0f; break;
			case Pivot.TopRight: case Pivot.Right: case Pivot.BottomRight: left = -size.x; break;
			default: left = -size.x * 0.5f; break;
		}
		switch (mPivot)
		{
			case Pivot.BottomLeft: case Pivot.Bottom: case Pivot.BottomRight: bottom = 0f; break;
			case Pivot.TopLeft: case Pivot.Top: case Pivot.TopRight: bottom = -size.y; break;
			default: bottom = -size.y * 0.5f; break;
		}
		min = new Vector2(left, bottom);
		max = new Vector2(left + size.x, bottom + size.y);
	}

	/// <summary>
	/// The box around every active widget under content, in the local space of relativeTo.
	/// False when there is no widget.
	/// </summary>
	internal static bool CalculateBounds(Transform relativeTo, Transform content, out Vector3 min, out Vector3 max)
	{
		bool found = false;
		min = Vector3.zero;
		max = Vector3.zero;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			Vector2 a;
			Vector2 b;
			w.GetLocalRect(out a, out b);
			Transform t = w.cachedTransform;
			Vector3[] corners =
			{
				new Vector3(a.x, a.y, 0f), new Vector3(a.x, b.y, 0f),
				new Vector3(b.x, a.y, 0f), new Vector3(b.x, b.y, 0f),
			};
			foreach (Vector3 corner in corners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(t.TransformPoint(corner));
				if (!found)
				{
					min = p;
					max = p;
					found = true;
				}
				else
				{
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
			}
		}
		return found;
	}
}
