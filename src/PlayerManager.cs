/*
 * Acts as the single shared point between the game's player screens and the web service for
 * player, rift, hunt, duel, friend, avatar, title and funnel actions. Each public request method
 * packs its arguments into a flat name/value string array and calls WebServiceManager; Init
 * registers a matching handler for each reply. Those handlers parse the response into a model,
 * keep the current rift, hunt or battle where later calls need it, and raise the matching event
 * for UI listeners. Some calls depend on that order: FinishRift needs a prior successful
 * StartRift, FinishHunt a StartHunt, and GetBattleResults an EvaluateOpponent. The class also
 * holds small shared UI state: panel names for scene transitions, the clear bonus, and ready flags
 * that gate growl and bar animations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerManager : SingletonMonoBehaviour<PlayerManager>
{
	/// <summary>
	/// Callback signatures for the events below; each one carries the model parsed from the
	/// matching web service reply, or nothing when the reply only confirms success.
	/// </summary>
	public delegate void OnCurrentPlayerUpdateDelegate(PlayerModel player);
	public delegate void StartRiftDelegate(RiftModel rift);
	public delegate void FinishRiftDelegate(RiftResultModel riftResult);
	public delegate void StartHuntDelegate(HuntModel hunt);
	public delegate void FinishHuntDelegate(HuntResultModel huntResult);
	public delegate void OnChangeBaseAvatarDelegate();
	public delegate void OnChangeAvatarClothingDelegate(AvatarClothingSet clothingSet);
	public delegate void OnPurchaseAvatarClothingDelegate(BetterList<AvatarClothingModel> clothing);
	public delegate void EvaluateOpponentDelegate(BattleModel battle);
	public delegate void GetBattleResultsDelegate(BattleResultsModel results);
	public delegate void GetFriendsDelegate(BetterList<PlayerModel> friends, int found);
	public delegate void AddFriendDelegate(PlayerModel friend);
	public delegate void RemoveFriendDelegate();
	public delegate void NewsDelegate(NewsModel news);
	public delegate void HealPlayerDelegate(HealModel heal);
	public delegate void InviteToHavenDelegate();
	public delegate void HireAllyDelegate();
	public delegate void OtherPlayerInfoDelegate(PlayerModel target);
	public delegate void BlockPlayerDelegate(PlayerModel target);
	public delegate void GetFunnelDelegate();
	public delegate void ListTitlesDelegate(BetterList<TitleModel> titles);
	public delegate void ChangeTitleDelegate(TitleModel title);

	/// <summary>
	/// Maps to the "filter" parameter in GetFriends; None sends an empty filter string.
	/// </summary>
	public enum FriendsFilter
	{
		None = 0,
		Online = 1,
		Injured = 2,
		Haven = 3,
	}

	private PlayerModel mCurrentPlayer;
	private RiftModel mCurrentRift;
	private HuntModel mCurrentHunt;
	private BattleModel mCurrentBattle;
	/// <summary>
	/// Persisted through PlayerPrefs by the LastChatViewed setter as separate seconds and micros
	/// values.
	/// </summary>
	private ChatMessageModel mLastChatViewed;
	private ClearBonusModel mClearBonus;
	private bool mClearBonusReady;
	private string mTransitionPanel;
	private string mReturnPanel;
	/// <summary>
	/// True while the current player's thumbnail, headshot and full avatar have been fetched by
	/// SerializePlayer and not yet released; it is only used when the S3 avatar system is off.
	/// </summary>
	private bool mSavedCurrentPlayerAvatars;
	/// <summary>
	/// Stays null until GetFunnelHandler stores the id from the server; SendFunnel and
	/// DelayedSendFunnel read it before sending any stage.
	/// </summary>
	private string mFunnelID;
	/// <summary>
	/// Stages already passed to SendFunnel, so that each stage is sent at most once per manager
	/// lifetime.
	/// </summary>
	private Dictionary<string, bool> mFunnelList = new Dictionary<string, bool>();
	private BetterList<GrowlModel> mGrowlQueue = new BetterList<GrowlModel>();
	/// <summary>
	/// Named ready flags set through GrowlReady; AllowGrowl needs every entry to be true.
	/// </summary>
	private Dictionary<string, bool> mGrowlReadyDict = new Dictionary<string, bool>();
	private BetterList<BarAnimationModel> mBarAnimationQueue = new BetterList<BarAnimationModel>();
	/// <summary>
	/// Named ready flags set through BarAnimationReady; AllowBarAnimation needs every entry to be
	/// true.
	/// </summary>
	private Dictionary<string, bool> mBarAnimationReadyDict = new Dictionary<string, bool>();

	public event OnCurrentPlayerUpdateDelegate OnCurrentPlayerUpdate;
	public event StartRiftDelegate OnStartRift;
	public event FinishRiftDelegate OnFinishRift;
	public event StartHuntDelegate OnStartHunt;
	public event FinishHuntDelegate OnFinishHunt;
	public event OnChangeBaseAvatarDelegate OnChangeBaseAvatar;
	public event OnChangeAvatarClothingDelegate OnChangeAvatarClothing;
	public event OnPurchaseAvatarClothingDelegate OnPurchaseAvatarClothing;
	public event EvaluateOpponentDelegate OnEvaluateOpponent;
	public event GetBattleResultsDelegate OnBattleResults;
	public event GetFriendsDelegate OnGetFriends;
	public event AddFriendDelegate OnAddFriend;
	public event RemoveFriendDelegate OnRemoveFriend;
	public event NewsDelegate OnNewsUpdate;
	public event HealPlayerDelegate OnHealPlayer;
	public event InviteToHavenDelegate OnInviteToHaven;
	public event HireAllyDelegate OnHireAlly;
	public event OtherPlayerInfoDelegate OnOtherPlayerInfo;
	public event BlockPlayerDelegate OnBlockPlayer;
	public event GetFunnelDelegate OnGetFunnel;
	public event ListTitlesDelegate OnListTitles;
	public event ChangeTitleDelegate OnChangeTitle;

	/// <summary>
	/// Each handler is bound to the same service and action pair that the request methods below
	/// use, so a reply to CallWebService("Player", "StartRift", ...) reaches StartRiftHandler.
	/// ChangeBaseAvatar calls the "ChangeModelId" action, so its handler is registered under that
	/// name.
	/// </summary>
	protected override void Init()
	{
		WebServiceManager.Instance.AddResponseHandler(StartRiftHandler, "Player", "StartRift");
		WebServiceManager.Instance.AddResponseHandler(FinishRiftHandler, "Player", "FinishRift");
		WebServiceManager.Instance.AddResponseHandler(StartHuntHandler, "Player", "StartHunt");
		WebServiceManager.Instance.AddResponseHandler(FinishHuntHandler, "Player", "FinishHunt");
		WebServiceManager.Instance.AddResponseHandler(ChangeBaseAvatarHandler, "Player", "ChangeModelId");
		WebServiceManager.Instance.AddResponseHandler(ChangeAvatarClothingHandler, "Avatar", "ChangeClothing");
		WebServiceManager.Instance.AddResponseHandler(PurchaseAvatarClothingHandler, "Market", "PurchaseClothing");
		WebServiceManager.Instance.AddResponseHandler(EvaluateOpponentHandler, "Duel", "EvaluateOpponent");
		WebServiceManager.Instance.AddResponseHandler(GetBattleResultsHandler, "Duel", "DuelOpponent");
		WebServiceManager.Instance.AddResponseHandler(GetFriendsHandler, "Player", "Friends");
		WebServiceManager.Instance.AddResponseHandler(AddFriendHandler, "Player", "AddFriend");
		WebServiceManager.Instance.AddResponseHandler(RemoveFriendHandler, "Player", "RemoveFriend");
		WebServiceManager.Instance.AddResponseHandler(GetNewsHandler, "Player", "GetMessages");
		WebServiceManager.Instance.AddResponseHandler(HealPlayerHandler, "Player", "HealPlayer");
		WebServiceManager.Instance.AddResponseHandler(InviteToHavenHandler, "Haven", "Invite");
		WebServiceManager.Instance.AddResponseHandler(HireAllyHandler, "Player", "HireAlly");
		WebServiceManager.Instance.AddResponseHandler(OtherPlayerInfoHandler, "Player", "OtherPlayerInfo");
		WebServiceManager.Instance.AddResponseHandler(BlockPlayerHandler, "Player", "BlockPlayer");
		WebServiceManager.Instance.AddResponseHandler(GetFunnelHandler, "Gameplay", "Funnel");
		WebServiceManager.Instance.AddResponseHandler(ListTitlesHandler, "Player", "ListTitles");
		WebServiceManager.Instance.AddResponseHandler(ChangeTitleHandler, "Player", "ChangeTitle");

		// Subscribes to the Android review prompt outcomes raised after AskForReview; the three
		// handlers only log the choice.
		EtceteraAndroidManager.askForReviewWillOpenMarketEvent += ReviewOpenMarket;
		EtceteraAndroidManager.askForReviewRemindMeLaterEvent += ReviewRemindLater;
		EtceteraAndroidManager.askForReviewDontAskAgainEvent += ReviewNeverAgain;
	}

	/// <summary>
	/// Releases the three avatar images fetched for the current player before the base singleton
	/// teardown runs, and clears the flag so they are not released twice.
	/// </summary>
	protected override void OnDestroy()
	{
		if (mSavedCurrentPlayerAvatars && !PlayerModel.UseS3AvatarSystem())
		{
			mCurrentPlayer.ReleaseAvatarThumbnail();
			mCurrentPlayer.ReleaseAvatarHeadshot();
			mCurrentPlayer.ReleaseAvatarFull();
			mSavedCurrentPlayerAvatars = false;
		}
		base.OnDestroy();
	}

	/// <summary>
	/// On resume from pause, refreshes the player's stats from the server, except on the loading
	/// and login scenes.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (!paused && SceneManager.Instance.CurrentLevel != "LoadingScene" && SceneManager.Instance.CurrentLevel != "LoginScene")
		{
			RefreshStats();
		}
	}

	public PlayerModel CurrentPlayer
	{
		get { return mCurrentPlayer; }
	}

	public RiftModel CurrentRift
	{
		get { return mCurrentRift; }
	}

	public HuntModel CurrentHunt
	{
		get { return mCurrentHunt; }
	}

	public BattleModel CurrentBattle
	{
		get { return mCurrentBattle; }
	}

	public ChatMessageModel LastChatViewed
	{
		get { return mLastChatViewed; }
		// Besides storing the value, the setter writes its Seconds and Micros to PlayerPrefs under
		// "ChatSeconds" and "ChatMicros" so they outlast the session.
		set
		{
			mLastChatViewed = value;
			PlayerPrefs.SetInt("ChatSeconds", mLastChatViewed.Seconds);
			PlayerPrefs.SetInt("ChatMicros", mLastChatViewed.Micros);
		}
	}

	public BetterList<GrowlModel> GrowlQueue
	{
		get { return mGrowlQueue; }
		set { mGrowlQueue = value; }
	}

	public BetterList<BarAnimationModel> BarAnimationQueue
	{
		get { return mBarAnimationQueue; }
		set { mBarAnimationQueue = value; }
	}
		
	/// <summary>
	/// Updates a player model from a response and returns it. With a "user_id" key the model for
	/// that id is used; without one the response is applied to the current player. Returns null
	/// when no model is found, for example when there is no "user_id" and no current player yet.
	/// OnCurrentPlayerUpdate fires whenever the updated model is the current player, whether or not
	/// isCurrentPlayer was passed.
	/// </summary>
	public PlayerModel SerializePlayer(WebServiceResponseModel response, System.DateTime timestamp, bool isCurrentPlayer = false)
	{
		PlayerModel player;
		if (response.HasKey("user_id"))
		{
			int userId = response.GetInt("user_id");
			player = BaseModelResponse<PlayerModel>.Get(userId);
		}
		else
		{
			player = mCurrentPlayer;
		}

		if (player == null)
		{
			return null;
		}
		
		player.SerializeFrom(response, timestamp);
		// When this response describes the logged-in player, it becomes mCurrentPlayer; in the
		// non-S3 avatar system the avatar images follow the player.
		if (isCurrentPlayer)
		{
			if (!PlayerModel.UseS3AvatarSystem())
			{
				// If the saved images belong to another player model, they are released first so
				// that the new player's images are fetched next.
				if(mSavedCurrentPlayerAvatars && mCurrentPlayer != player)
				{
					mCurrentPlayer.ReleaseAvatarThumbnail();
					mCurrentPlayer.ReleaseAvatarHeadshot();
					mCurrentPlayer.ReleaseAvatarFull();
					mSavedCurrentPlayerAvatars = false;
				}
				
				if(!mSavedCurrentPlayerAvatars)
				{
					player.GetAvatarThumbnail();
					player.GetAvatarHeadshot();
					player.GetAvatarFull();
					mSavedCurrentPlayerAvatars = true;
				}
			}
			mCurrentPlayer = player;
		}
		
		if (player == mCurrentPlayer && OnCurrentPlayerUpdate != null)
		{
			OnCurrentPlayerUpdate(mCurrentPlayer);
		}
		return player;
	}

	/// <summary>
	/// A stored setting of 0 means sound on, giving volume 1.0; any other value, such as 1, mutes
	/// at 0.0.
	/// </summary>
	public void EnableSound(int soundSetting)
	{
		AudioListener.volume = soundSetting == 0 ? 1.0f : 0.0f;
	}
	
	public void RefreshStats()
	{
		// Stats arrive through a response handler not registered in Init, so this method raises no
		// event of its own.
		WebServiceManager.Instance.CallWebService("Player", "RefreshStats", false);
	}
	
	public void StartRift(int riftId, bool showOverlay = true)
	{
		string[] parameters = new string[] {
			"rift_id", riftId.ToString()
		};
		WebServiceManager.Instance.CallWebService("Player", "StartRift", showOverlay, parameters);
	}

	
	/// <summary>
	/// Builds comma-joined id strings from the two lists and sends them with the rest of the run.
	/// The rift id comes from mCurrentRift, so StartRift must have succeeded first. For example
	/// spiritsConsumedIDList [3, 7] gives "3,7", and an empty list gives "". spiritsConsumedNum is
	/// not sent.
	/// </summary>
	public void FinishRift (string rewards, bool success, int spiritsConsumedNum, BetterList<int> spiritsConsumedIDList, int riftsClosed, BetterList<int> riftsClosedIDList, float aethyrGathered, float timeRemaining)
	{
		// Serialize the ID string for spiritsConsumed
		string spiritIDString = string.Empty;
		for (int i = 0; i < spiritsConsumedIDList.size; ++i)
		{
			if( i != 0) { spiritIDString += ","; }
			spiritIDString += spiritsConsumedIDList[i].ToString();
		}

		
		// Serialize the ID string for riftsClosed
		string riftsClosedIDString = string.Empty;
		for (int i = 0; i < riftsClosedIDList.size; ++i)
		{
			if( i != 0) { riftsClosedIDString += ","; }
			riftsClosedIDString += riftsClosedIDList[i].ToString();
		}

		string[] parameters = new string[] {
			"rift_id", mCurrentRift.RiftId.ToString(),
			"rewards", rewards,
			"success", success? "1" : "0",
			"aethyr_gathered", aethyrGathered.ToString(),
			"time_remaining", timeRemaining.ToString(),
			"spirits_consumed_id_list", spiritIDString,
			"rifts_closed_num", riftsClosed.ToString(),
			"rifts_closed_id_list", riftsClosedIDString
		};
		// The result arrives in FinishRiftHandler.
		WebServiceManager.Instance.CallWebService("Player", "FinishRift", true, true, true, parameters);
	}
	
	public void StartHunt(int huntId, bool showOverlay = true)
	{
		string[] parameters = new string[] {
			"hunt_id", huntId.ToString()
		};
		WebServiceManager.Instance.CallWebService("Player", "StartHunt", showOverlay, parameters);
	}

	
	/// <summary>
	/// Sends the hunt outcome for mCurrentHunt, which StartHuntHandler sets. Each killed monster is
	/// encoded as "monsterId|weaponId", matched by index with killWeapons. Consumables are encoded
	/// as "id|qty", and weapons and armour are encoded together as "id|condition".
	/// </summary>
	public void FinishHunt (int remainingHealth, BetterList<MonsterModel> killedMonsters, BetterList<InventoryWeaponModel> killWeapons, BetterList<InventoryConsumableItemModel> inventoryChanges, BetterList<InventoryWeaponModel> damagedWeapons, BetterList<InventoryArmourModel> damagedArmour)
	{
		// Serialize the ID string for killedMonsters
		string killedMonstersIDString = string.Empty;
		for (int i = 0; i < killedMonsters.size; ++i)
		{
			if( i != 0) { killedMonstersIDString += ","; }
			// A missing or null weapon at the same index is sent as 0. For example monsters with
			// ids 5 and 9 and a killWeapons list holding one weapon with id 2 give "5|2,9|0".
			if( killWeapons.size < i + 1 || killWeapons[i] == null)
			{
				// Do not use a weapon if the array passed is smaller, or the element is null
				killedMonstersIDString += killedMonsters[i].Id.ToString() + "|" + "0";
			}
			else
			{
				killedMonstersIDString += killedMonsters[i].Id.ToString() + "|" + killWeapons[i].Id.ToString();
			}
		}

		// Serialize the ID string for inventoryChanges
		string inventoryChangesString = string.Empty;
		for (int i = 0; i < inventoryChanges.size; ++i)
		{
			if( i != 0) { inventoryChangesString += ","; }
			inventoryChangesString += inventoryChanges[i].Id.ToString() + "|" + inventoryChanges[i].Qty.ToString();
		}
		
		// Serialize the ID string for damagedItems
		string damagedItemsString = string.Empty;
		for (int i = 0; i < damagedWeapons.size; ++i)
		{
			// The separator depends on whether the string is non-empty rather than on the index,
			// so that armour entries are joined after the weapon entries. For example one weapon
			// and one armour piece give "w|c,a|c", and two empty lists give "".
			if( damagedItemsString != string.Empty) { damagedItemsString += ","; }
			damagedItemsString += damagedWeapons[i].Id.ToString() + "|" + damagedWeapons[i].Condition.ToString();
		}
		
		for (int i = 0; i < damagedArmour.size; ++i)
		{
			if( damagedItemsString != string.Empty) { damagedItemsString += ","; }
			damagedItemsString += damagedArmour[i].Id.ToString() + "|" + damagedArmour[i].Condition.ToString();
		}

		string[] parameters = new string[] {
			"hunt_id", mCurrentHunt.HuntId.ToString(),
			"remaining_health", remainingHealth.ToString(),
			"killed_monsters", killedMonstersIDString,
			"inventory_changes", inventoryChangesString,
			"damaged_items", damagedItemsString
		};
		WebServiceManager.Instance.CallWebService("Player", "FinishHunt", true, true, true, parameters);
	}
	
	public void ChangeBaseAvatar(string modelId)
	{
		string[] parameters = new string[] {
			"model_id", modelId
		};
		WebServiceManager.Instance.CallWebService("Player", "ChangeModelId", parameters);
	}
	
	public void ChangeAvatarClothing(AvatarClothingSet clothingSet)
	{
		string[] parameters = new string[] {
			"clothing", clothingSet.ToString()
		};
		WebServiceManager.Instance.CallWebService("Avatar", "ChangeClothing", parameters);
	}
	
	public void PurchaseAvatarClothing(AvatarClothingModel clothing)
	{
		string[] parameters = new string[] {
			"clothing_ids", clothing.Id
		};
		WebServiceManager.Instance.CallWebService("Market", "PurchaseClothing", parameters);
	}
	
	/// <summary>
	/// Joins the ids of all clothing in the set with commas, adding a separator until the running
	/// count reaches NumElements. For three items this gives "a,b,c" with no trailing comma.
	/// </summary>
	public void PurchaseAvatarClothing(AvatarClothingSet clothingSet)
	{
		string clothingString = string.Empty;
		int count = 0;
		foreach(AvatarClothingModel clothing in clothingSet)
		{
			clothingString += clothing.Id;
			++count;
			if(count < clothingSet.NumElements) { clothingString += ","; }
		}

		string[] parameters = new string[] {
			"clothing_ids", clothingString
		};
		WebServiceManager.Instance.CallWebService("Market", "PurchaseClothing", parameters);
	}
	
	/// <summary>
	/// The faction enum is sent by its name, and no handler is registered for "ChangeFaction".
	/// </summary>
	public void ChangeFaction(FactionType faction)
	{
		string[] parameters = new string[] {
			"faction_id", faction.ToString()
		};
		WebServiceManager.Instance.CallWebService("Player", "ChangeFaction", parameters);
	}
	
	public void EvaluateOpponent(PlayerModel opponent)
	{
		string[] parameters = new string[] {
			"opponent_id", opponent.Id.ToString()
		};
		WebServiceManager.Instance.CallWebService("Duel", "EvaluateOpponent", parameters);
	}

	/// <summary>
	/// Same request as EvaluateOpponent, for callers that hold only the id string.
	/// </summary>
	public void EvaluateOpponentId(string opponentId)
	{
		string[] parameters = new string[] {
			"opponent_id", opponentId
		};
		WebServiceManager.Instance.CallWebService("Duel", "EvaluateOpponent", parameters);
	}

	/// <summary>
	/// Relies on mCurrentBattle being set by EvaluateOpponentHandler. The equipped battle item's id
	/// is added as "equipped_items" only when the battle has one; otherwise only the opponent id is
	/// sent.
	/// </summary>
	public void GetBattleResults(PlayerModel opponent)
	{
		if (PlayerManager.Instance.CurrentBattle.BattleItem != null)
		{
			string[] parameters = new string[] {
				"opponent_id", opponent.Id.ToString(),
				"equipped_items", PlayerManager.Instance.CurrentBattle.BattleItem.Item.Id
			};
			
			WebServiceManager.Instance.CallWebService("Duel", "DuelOpponent", parameters);
		}
		else
		{
			string[] parameters = new string[] {
				"opponent_id", opponent.Id.ToString()
			};
			
			WebServiceManager.Instance.CallWebService("Duel", "DuelOpponent", parameters);
		}
	}
	

	
	/// <summary>
	/// index and count select a page of results, 10 from the start by default. filterString is sent
	/// as "like" without change.
	/// </summary>
	public void GetFriends(FriendsFilter filterType, string filterString, int index = 0, int count = 10, bool showOverlay = true)
	{	
		string filter = string.Empty;
		
		switch(filterType)
		{
			case FriendsFilter.Online: filter = "online"; break;
			case FriendsFilter.Injured: filter = "injured"; break;
			case FriendsFilter.Haven: filter = "haven"; break;
			default: filter = string.Empty; break;
		}
		
		string[] parameters = new string[] {
			"filter", filter,
			"like", filterString,
			"index", index.ToString(),
			"count", count.ToString()
		};
		
		WebServiceManager.Instance.CallWebService("Player", "Friends", showOverlay, true, false, true, parameters);
	}
	
	public void AddFriend(string friendCode)
	{
		string[] parameters = new string[] {
			"friend_code", friendCode
		};
		
		WebServiceManager.Instance.CallWebService("Player", "AddFriend", parameters);
	}
	
	/// <summary>
	/// Uses the target's numeric id as the friend code, through the same server action as the
	/// code-based overload.
	/// </summary>
	public void AddFriend(PlayerModel target)
	{
		string[] parameters = new string[] {
			"friend_code" , target.Id.ToString()
		};
		
		WebServiceManager.Instance.CallWebService("Player", "AddFriend", parameters);
	}
	
	public void RemoveFriend(PlayerModel friend)
	{
		string[] parameters = new string[] {
			"friend_code", friend.Id.ToString()
		};
		
		WebServiceManager.Instance.CallWebService("Player", "RemoveFriend", parameters);
	}
	
	/// <summary>
	/// Shows the overlay by default; the overload taking a PlayerModel uses the service's default
	/// overlay behaviour instead.
	/// </summary>
	public void GetOtherPlayerInfo(int playerId, bool showOverlay = true)
	{
		string[] parameters = new string[] {
			"user_id", playerId.ToString()
		};
		WebServiceManager.Instance.CallWebService("Player", "OtherPlayerInfo", showOverlay, parameters);
	}
	
	public void GetOtherPlayerInfo(PlayerModel target)
	{
		string[] parameters = new string[] {
			"user_id", target.Id.ToString()
		};
		WebServiceManager.Instance.CallWebService("Player", "OtherPlayerInfo", parameters);
	}
	
	public void GetNews()
	{
		WebServiceManager.Instance.CallWebService("Player", "GetMessages");
	}

	public void HealPlayer(PlayerModel target)
	{
		string[] parameters = new string[] {
			"target_id", target.Id.ToString()
		};
		
		WebServiceManager.Instance.CallWebService("Player", "HealPlayer", parameters);
	}
	
	public void InviteToHaven(PlayerModel target)
	{
		string[] parameters = new string[] {
			"target_id", target.Id.ToString(),
			"location_id", string.Empty
		};
		
		WebServiceManager.Instance.CallWebService("Haven", "Invite", parameters);
	}
	
	public void HireAlly(PlayerModel target)
	{
		string[] parameters = new string[] {
			"ally_id", target.Id.ToString()
		};
		
		WebServiceManager.Instance.CallWebService("Player", "HireAlly", parameters);
	}

	public void BlockPlayer(PlayerModel target)
	{		
	}

	public void GetFunnel()
	{
		string[] parameters = new string[] {
			"stage", "get_funnel_id"
		};

		// Asks the server for a funnel id; GetFunnelHandler stores it in mFunnelID.
		WebServiceManager.Instance.CallWebService("Gameplay", "Funnel", false, false, parameters);
	}

	/// <summary>
	/// Records the stage before sending, so a repeated stage is ignored even if the send is
	/// deferred. If no funnel id has arrived yet, the send is retried once after a delay.
	/// </summary>
	public void SendFunnel(string stage)
	{
		if(mFunnelList.ContainsKey(stage)) 
		{ 
			return; 
		}

		mFunnelList.Add(stage, true);


		if(mFunnelID == null)
		{
			StartCoroutine(DelayedSendFunnel(stage));
			return;
		}

		string[] parameters = new string[] {
			"funnel_id", mFunnelID,
			"stage", stage
		};
		
		WebServiceManager.Instance.CallWebService("Gameplay", "Funnel", false, false, parameters);
		Debug.Log ("PlayerManager::SendFunnel " + stage);
	}

	/// <summary>
	/// Waits 5 seconds for GetFunnel's reply, then sends the stage if the id is now known;
	/// otherwise it logs an error. The stage is not sent again later, because SendFunnel has
	/// already recorded it.
	/// </summary>
	System.Collections.IEnumerator DelayedSendFunnel(string stage)
	{
		yield return new WaitForSeconds(5.0f);

		if(mFunnelID == null)
		{
			Debug.Log ("PlayerManager::SendFunnel ERROR - No Funnel ID");
			yield break;
		}

		string[] parameters = new string[] {
			"funnel_id", mFunnelID,
			"stage", stage
		};
		
		WebServiceManager.Instance.CallWebService("Gameplay", "Funnel", false, false, parameters);
		Debug.Log ("PlayerManager::DelayedSendFunnel " + stage);
	}

	public void ListTitles()
	{
		WebServiceManager.Instance.CallWebService("Player", "ListTitles");
	}

	/// <summary>
	/// A null title is sent as an empty id; ChangeTitleHandler turns an empty id back into a null
	/// title.
	/// </summary>
	public void ChangeTitle(TitleModel title)
	{
		string id;
		if (title == null)
		{
			id = string.Empty;
		}
		else
		{
			id = title.Id;
		}
		string[] parameters = new string[] {
			"title_id", id
		};
		WebServiceManager.Instance.CallWebService("Player", "ChangeTitle", parameters);
	}


	/// <summary>
	/// Takes the rift from the "rift" sub-response and keeps it as mCurrentRift, which FinishRift
	/// later reads for its rift id. A failed call or a reply without "rift" leaves the previous
	/// rift in place.
	/// </summary>
	public void StartRiftHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if (success)
		{
			WebServiceResponseModel riftResponse = response.GetSubResponse("rift");
			if (riftResponse != null)
			{
				mCurrentRift = RiftModel.Get(riftResponse.GetInt("rift_id"));
				mCurrentRift.SerializeFrom(riftResponse, timestamp);
				if (OnStartRift != null)
				{
					OnStartRift(mCurrentRift);
				}
			}
		}
	}
	
	/// <summary>
	/// On success, the parsed result goes to listeners. The current rift is released and cleared
	/// only when OnFinishRift has subscribers, because that step sits inside the subscriber check.
	/// On failure, the player is shown a server error popup that leads back to the main scene.
	/// </summary>
	public void FinishRiftHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if (success)
		{
			RiftResultModel riftResult = new RiftResultModel();
			riftResult.SerializeFrom(response, timestamp);
			if (OnFinishRift != null)
			{
				OnFinishRift(riftResult);
				
				mCurrentRift.Release();
				mCurrentRift = null;
			}
		}
		else
		{
			ErrorFromServer();
		}
		
	}
	
	/// <summary>
	/// Unlike StartRiftHandler, the hunt fields are read from the top level of the response.
	/// </summary>
	public void StartHuntHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if (success)
		{
			WebServiceResponseModel huntResponse = response;
			if (huntResponse != null)
			{
				mCurrentHunt = HuntModel.Get(huntResponse.GetInt("hunt_id"));
				mCurrentHunt.SerializeFrom(huntResponse, timestamp);
				if (OnStartHunt != null)
				{
					OnStartHunt(mCurrentHunt);
				}
			}
		}
	}
	
	/// <summary>
	/// Same shape as FinishRiftHandler: the current hunt is released and cleared only when
	/// OnFinishHunt has subscribers. Failure shows the server error popup.
	/// </summary>
	public void FinishHuntHandler(bool success, WebServiceResponseModel response,  System.DateTime timestamp)
	{
		if (success)
		{
			HuntResultModel huntResult = new HuntResultModel();
			huntResult.SerializeFrom(response, timestamp);
			if (OnFinishHunt != null)
			{
				OnFinishHunt(huntResult);
				
				mCurrentHunt.Release();
				mCurrentHunt = null;
			}
		}
		else
		{
			ErrorFromServer();
		}
	}
	
	public void ChangeBaseAvatarHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if (success)
		{
			if (OnChangeBaseAvatar != null)
			{
				OnChangeBaseAvatar();
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the worn set from the "worn_clothing" ids by looking each up in GameDataManager's
	/// clothing dictionary. The current player's avatar update is forced before listeners receive
	/// the set.
	/// </summary>
	public void ChangeAvatarClothingHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if (success)
		{
			AvatarClothingSet wornSet = new AvatarClothingSet();
			BetterList<string> idList = response.GetArray<string>("worn_clothing");
			if(idList != null)
			{
				for (int i = 0; i < idList.size; ++i)
				{
					AvatarClothingModel clothing = GameDataManager.Instance.AvatarClothingDict[idList[i]];
					wornSet[clothing] = true;
				}
			}

			PlayerManager.Instance.CurrentPlayer.ForceAvatarUpdate();

			if (OnChangeAvatarClothing != null)
			{
				OnChangeAvatarClothing(wornSet);
			}
		}
	}
	
	/// <summary>
	/// Turns the returned "clothing_ids" into clothing models through GameDataManager. Listeners
	/// get an empty list when the key is missing.
	/// </summary>
	public void PurchaseAvatarClothingHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if (success)
		{
			BetterList<AvatarClothingModel> clothingList = new BetterList<AvatarClothingModel>();
			BetterList<string> idList = response.GetArray<string>("clothing_ids");
			if (idList != null)
			{
				for (int i = 0; i < idList.size; ++i)
				{
					string id = idList[i];
					AvatarClothingModel clothing = GameDataManager.Instance.AvatarClothingDict[id];
					clothingList.Add(clothing);
				}
			}
			
			if (OnPurchaseAvatarClothing != null)
			{
				OnPurchaseAvatarClothing(clothingList);
			}
		}
	}
	
	/// <summary>
	/// A new BattleModel replaces any earlier one on each successful evaluation; GetBattleResults
	/// then reads it.
	/// </summary>
	public void EvaluateOpponentHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if (success) 
		{
			mCurrentBattle = new BattleModel();
			mCurrentBattle.SerializeFrom(response, timestamp);
			if (OnEvaluateOpponent != null)
			{
				OnEvaluateOpponent(mCurrentBattle);
			}
		}
	}
	
	public void GetBattleResultsHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if(success) 
		{
			BattleResultsModel results = new BattleResultsModel();
			results.SerializeFrom(response, timestamp);
			if (OnBattleResults != null)
			{
				OnBattleResults(results);
			}
		}
	}
	
	/// <summary>
	/// Each match updates the shared model for its user id and is added in server order. "found" is
	/// passed on as the server reports it. On failure, listeners still receive an empty list with 0
	/// found.
	/// </summary>
	private void GetFriendsHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if (success)
		{
			int found = response.GetInt("found");
			BetterList<PlayerModel> friends = new BetterList<PlayerModel>();
			BetterList<WebServiceResponseModel> friendsList = response.GetArray<WebServiceResponseModel>("matches");

			for(int i = 0; i < friendsList.size; ++i)
			{
				PlayerModel friend = BaseModelResponse<PlayerModel>.Get(friendsList[i].GetInt("user_id"));
				friend.SerializeFrom(friendsList[i], timestamp);
				friends.Add(friend);
			}
			if (OnGetFriends != null )
			{
				OnGetFriends(friends, found);
			}
		}
		else
		{
			BetterList<PlayerModel> friends = new BetterList<PlayerModel>();
			if (OnGetFriends != null)
			{
				OnGetFriends(friends, 0);
			}
		}
	}
	
	private void AddFriendHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if(success)
		{
			PlayerModel friend = BaseModelResponse<PlayerModel>.Get(response.GetInt("user_id"));
			friend.SerializeFrom(response, timestamp);
			if(OnAddFriend != null)
			{
				OnAddFriend(friend);
			}
		}
	}
	
	private void RemoveFriendHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if(success)
		{
			if(OnRemoveFriend != null)
			{
				OnRemoveFriend();
			}
		}
	}
	
	private void GetNewsHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if(success)
		{
			NewsModel news = new NewsModel();
			news.SerializeFrom(response, timestamp);
			if(OnNewsUpdate != null)
			{
				OnNewsUpdate(news);
			}
		}
	}
	
	private void HealPlayerHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if(success)
		{
			HealModel heal = new HealModel();
			heal.SerializeFrom(response, timestamp);
			if(OnHealPlayer != null)
			{
				OnHealPlayer(heal);
			}
		}
	}
	
	private void InviteToHavenHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if(success)
		{
			if(OnInviteToHaven != null)
			{
				OnInviteToHaven();
			}
		}
	}
	
	private void HireAllyHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if(success)
		{
			if(OnHireAlly != null)
			{
				OnHireAlly();
			}
		}
	}
	
	private void OtherPlayerInfoHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if(success)
		{			
			PlayerModel other = BaseModelResponse<PlayerModel>.Get(response.GetInt("user_id"));
			other.SerializeFrom(response, timestamp);
			if(OnOtherPlayerInfo != null)
			{
				OnOtherPlayerInfo(other);
			}
		}
	}
	
	/// <summary>
	/// Registered in Init for "BlockPlayer" replies, and it updates that player's model before
	/// raising OnBlockPlayer.
	/// </summary>
	private void BlockPlayerHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if(success)
		{			
			PlayerModel other = BaseModelResponse<PlayerModel>.Get(response.GetInt("user_id"));
			other.SerializeFrom(response, timestamp);
			if(OnBlockPlayer != null)
			{
				OnBlockPlayer(other);
			}
		}
	}

	/// <summary>
	/// The funnel id is stored only when OnGetFunnel has at least one subscriber and the response
	/// contains "funnel_id". The event itself is not raised here.
	/// </summary>
	private void GetFunnelHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if(success)
		{			
			if(OnGetFunnel != null)
			{
				if(response != null && response.HasKey("funnel_id"))
				{
					mFunnelID = response.GetString("funnel_id");
				}
			}
		}
	}

	/// <summary>
	/// Each key of the response is taken as a title id and looked up in GameDataManager's title
	/// dictionary. The titles are listed in the order of the response's keys.
	/// </summary>
	void ListTitlesHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if (success)
		{
			BetterList<TitleModel> titles = new BetterList<TitleModel>();
			ArrayList keys = response.Keys;
			foreach (string id in keys)
			{
				TitleModel title = GameDataManager.Instance.TitleDict[id];
				titles.Add(title);
			}

			if (OnListTitles != null)
			{
				OnListTitles(titles);
			}
		}
	}

	/// <summary>
	/// A missing or empty "title_id" gives listeners a null title, which matches ChangeTitle
	/// sending an empty id for null.
	/// </summary>
	void ChangeTitleHandler(bool success, WebServiceResponseModel response, System.DateTime timestamp)
	{
		if (success)
		{
			string id = response.GetString("title_id");
			TitleModel title = null;
			if (id != null && id != string.Empty)
			{
				title = GameDataManager.Instance.TitleDict[id];
			}

			if (OnChangeTitle != null)
			{
				OnChangeTitle(title);
			}
		}
	}


	/// <summary>
	/// Closing the popup calls LoadMainScene, which sends the player back to the main scene.
	/// </summary>
	private void ErrorFromServer()
	{
		GenericPopup.Show("Server Error", "Something did not go entirely right.\nAgents in the nether are investigating.\n\nSorry for the inconvenience!", LoadMainScene);	
	}

	private void LoadMainScene(GenericPopup sender)
	{
		SceneManager.Instance.LoadLevel("MainScene", true, 1.0f);
	}
	
	/// <summary>
	/// Applies the stored "settings_sound" value again after each level load; see EnableSound for
	/// how it maps to volume.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		PlayerManager.Instance.EnableSound(PlayerPrefs.GetInt("settings_sound"));
	}

	/// <summary>
	/// The literal "none" clears the panel to null, and any other name is stored as given.
	/// </summary>
	public void SetTransitionPanel(string panel)
	{
		if(panel == "none")
		{
			mTransitionPanel = null;
		}
		else
		{
			mTransitionPanel = panel;
		}
	}
	
	/// <summary>
	/// Same "none" rule as SetTransitionPanel; FinishAvatarSelect sets this to "more" before
	/// leaving for the avatar scene.
	/// </summary>
	public void SetReturnPanel(string panel)
	{
		if(panel == "none")
		{
			mReturnPanel = null;
		}
		else
		{
			mReturnPanel = panel;
		}
	}

	public string TransitionPanel
	{
		get{return mTransitionPanel; }
	}

	public string ReturnPanel
	{
		get{return mReturnPanel; }
	}


	public ClearBonusModel ClearBonus
	{
		get { return mClearBonus; }
	}
	
	/// <summary>
	/// Always replaces the bonus with a new model, so a key missing from the response leaves that
	/// amount at the new model's default. Sets ClearBonusReady, which callers can reset through the
	/// setter.
	/// </summary>
	public void SerializeClearingBonus(WebServiceResponseModel response, System.DateTime timestamp)
	{
		mClearBonus = new ClearBonusModel();
		if(response.HasKey("cash_bonus"))
		{
			mClearBonus.Cash = response.GetInt("cash_bonus");
		}
		if(response.HasKey("aethyr_bonus"))
		{
			mClearBonus.Aethyr = response.GetInt("aethyr_bonus");
		}
		mClearBonusReady = true;
	}
	
	public bool ClearBonusReady
	{
		get { return mClearBonusReady; }
		set { mClearBonusReady = value; }
	}

	/// <summary>
	/// Inserts or updates the named flag; names stay in the dictionary once added.
	/// </summary>
	public void GrowlReady(string name, bool ready)
	{
		if(mGrowlReadyDict.ContainsKey(name))
		{
			mGrowlReadyDict[name] = ready;
		}
		else
		{
			mGrowlReadyDict.Add(name, ready);
		}
	}
	
	/// <summary>
	/// Returns false if any registered flag is false. With no flags, or with all of them true, the
	/// answer comes from MissionManager.IsReady(false).
	/// </summary>
	public bool AllowGrowl()
	{
		foreach(bool ready in mGrowlReadyDict.Values)
		{
			if(!ready)
			{
				return false;
			}
		}
		return MissionManager.Instance.IsReady(false);
	}
	
	public void BarAnimationReady(string name, bool ready)
	{
		if(mBarAnimationReadyDict.ContainsKey(name))
		{
			mBarAnimationReadyDict[name] = ready;
		}
		else
		{
			mBarAnimationReadyDict.Add(name, ready);
		}
	}
	
	/// <summary>
	/// True when every registered flag is true, including when none are registered.
	/// </summary>
	public bool AllowBarAnimation()
	{
		foreach(bool ready in mBarAnimationReadyDict.Values)
		{
			if(!ready)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The title and message of the Android review prompt come from the localization dictionary;
	/// the outcome arrives through the three events subscribed in Init.
	/// </summary>
	public void AskForReview()
	{
		EtceteraAndroid.askForReviewNow(GameDataManager.Instance.LocalizationDict["ui_review_title"], GameDataManager.Instance.LocalizationDict["ui_review_message"], false);
	}

    void ReviewRemindLater()
    {
        Debug.Log("AskForReview: Reminding player later.");
    }

    void ReviewOpenMarket()
    {
        Debug.Log("AskForReview: Opening market for player.");
    }

    void ReviewNeverAgain()
    {
        Debug.Log("AskForReview: Never asking player again.");
    }

	/// <summary>
	/// Tells MissionManager the "Avatar" script is not ready, then finds the avatar selection panel
	/// by name. FinishAvatarSelect is subscribed to its change-finish event before the panel is
	/// shown on top.
	/// </summary>
	public void ShowAvatarSelection()
	{
		MissionManager.Instance.ReadyForScript("Avatar", false);
		UIPanel panelAvatarSelection = GameObject.Find("Panel Avatar Selection").GetComponent<UIPanel>();
		if(panelAvatarSelection != null)
		{
			panelAvatarSelection.GetComponent<DDAvatarSelection>().OnChangeAvatarFinish += FinishAvatarSelect;
			NavigationPanel.Navigate(panelAvatarSelection, NavigationButton.NavigationType.ShowPanelOnTop, true);
		}
	}

	/// <summary>
	/// Sets "more" as the panel to return to before loading the avatar scene.
	/// </summary>
	void FinishAvatarSelect()
	{
		PlayerManager.Instance.SetReturnPanel("more");
		SceneManager.Instance.LoadLevel("AvatarScene", true, 1.0f);
	}
}
