// Stand-in for the NGUI UI library (UITable): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// Stacks its active children top-down in name order, each as tall as the widgets under it, with
/// their left edges at x = 0. Every table the game lays out is such a one-column list.
/// </summary>
public class UITable : MonoBehaviour
{
	public void Reposition()
	{
		float top = 0f;
		foreach (Transform t in UIGrid.ActiveChildrenByName(transform))
		{
			Vector3 pos = t.localPosition;
			Vector3 min;
			Vector3 max;
			if (UIWidget.CalculateBounds(transform, t, out min, out max))
			{
				// Offsets of the child's edges from its origin, in the table's space.
				pos.x = -(min.x - pos.x);
				pos.y = top - (max.y - pos.y);
				top -= max.y - min.y;
			}
			else
			{
				pos.x = 0f;
				pos.y = top;
			}
			t.localPosition = pos;
		}
	}
}
