// Stand-in for the NGUI UI library (UITexture): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// A widget that shows a texture, or the part of it given by uvRect. The host reads mainTexture to
/// show it.
/// </summary>
public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; }
	}

	/// <summary>
	/// Scales the widget to the shown part of the texture in pixels, e.g. 256x128 at a uvRect of
	/// width 0.5 gives 128x128.
	/// </summary>
	public override void MakePixelPerfect()
	{
		if (mTexture != null)
		{
			cachedTransform.localScale = new Vector3(Mathf.Round(mTexture.width * mRect.width), Mathf.Round(mTexture.height * mRect.height), 1f);
		}
		base.MakePixelPerfect();
	}
}
