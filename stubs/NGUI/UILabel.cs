// Stand-in for the NGUI UI library (UILabel): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// A text widget. The host reads text to show it.
/// </summary>
public class UILabel : UIWidget
{
	[SerializeField] string mText = string.Empty;
	[SerializeField] UIFont mFont;

	public int lineWidth = 0;
	public int maxLineCount = 0;
	public bool supportEncoding = true;
	public UIFont.SymbolStyle symbolStyle = UIFont.SymbolStyle.Uncolored;

	/// <summary>
	/// Setting null keeps the current text, as NGUI does.
	/// </summary>
	public string text
	{
		get { return mText; }
		set
		{
			if (value != null)
			{
				mText = value;
			}
		}
	}

	/// <summary>
	/// Every label of the game has a font; one that was given none gets a plain font component on
	/// its own object.
	/// </summary>
	public UIFont font
	{
		get
		{
			if (mFont == null)
			{
				mFont = gameObject.AddComponent<UIFont>();
			}
			return mFont;
		}
		set { mFont = value; }
	}

	/// <summary>
	/// The printed size of the text.
	/// </summary>
	public override Vector2 relativeSize
	{
		get { return font.CalculatePrintedSize(mText, supportEncoding, symbolStyle); }
	}
}
