/*
 * Shows one title in the titles list and, when selected, asks PlayerManager to make that title the
 * player's title.
 */
using UnityEngine;

public class DDTitleCell : MonoBehaviour 
{
	public UITexture 			titleIcon;
	public UILabel 				titleLabel;
	
	// Internal
	private TitleModel 			mTitle;
	
	// Accessors ==============
	
	public TitleModel Model { 
		get { return mTitle; }
		// Setting Model fills titleLabel at once, so titleLabel must already be assigned and the
		// value must not be null.
		set { mTitle = value; PopulateData(); }
	}
	
	public UITexture Icon {
		get { return titleIcon; }
		// Icon exposes the texture so the panel can load a rank image straight into it.
		set { titleIcon = value; }
	}
	
	// Internal Functions ==========
	
	private void PopulateData()
	{
		titleLabel.text = mTitle.Name;
	}
	
	// Events & Handlers ============
	
	public void OnTitleSelect(GameObject go)
	{
		SingletonMonoBehaviour<PlayerManager>.Instance.ChangeTitle( mTitle );
	}
}
