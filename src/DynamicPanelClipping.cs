/*
 * Each frame, sets the width and/or height of the clip range of the UIPanel on the same object to
 * a widget's local scale times relativeSize plus absoluteSize; it runs in edit mode too. Nothing
 * changes while the object's animation plays, when style is None, or without a panel or widget.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DynamicPanelClipping : MonoBehaviour
{
	public enum Style {None, Horizontal, Vertical, Both};
	
	public UIWidget widgetContainer;
	public Vector2 relativeSize = Vector2.one;
	public Vector2 absoluteSize = Vector2.zero;
	public Style style = Style.None;

	UIPanel		mPanel;
	UIDraggablePanel mDraggablePanel;
	Animation	mAnim;

	void Awake ()
	{
		mPanel = GetComponent<UIPanel>();
		mDraggablePanel = GetComponent<UIDraggablePanel>();
		mAnim = animation;
	}
	
	void Update ()
	{
		if ( mPanel == null )
			return;

		if ( mAnim != null && mAnim.isPlaying == true)
			return;

		if (style == Style.None)
			return;

		if (widgetContainer == null)
			return;
		
		Transform trans = widgetContainer.cachedTransform;
		
		Vector4 rect = mPanel.clipRange;
		
		if (style == Style.Both || style == Style.Horizontal)
		{
			// Example: scale x 300, relativeSize.x 1 and absoluteSize.x -20 give a clip width of
			// 280.
			rect.z = trans.localScale.x * relativeSize.x;
			rect.z += absoluteSize.x;
		}
		
		if (style == Style.Both || style == Style.Vertical)
		{
			rect.w = trans.localScale.y * relativeSize.y;
			rect.w += absoluteSize.y;
		}
		
		// The clip range is written only when its size differs, so the draggable panel is reset
		// only on a real change and not every frame.
		if (mPanel.clipRange != rect)
		{
			mPanel.clipRange = rect;
			if (mDraggablePanel != null)
			{
				mDraggablePanel.ResetPosition();
				mDraggablePanel.repositionClipping = true;
			}
		}
	}
}
