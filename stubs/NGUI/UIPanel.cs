// Stand-in for the NGUI UI library (UIPanel): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// A group of widgets. clipRange is the clipped area in the panel's local space: centre x, y and
/// width z, height w (zero size: no clipping).
/// </summary>
public class UIPanel : MonoBehaviour
{
	[SerializeField] Vector4 mClipRange = Vector4.zero;

	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}
}
