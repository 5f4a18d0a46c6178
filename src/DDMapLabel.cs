/*
 * A floating name label for a board object, optionally with bouncing icons. CreateLabel
 * instantiates a cached prefab under the map UI panel, and AttachToBoardObject makes Update follow
 * that object's world position while keeping the label's own z. Refresh sizes the background to
 * the printed text plus padding and icon height, and places the icons. Update rescales the icons
 * and their bounce start whenever the map zoom changes. The zoom factor is board.input's x scale
 * times 2.
 */
using UnityEngine;

public class DDMapLabel : MonoBehaviour
{
	public DDMapBoard board;
	
	public UISprite backgroundSprite;

	public UILabel nameLabel;

	public UISprite arrow;

	public float iconDisplayOffsetX = -100f;

	public float iconDisplayOffsetY = 500f;

	public float iconHeight;

	public Vector2 padding;

	BetterList<UISprite> mIconList;

	GameObject mAttachedBoardObject;

	Vector3 mAttachOffset;

	float prevCameraZoom;

	Vector3 iconBaseScale;

	private bool showLabel = true;
	
	/// <summary>
	/// The icon list is created in the constructor, before any Unity callback, so AddIcon works
	/// straight after instantiation.
	/// </summary>
	DDMapLabel ()
	{
		mIconList = new BetterList<UISprite>();
	}

	static Object mPrefab = null;

	void Start()
	{
		Refresh ();
	}

	void Update()
	{
		if (mAttachedBoardObject != null)
		{
			// The offset is added in the attached object's parent space and then converted to
			// world space.
			Vector3 newPosition = mAttachedBoardObject.transform.parent.TransformPoint (mAttachedBoardObject.transform.localPosition + mAttachOffset);
			transform.position = new Vector3(newPosition.x, newPosition.y, transform.position.z);
		}

		// The factor is 1 at a map scale of 0.5, the ResetScale size; a map scale of 0.75 gives
		// 1.5.
		float zoomFactor = board.input.transform.localScale.x * 2f;

		// prevCameraZoom starts at 0, so the first frame that has icons always applies the zoom.
		if (mIconList.size > 0 && zoomFactor != prevCameraZoom)
		{
			for (int i = 0 ; i < mIconList.size ; ++i)
			{
				UISprite sprite = mIconList[i];

				TweenPosition t = sprite.gameObject.GetComponent<TweenPosition>();
				// Only the base height scales with zoom. The bounce always rises a fixed 50 units
				// above it.
				t.from.y = iconDisplayOffsetY * zoomFactor;
				t.to.y = iconDisplayOffsetY * zoomFactor + 50;

				// Every icon takes iconBaseScale, which holds the scale of the most recently added
				// icon.
				sprite.transform.localScale = new Vector3(iconBaseScale.x * zoomFactor, iconBaseScale.y * zoomFactor, 1f);
			}
			prevCameraZoom = zoomFactor;
		}
	}

	public static DDMapLabel CreateLabel (UIPanel mapUI, DDMapBoard board)
	{
		if (mPrefab == null)
		{
			mPrefab = Resources.Load("Prefabs/Map/DDMapLabel");
		}
		
		if (mPrefab != null)
		{
			GameObject gameObject = Object.Instantiate (mPrefab) as GameObject;
			if (gameObject != null)
			{
				DDMapLabel label = gameObject.GetComponent<DDMapLabel>();
				if (label != null)
				{
					UnityHelper.ReparentTransform(label.transform, mapUI.transform);

					label.board = board;
					return label;
				}
			}
		}
		return null;
	}

	public void AttachToBoardObject (GameObject boardObject, Vector2 attachOffset)
	{
		mAttachedBoardObject = boardObject;
		// The Vector2 offset is stored with z set to 0.
		mAttachOffset = attachOffset;
	}

	public void SetLabelText (string text)
	{
		nameLabel.text = text;
		Refresh ();
	}

	public void SetArrowVisibility (bool visible)
	{
		arrow.enabled = visible;
	}

	public void AddIcon (UIAtlas atlas, string spriteName)
	{
		UISprite sprite = NGUITools.AddSprite (gameObject, atlas, spriteName);
		AddIcon (sprite);
	}
	
	public void AddIcon (UISprite sprite)
	{
		sprite.transform.parent = transform;

		mIconList.Add (sprite);
		sprite.MakePixelPerfect ();
		// Keeps the pixel-perfect aspect ratio while setting the height to iconHeight; for
		// example, 64x32 with iconHeight 40 becomes 80x40.
		sprite.transform.localScale = new Vector3(
		                                          (sprite.transform.localScale.x / sprite.transform.localScale.y) * iconHeight,
		                                          iconHeight,
		                                          1f);
		iconBaseScale = sprite.transform.localScale;

		TweenPosition tween = sprite.gameObject.AddComponent<TweenPosition>();
		tween.method = UITweener.Method.EaseOut;
		// PingPong makes the icon bob between its base height and 50 units above it every 0.5
		// seconds.
		tween.style = UITweener.Style.PingPong;
		tween.duration = 0.5f;
		tween.from.y = iconDisplayOffsetY;
		tween.to.y = iconDisplayOffsetY + 50;

		Refresh ();
	}

	public void HideLabel(bool hide)
	{
		// Takes effect on the next Refresh, which runs in Start, SetLabelText and AddIcon.
		showLabel = !hide;
	}

	void Refresh ()
	{
		// The background width is the printed text width times the label's scale, plus padding on
		// both sides.
		Vector2 size = nameLabel.font.CalculatePrintedSize(nameLabel.text, nameLabel.supportEncoding, nameLabel.symbolStyle);
		backgroundSprite.transform.localScale = new Vector3(
			size.x * nameLabel.transform.localScale.x + padding.x * 2f,
			size.y * nameLabel.transform.localScale.y + padding.y * 2f,
			1f);

		if (mIconList.size > 0)
		{
			float zoomFactor = board.input.transform.localScale.x * 2f;
			for (int i = 0 ; i < mIconList.size ; ++i)
			{
				UISprite sprite = mIconList[i];

				// A z of -1 places the icons in front of the label.
				sprite.transform.localPosition = new Vector3(iconDisplayOffsetX * zoomFactor, iconDisplayOffsetY * zoomFactor, -1f);
			}

			// The background grows by iconHeight once, however many icons there are.
			backgroundSprite.transform.localScale = new Vector3(
				backgroundSprite.transform.localScale.x,
				backgroundSprite.transform.localScale.y + iconHeight,
				backgroundSprite.transform.localScale.z);
		}
		
		NGUITools.SetActive(backgroundSprite.gameObject, showLabel);
		NGUITools.SetActive(nameLabel.gameObject, showLabel);
	}
}
