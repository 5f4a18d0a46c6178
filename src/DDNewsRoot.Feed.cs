/*
 * Builds the news feed screen. Before navigation it asks the player manager for news and blocks
 * navigation until the reply arrives. The reply rebuilds a table of cells, with one prefab chosen
 * per message type, and the scroll view is repositioned at the end of that frame. While the screen
 * is shown it listens for opponent evaluation, which leads to the battle scene, and for
 * other-player info, which opens a commands popup. OnDismiss removes all three subscriptions added
 * by PreNavigate and OnNavigate.
 */
using UnityEngine;
using System.Collections;
using System;

public partial class DDNewsRoot : MonoBehaviour
{
	
	public GameObject _cellChatPrefab;
	public GameObject _cellAnnouncementPrefab;
	public GameObject _cellMissionPrefab;
	public GameObject _cellLevelUpPrefab;
	public GameObject _cellLossPrefab;
	public GameObject _cellLossNoRetaliatePrefab;
	public GameObject _cellWonPrefab;
	public GameObject _cellHirePrefab;
	public GameObject _cellGeneralPrefab;
	public GameObject _cellInvitePrefab;
	public GameObject _cellFriendPrefab;
	public GameObject _cellHealingPrefab;
	public GameObject _cellBannerPrefab;
	
	UIDraggablePanel newsScrollPanel;
	
	public GameObject ScrollGrid;
	public GameObject BackgroundRef;
	
	public UIPanel havenPanel;
	public UIPanel marketPanel;
	public UIPanel bankPanel;
	
	public UIDraggablePanel mDraggablePanel;
	
	/// <summary>
	/// Cells created by the last rebuild, kept so the next rebuild can destroy them before adding
	/// new ones.
	/// </summary>
	private BetterList<GameObject> mGridChildren = new BetterList<GameObject>();
	private UITable mUITable;
	private NewsModel mNews;
	
	/// <summary>
	/// Running position handed to each cell and reset to zero on every news update, so the first
	/// cell gets 0, the second 1, and so on.
	/// </summary>
	private int mIndex;
	
	public NavigationProperties navProps;
	
	private void PreNavigate() 
	{
		
		// Navigation stays blocked until OnNewsUpdate has built the grid and sets this back to
		// true.
		this.navProps.ReadyToNavigate = false;
		SingletonMonoBehaviour<PlayerManager>.Instance.OnNewsUpdate += this.OnNewsUpdate;
		SingletonMonoBehaviour<PlayerManager>.Instance.GetNews();
		
	}
	
	private void OnNavigate()
	{
		
		SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript( "News", false );
		SingletonMonoBehaviour<PlayerManager>.Instance.OnEvaluateOpponent += this.OnEvaluateOpponent;
		SingletonMonoBehaviour<PlayerManager>.Instance.OnOtherPlayerInfo += this.OnOtherPlayerInfo;
	}
	
	private void OnDismiss()
	{
		
		SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript( "News", true );
		SingletonMonoBehaviour<PlayerManager>.Instance.OnEvaluateOpponent -= this.OnEvaluateOpponent;
		SingletonMonoBehaviour<PlayerManager>.Instance.OnOtherPlayerInfo -= this.OnOtherPlayerInfo;
		
		SingletonMonoBehaviour<PlayerManager>.Instance.OnNewsUpdate -= this.OnNewsUpdate;
	}
	
	void Start() 
	{
		// Cached here for Reset, so Start must have run before the first news update repositions
		// the table.
		this.mUITable = this.ScrollGrid.GetComponent<UITable>();
	}
	
	#region Delegate Methods
	
	public void OnNewsUpdate( NewsModel news )
	{
		this.mIndex = 0;
		this.mNews = news;
		this.UpdateGrid();
		
		this.navProps.ReadyToNavigate = true;
	}
	
