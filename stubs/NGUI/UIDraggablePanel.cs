// Stand-in for the NGUI UI library (UIDraggablePanel, UIDragPanelContents): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// A scrolling panel. No finger drags it here; ResetPosition scrolls it back to its start.
/// </summary>
public class UIDraggablePanel : MonoBehaviour
{
	/// <summary>
	/// Set to reset the position again in the next LateUpdate (after the content was laid out).
	/// </summary>
	public bool repositionClipping = false;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	/// <summary>
	/// Scrolls so the top-left corner of the content meets the top-left corner of the clipped area:
	/// the clip moves over the content and the panel moves the other way, so the clipped area stays
	/// where it is on screen. An axis without clipping is left alone.
	/// </summary>
	public void ResetPosition()
	{
		UIPanel p = panel;
		Vector3 min;
		Vector3 max;
		if (p == null || !UIWidget.CalculateBounds(transform, transform, out min, out max))
		{
			return;
		}
		Vector4 clip = p.clipRange;
		Vector3 shift = Vector3.zero;
		if (clip.z > 0f)
		{
			shift.x = (clip.x - clip.z * 0.5f) - min.x;
		}
		if (clip.w > 0f)
		{
			shift.y = (clip.y + clip.w * 0.5f) - max.y;
		}
		clip.x -= shift.x;
		clip.y -= shift.y;
		p.clipRange = clip;
		transform.localPosition += shift;
	}

	void LateUpdate()
	{
		if (repositionClipping)
		{
			repositionClipping = false;
			ResetPosition();
		}
	}
}

/// <summary>
/// Marks an object whose drags scroll draggablePanel.
/// </summary>
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}
