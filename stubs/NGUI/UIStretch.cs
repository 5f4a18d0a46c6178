// Stand-in for the NGUI UI library (UIStretch): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// While enabled, keeps the object's width at its height times aspectRatio.x / aspectRatio.y
/// (e.g. (2, 1): twice as wide as high). A zero ratio leaves the scale alone.
/// </summary>
public class UIStretch : MonoBehaviour
{
	public Vector2 aspectRatio = Vector2.zero;

	void Update()
	{
		if (aspectRatio.x > 0f && aspectRatio.y > 0f)
		{
			Vector3 scale = transform.localScale;
			scale.x = scale.y * aspectRatio.x / aspectRatio.y;
			transform.localScale = scale;
		}
	}
}