	void UpdateGrid( )
	{
		for( int i = 0; i < this.mGridChildren.size; i++ )
		{
			NGUITools.DestroyImmediate(this.mGridChildren[i]);
		}
		
		this.mGridChildren.Clear();
		
		foreach( NewsMessageModel newsMsg in this.mNews.Messages )
		{
			// Each listed type id maps to one prefab. Any other id falls through to the general
			// prefab and logs a warning, so no message is left without a cell.
			switch( newsMsg.MessageTypeId )
			{
			case "banner":
				this.AddCell(this._cellBannerPrefab, newsMsg);
				break;
			case "whisper":
				this.AddCell(this._cellChatPrefab, newsMsg);
				break;
			case "announcement":
				this.AddCell(this._cellAnnouncementPrefab, newsMsg);
				break;
			case "mission_completed":
				this.AddCell(this._cellMissionPrefab, newsMsg);
				break;
			case "player_life_skill_levelled_up":
				this.AddCell(this._cellLevelUpPrefab, newsMsg);
				break;
			case "attacked_and_lost_get_revenge":
				this.AddCell(this._cellLossPrefab, newsMsg);
				break;
			case "attacked_and_lost":
				this.AddCell(this._cellLossNoRetaliatePrefab, newsMsg);
				break;
			case "attacked_and_won":
				this.AddCell(this._cellWonPrefab, newsMsg);
				break;
			case "you_were_hired":
				this.AddCell(this._cellHirePrefab, newsMsg);
				break;
			case "you_were_invited_to_a_haven":
				this.AddCell(this._cellInvitePrefab, newsMsg);
				break;
			case "you_were_added_as_a_friend":
				this.AddCell(this._cellFriendPrefab, newsMsg);
				break;
			case "you_were_healed":
				this.AddCell(this._cellHealingPrefab, newsMsg);
				break;
			default:
				this.AddCell(this._cellGeneralPrefab, newsMsg);
				Debug.LogWarning(this + " - Unhandled news item, ID = " + newsMsg.MessageTypeId);
				break;
			}
		}
		
		// Repositioning waits until the end of the frame, after the new cells were added, before
		// the table lays them out and the scroll view resets.
		StartCoroutine( Reset() );
	}
	
	void AddCell( GameObject prefab, NewsMessageModel message )
	{
		GameObject cell = NGUITools.AddChild(this.ScrollGrid, prefab);
		this.mGridChildren.Add(cell);
		cell.name = "N" + message.Index;
		
		if( cell != null )
		{
			DDNewsCell cellScript = cell.GetComponent<DDNewsCell>();
			if( cellScript != null )
			{
				cellScript.SetModel(message, this.mIndex);
				cellScript.newsRoot = this;
			}
		}
		
		this.mIndex++;
	}
	
	IEnumerator Reset()
	{
		yield return new WaitForEndOfFrame();
		
		this.mUITable.Reposition();
		
		if( this.mDraggablePanel != null )
		{
			this.mDraggablePanel.ResetPosition();
			this.mDraggablePanel.repositionClipping = true;
		}
	}
	
	void MobageButtonClicked() {
		SingletonMonoBehaviour<MobageManager>.Instance.ShowCommunity();
	}
	
	void OnEvaluateOpponent( BattleModel battle )
	{
		// Removes this screen's subscriptions before the scene change so these handlers stop
		// receiving player manager events.
		this.OnDismiss();
		SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel( "BattleScene", true, 1f );
	}
	
	void OnOtherPlayerInfo( PlayerModel player )
	{
		DDPlayerCommandsPopup popup = DDPlayerCommandsPopup.Show(player);
		
		// Every button is hidden first, and then only block, heal, hire, profile, whisper and
		// possibly haven are turned back on.
		popup.SetAllActive(false);
		
		popup.SetActive(popup.blockButton, true);
		
		// If the current player has no haven, the haven button stays hidden. Otherwise it shows
		// only when the other player's haven differs from it.
		if( SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven != null) 
		{
			popup.SetActive(popup.havenButton,!(player.Haven == SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven));
		}
		
		popup.SetActive(popup.healButton, true);
		popup.SetActive(popup.hireButton, true);
		popup.SetActive(popup.profileButton, true);
		popup.SetActive(popup.whisperButton, true);
	}
	
	#endregion
}
