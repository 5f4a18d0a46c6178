// Stand-in for the NGUI UI library (UIAnchor): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// Each frame, puts its object at a side of an area: the rectangle of widgetContainer, or else
/// what the orthographic camera that draws its layer sees. The point is the side plus
/// relativeOffset (a fraction of the area's size) plus absoluteOffset (in the parent's units).
/// style (the game's local NGUI addition) also stretches the object's scale to the area's width,
/// height or both. depthOffset moves it along z from its starting depth.
/// </summary>
public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
	}

	public Side side = Side.Center;
	public Style style = Style.None;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 absoluteOffset = Vector2.zero;
	public float depthOffset = 0f;
	public UIWidget widgetContainer;

	Camera mCamera;
	float mStartZ;

	void Start()
	{
		mStartZ = transform.localPosition.z;
	}

	void Update()
	{
		// The area's corners in world space.
		Vector3 a;
		Vector3 b;
		if (widgetContainer != null)
		{
			Vector2 min;
			Vector2 max;
			widgetContainer.GetLocalRect(out min, out max);
			Transform area = widgetContainer.cachedTransform;
			a = area.TransformPoint(new Vector3(min.x, min.y, 0f));
			b = area.TransformPoint(new Vector3(max.x, max.y, 0f));
		}
		else
		{
			if (mCamera == null)
			{
				mCamera = NGUITools.FindCameraForLayer(gameObject.layer);
				if (mCamera == null)
				{
					return;
				}
			}
			// What the orthographic camera sees: orthographicSize above and below its position.
			Vector3 c = mCamera.transform.position;
			float h = mCamera.orthographicSize;
			float w = h * Screen.width / Screen.height;
			a = new Vector3(c.x - w, c.y - h, 0f);
			b = new Vector3(c.x + w, c.y + h, 0f);
		}

		// The same corners in this object's parent space.
		Transform parent = transform.parent;
		if (parent != null)
		{
			a = parent.InverseTransformPoint(a);
			b = parent.InverseTransformPoint(b);
		}
		Vector3 size = b - a;

		float fx = 0.5f;
		float fy = 0.5f;
		switch (side)
		{
			case Side.BottomLeft: fx = 0f; fy = 0f; break;
			case Side.Left: fx = 0f; break;
			case Side.TopLeft: fx = 0f; fy = 1f; break;
			case Side.Top: fy = 1f; break;
			case Side.TopRight: fx = 1f; fy = 1f; break;
			case Side.Right: fx = 1f; break;
			case Side.BottomRight: fx = 1f; fy = 0f; break;
			case Side.Bottom: fy = 0f; break;
		}

		transform.localPosition = new Vector3(
			a.x + size.x * (fx + relativeOffset.x) + absoluteOffset.x,
			a.y + size.y * (fy + relativeOffset.y) + absoluteOffset.y,
			mStartZ + depthOffset);

		if (style != Style.None)
		{
			Vector3 scale = transform.localScale;
			if (style == Style.Horizontal || style == Style.Both)
			{
				scale.x = Mathf.Abs(size.x);
			}
			if (style == Style.Vertical || style == Style.Both)
			{
				scale.y = Mathf.Abs(size.y);
			}
			transform.localScale = scale;
		}
	}
}
