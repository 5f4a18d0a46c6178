/*
 * Lists the player's titles by category and shows the active one. PreNavigate subscribes to
 * PlayerManager's list and change events and requests the list. OnListTitles then adds the titles
 * to mTitles and builds the "life" category. Checkbox changes rebuild the grid for another
 * category. OnDismiss unloads every icon loaded here, empties mTitles and unsubscribes, so it must
 * pair with each PreNavigate. Otherwise the handlers are added twice and titles pile up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DDTitlesPanel : MonoBehaviour {
	public GameObject 			titleCellPrefab;
	public UICheckbox			playerCheckbox;
	public UILabel 				activeTitle;
	public UITexture			activeIcon;
	public UIGrid 				grid;
	public GameObjectPool 		cellPool;
	public Texture2D 			iconBlock;	
	public UIDraggablePanel 	dragPanel;	
	
	// Internal
	private bool 								isResourceLoaded;
	/// <summary>
	/// Filled only by OnListTitles and emptied only in OnDismiss, so a listing adds to whatever is
	/// still held here.
	/// </summary>
	private BetterList<TitleModel> 				mTitles = new BetterList<TitleModel>();
	/// <summary>
	/// Only the cells now in use from cellPool. UnloadFilterResources and OnDismiss use this list
	/// to find which rank images to unload.
	/// </summary>
	private BetterList<GameObject>				mGridChildren = new BetterList<GameObject>();
	
	// Events & Handlers ==========
	void OnNavigate()
	{ 
		// Cleared so the first ChangeCategory after navigating doesn't unload images from cells of
		// an earlier visit.
		isResourceLoaded = false;
		if ( SingletonMonoBehaviour< PlayerManager >.Instance.CurrentPlayer.Title != null )
		{
			activeTitle.text = SingletonMonoBehaviour< PlayerManager >.Instance.CurrentPlayer.Title.Name;
			SingletonMonoBehaviour< ResourceManager >.Instance.LoadFile( SingletonMonoBehaviour< PlayerManager >.Instance.CurrentPlayer.Title.RankImage, string.Empty, string.Empty, OnLoadIconTexture, activeIcon );
		}
		else
		{
			OnChangeTitle( null );
		}
	}
	
	public void OnCheck()
	{ 
		if (UICheckbox.current.isChecked)
		{
			// The checkbox's tag is used as the category and compared with each title's SkillId.
			ChangeCategory(UICheckbox.current.tag);
		}
	}
	
	public void OnClear() {
		SingletonMonoBehaviour<PlayerManager>.Instance.ChangeTitle( null );
	}
	
	void PreNavigate()
	{
		SingletonMonoBehaviour<PlayerManager>.Instance.OnListTitles += OnListTitles;
		SingletonMonoBehaviour<PlayerManager>.Instance.OnChangeTitle += OnChangeTitle;
		SingletonMonoBehaviour<PlayerManager>.Instance.ListTitles(); 
	}
	
	void OnDismiss()
	{ 
		// Unchecks whichever category checkbox was last current and checks playerCheckbox, so the
		// next visit starts from that checkbox.
		UICheckbox.current.isChecked = false;
		playerCheckbox.isChecked = true;
		
		// Release Resources
		foreach ( GameObject cell in mGridChildren )
		{
			DDTitleCell titleCell = cell.GetComponent< DDTitleCell >();
			if ( titleCell.Model.RankImage != string.Empty )
			{
				SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile( titleCell.Model.RankImage );
			}
		}
		
		// The iconBlock placeholder is shared and never loaded, so it is skipped when unloading.
		if ( activeIcon.mainTexture != null && activeIcon.mainTexture != iconBlock )
		{
			SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile( activeIcon.mainTexture.name );
		}
		
		mTitles.Clear();
		SingletonMonoBehaviour<PlayerManager>.Instance.OnListTitles -= OnListTitles;
		SingletonMonoBehaviour<PlayerManager>.Instance.OnChangeTitle -= OnChangeTitle;
	}
	
	// Internal ============
	void ChangeCategory( string category )
	{
		// Images of the previous category's cells are unloaded before those cells go back to the
		// pool.
		if ( isResourceLoaded == true)
		{
			UnloadFilterResources();
		}
		
		cellPool.ReleaseAll();
		mGridChildren.Clear();
		// Reset runs here and again after the grid is filled. Each run waits for the end of the
		// frame before repositioning.
		Reset();
		
		foreach ( TitleModel title in mTitles )
		{			
			if (title.SkillId == category)
			{
				GameObject cell = cellPool.ObtainItem();
				// Only cells the pool actually returned are added.
				if ( cell != null) 
				{
					mGridChildren.Add( cell );
					DDTitleCell cellScript = cell.GetComponent<DDTitleCell>();
					cellScript.Model = title;
					if ( title.RankImage != string.Empty )
					{
						SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile( title.RankImage, string.Empty, string.Empty, OnLoadIconTexture, cellScript.Icon );
					}
					else
					{
						cellScript.Icon.mainTexture = iconBlock;
					}
				}
			}
		}
		
		isResourceLoaded = true;
		Reset();
	}
	
	void OnListTitles( BetterList< TitleModel > titles)
	{
		foreach( TitleModel title in titles)
		{
			mTitles.Add( title );
		}
		
		ChangeCategory( "life" );
	}
	
	/// <summary>
	/// Raised by PlayerManager and also called directly with null when the player has no title.
	/// </summary>
	void OnChangeTitle( TitleModel title)
	{		
		// Any loaded active icon is unloaded by its texture name and cleared before the new title
		// is shown.
		if ( activeIcon.mainTexture != null && activeIcon.mainTexture != iconBlock )
		{
			SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile( activeIcon.mainTexture.name );
			activeIcon.material = null;
			activeIcon.mainTexture = null;
		}
		
		if ( title == null )
		{
			activeTitle.text = "No Title";
			activeIcon.material = null;
			activeIcon.mainTexture = iconBlock;
		}
		else
		{
			activeTitle.text = title.Name;
			
			if ( title.RankImage != string.Empty )
			{
				SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile( title.RankImage, string.Empty, string.Empty, OnLoadIconTexture, activeIcon );
			}
			else
			{
				activeIcon.mainTexture = iconBlock;
			}
		}

	}
	
	void UnloadFilterResources()
	{
		foreach ( GameObject cell in mGridChildren )
		{
			DDTitleCell titleCell = cell.GetComponent< DDTitleCell >();
			if ( titleCell.Model.RankImage != string.Empty )
			{
				SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile( titleCell.Model.RankImage );
			}
		}
	}
	
	void Reset()
	{
		StartCoroutine( DelayedReset() );
	}
	
	/// <summary>
	/// Waits for the end of the frame, then resets the drag panel and repositions the grid, but
	/// only while the grid exists and is enabled.
	/// </summary>
	IEnumerator DelayedReset() 
    {
		yield return new WaitForEndOfFrame();
		if (grid != null && grid.enabled == true)
		{
			dragPanel.ResetPosition();
			grid.Reposition();
		}
	}
	
	private void OnLoadIconTexture( Texture2D response, object storedData, bool final )
	{
		// A null response leaves the target's current texture as it is.
		if ( response == null) { return; }
		
		// storedData is the UITexture passed to LoadFile, so each image lands in the cell or
		// active icon it was requested for.
		UITexture icon = storedData as UITexture;
		
		icon.material = null;
		icon.mainTexture = response;
	}
}
