/*
 * Keeps an NGUI label's scale and line width in step with its text and container. Each Update
 * skips work while an attached animation plays and caches the label settings that affect layout.
 * Only when one of them changed does it recompute a whole-number scale from the printed text size,
 * bounded by minFontSize and maxFontSize. It then derives lineWidth from the panel's or widget's x
 * scale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DynamicUILabel : MonoBehaviour 
{
	public UIWidget widgetContainer;
	public UIPanel panelContainer;
	public float relativeWidth = 1f;
	public float absoluteWidth = 0f;
	public int minFontSize = 0;
	public int maxFontSize = 0;

	private UILabel mLabel;
	private Animation mAnim;
	private Vector3 mLastLocalScale;
	private string mLastText;
	private bool mLastSupportedEncoding;
	private UIFont.SymbolStyle mLastSymbolStyle;
	private int mLastLineWidth;
	private int mLastLineCount;
	private int mLastMinFontSize;
	private int mLastMaxFontSize;

	private void Awake() 
	{
		mLabel = GetComponent<UILabel>();
		mAnim = animation;
	}

	private void Update() 
	{
		if( mLabel == null )
		{
			return;
		}

		if( mAnim != null && mAnim.isPlaying )
		{
			return;
		}

		// A changed scale, including one set further down, marks the label for rebuild on the next
		// Update.
		if( mLastLocalScale != mLabel.transform.localScale )
		{
			mLastLocalScale = mLabel.transform.localScale;
			mLabel.MarkAsChanged();
		}

		bool updateLabel = false;

		if( mLastText != mLabel.text || 
		    mLastSupportedEncoding != mLabel.supportEncoding || 
		    mLastSymbolStyle != mLabel.symbolStyle || 
		    mLastLineWidth != mLabel.lineWidth || 
		    mLastLineCount != mLabel.maxLineCount || 
		    mLastMinFontSize != minFontSize || 
		    mLastMaxFontSize != maxFontSize )
		{
			mLastText = mLabel.text;
			mLastSupportedEncoding = mLabel.supportEncoding;
			mLastSymbolStyle = mLabel.symbolStyle;
			mLastLineWidth = mLabel.lineWidth;
			mLastLineCount = mLabel.maxLineCount;
			mLastMinFontSize = minFontSize;
			mLastMaxFontSize = maxFontSize;
			
			updateLabel = true;
		}

		if( updateLabel )
		{
			if( mLabel.lineWidth > 0 && mLabel.maxLineCount > 0 )
			{
				Vector2 printVector = mLabel.font.CalculatePrintedSize( mLabel.text, mLabel.supportEncoding, mLabel.symbolStyle );
				
				// Example: maxLineCount 2, lineWidth 300 and printed size (150, 1) give
				// 2*300/150/1 = 4, so the scale is 4 before the bounds apply.
				float divisio = ( float ) mLabel.maxLineCount * ( float ) mLabel.lineWidth / printVector.x / printVector.y;
				
				int scale = Mathf.FloorToInt( divisio );

				if( minFontSize > 0 && maxFontSize > 0 )
				{
					scale = Mathf.Clamp( scale, minFontSize, maxFontSize );
				}
				else if( minFontSize > 0 )
				{
					scale = Mathf.Max( scale, minFontSize );
				}
				else if( maxFontSize > 0 )
				{
					scale = Mathf.Min( scale, maxFontSize );
				}
				else
				{
					// With neither bound set, the current scale is kept, floored.
					scale = Mathf.FloorToInt( mLabel.transform.localScale.x );
				}

				mLabel.transform.localScale = new Vector3( scale, scale, 1f );
			}
		}

		int finalLineWidth = mLabel.lineWidth;
		
		if( panelContainer != null )
		{
			// The panel takes precedence over the widget, and both parts truncate separately.
			// Example: x scale 400, relativeWidth 0.5 and absoluteWidth 20 give 200 + 20 = 220.
			finalLineWidth = ( int ) ( panelContainer.transform.localScale.x * relativeWidth );
			finalLineWidth += ( int ) absoluteWidth;
		}
		else if( widgetContainer != null )
		{
			finalLineWidth = ( int ) ( widgetContainer.transform.localScale.x * relativeWidth );
			finalLineWidth += ( int ) absoluteWidth;
		}

		if( finalLineWidth != mLabel.lineWidth )
		{
			mLabel.lineWidth = finalLineWidth;
		}
	}
}
