// Stand-in for the NGUI UI library (UISprite, UISlicedSprite): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// A widget that shows one sprite of an atlas, by name. The host reads spriteName to show it.
/// </summary>
public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	/// <summary>
	/// The atlas entry named spriteName (null when there is none); setting it sets spriteName.
	/// </summary>
	public UIAtlas.Sprite sprite
	{
		get
		{
			if (mAtlas == null)
			{
				return null;
			}
			foreach (UIAtlas.Sprite s in mAtlas.spriteList)
			{
				if (s != null && s.name == mSpriteName)
				{
					return s;
				}
			}
			return null;
		}
		set { mSpriteName = (value != null) ? value.name : null; }
	}
}

/// <summary>
/// A sprite drawn in nine slices; it keeps the same state as a sprite.
/// </summary>
public class UISlicedSprite : UISprite
{
}
