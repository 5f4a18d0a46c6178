/*
 * Runs the map board: it places the board and the player's avatar from the positions
 * LocationManager keeps, listens to location, player and mission events, and rebuilds the board
 * each time a map model arrives. A rebuild destroys the spawned labels, folk shadows, hunt markers
 * and rift markers, picks a world texture, lays out building slots and folk, then fades out the
 * refresh vignette and overlay. It also tells MissionManager when the "Map" and "MapBlur" states
 * are ready for scripts. Taps on slots or folk move the avatar beside the target and open a panel
 * or command popup half a second later. When the view centre moves, Update shows only the label of
 * the nearest slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DDMapBoard : MonoBehaviour
{
	public UIPanel					mapUI;															// NGUI map panel
	public UIPanel					locationPanel;													// NGUI location panel
	public UIPanel					mapPanel;
	public DDMapInput				input;
	
	public GameObject				avatar;															// player char
	public UITexture[]				boardTextures;													// board textures
	public Texture2D[]				worldTextures;													// all world textures
	
	public GameObject[]				slotLayers;
	public DDMapBuildings			mapBuildings;													// reference to all buildings
	public UISprite[]				slots;															// slots
	private BetterList<DDMapLabel>	slotLabels;														// labels
	/// <summary>
	/// One entry per populated slot, filled by PopulateSlots; Update scans it for the slot nearest
	/// the view centre.
	/// </summary>
	private BetterList<MapBoardItem> mapBoardItems;													// slots with labels
	/// <summary>
	/// Set at the end of PopulateSlots; Update skips its search until then, because
	/// mapBoardItems[0] would not exist yet.
	/// </summary>
	private bool					boardItemsSet;
	
	public GameObject				interactiveRoot;												// shadow collection
	private BetterList<DDMapInteractive> interactives;												// shadows
	private BetterList<DDMapLabel>	interactiveLabels;												// labels
	/// <summary>
	/// Set by a tap and cleared only by the delayed popup coroutine, so any tap during the
	/// half-second delay is ignored.
	/// </summary>
	private bool					mInteracting;													// the player is interacting with shadow/pop-up
	
	public GameObject				huntActivityRoot;												// root for all hunt activities
	public GameObject				huntActivityPrefab;												// hunt activities
	private BetterList<DDHuntActivity> huntActivities;												// list of all huntactivies
	/// <summary>
	/// Entries remove themselves through OnDeadHuntFinish when their animation ends; ClearMap
	/// destroys whatever is left.
	/// </summary>
	private BetterList<MapHuntAnimation> deadHuntActivities;										// list of hunt activities with the won animation

	public GameObject				riftEffectRoot;													// root for all rift effects
	public GameObject				riftEffectPrefab;												// rift effect prefab
	private BetterList<DDRiftEffect> riftEffects;													// list of all rift effects
	private BetterList<MapRiftAnimation> deadRiftEffects;											// list of rift effects with the 'sealed' animation

	public UICheckbox				mapCheckbox;
	public AudioSource				clickSound;
	public UIAtlas					atlas;

	// Inspector
	[SerializeField]
	private UISprite			   _refreshVignette;
	[SerializeField]
	private UISprite			   _refreshOverlay;
	[SerializeField]
	private UILabel				   _huntCountLabel;
	[SerializeField]
	private UILabel				   _riftCountLabel;
	public GameObject			   refreshButton;
	public GameObject			   skipTutorialHACKButton;

	/// <summary>
	/// Each name passed to ResourceManager.LoadFile is recorded so that ClearMap (flag false) and
	/// OnDestroy (flag true) can unload it.
	/// </summary>
	private BetterList<string>	loadedTextureNames;												// list of the textures downloaded for this scene
	private MapBoardItem		prevClosestBoardItem;											// keep track of the clostest item to the camera
	
	/// <summary>
	/// These three defaults replace LocationManager's stored positions when PopulateMap receives a
	/// new map.
	/// </summary>
	public static Vector3		DEFAULT_MAP_POSITION		= new Vector3(0f, 0f, 50f);			// default position of the map prefab
	public static Vector3		DEFAULT_PLAYER_POSITION		= new Vector3(0f, 0f, -6.5f);		// default position of the player character
	public static Vector3		DEFAULT_PLAYER_SCALE		= new Vector3(0.833f, 0.833f, 1f);	// default scale of the player character

	/// <summary>
	/// Starts true, so RefreshMap does nothing until the first EndRefreshAnim has run.
	/// </summary>
	private bool				mRefreshingMap				= true;
	private bool				mHideMapLabel;
	/// <summary>
	/// The label Update last made visible; HideMapLabel toggles this one.
	/// </summary>
	private DDMapLabel			mCurrentMapLabel;

	/// <summary>
	/// Maps each player whose thumbnail was requested to the UITexture that shows it; a key here
	/// also means UpdateAvatarTexture is subscribed to that player.
	/// </summary>
	private Dictionary<PlayerModel, UITexture> mPlayerAvatars = new Dictionary<PlayerModel, UITexture>();

	/// <summary>
	/// Board coordinates of the view centre on the last Update; the nearest-label search runs only
	/// when this changes.
	/// </summary>
	private Vector3 prevCenter = new Vector3(0,0,0);

	/// <summary>
	/// Compared by reference in PopulateMap to tell a changed world on the same map from a
	/// different map.
	/// </summary>
	private MapModel			mCurrentMap;
	[SerializeField]
	private MapBoardAnimation	blurAnimation;

	[SerializeField]
	private AudioSource			huntDeathSound;
	[SerializeField]
	private AudioSource			riftSealedSound;

	private static Dictionary<string, int> gg;

	/// <summary>
	/// DelayedStart overwrites these three defaults with game parameters once game data is ready.
	/// </summary>
	private int mHealMinLevel		= 8;							// Player can heal/revive other player at this level
	private int mBattleAttackMinLevel = 6;							// Player can battle others at this level
	private int mBattleDefendMinLevel = 6;							// Player can be battled at this level

	/*******************************
	 * PUBLIC METHODS
	*******************************/
	
	void Start()
	{
		// Keeps mission scripts off the map until EndRefreshAnim reports "Map" ready.
		SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("Map", false);
		
		slotLabels			= new BetterList<DDMapLabel>();
		mapBoardItems		= new BetterList<MapBoardItem>();
		interactives		= new BetterList<DDMapInteractive>();
		interactiveLabels	= new BetterList<DDMapLabel>();
		huntActivities		= new BetterList<DDHuntActivity>();
		deadHuntActivities  = new BetterList<MapHuntAnimation>();
		riftEffects			= new BetterList<DDRiftEffect>();
		deadRiftEffects		= new BetterList<MapRiftAnimation>();
		loadedTextureNames	= new BetterList<string>();
		
		// Restoring the stored positions keeps the avatar and the board where they were when the
		// scene was last left.
		avatar.transform.localPosition	= LocationManager.Instance.CurrentPlayerPosition;
		avatar.transform.localScale		= LocationManager.Instance.CurrentPlayerScale;
		transform.localPosition			= LocationManager.Instance.CurrentMapPosition;
		
		// OnDestroy removes these location, player and mission handlers. Blur flow: OnBlur
		// rebuilds the board with a rezoom, and OnRezoom then marks "MapBlur" ready.
		LocationManager.Instance.OnGetGameboardFail += OnGetGameboardFail;
		LocationManager.Instance.OnCurrentMapUpdate += PopulateMap;
		blurAnimation.board	= this;
		blurAnimation.OnBlur += () => FinishPopulatingMap();
		blurAnimation.OnRezoom += FinishedPopulatingMap;
		// If a map is already loaded, the board is built at once with isNew false, so the restored
		// positions are kept.
		if(LocationManager.Instance.CurrentMap != null)
			PopulateMap( LocationManager.Instance.CurrentMap, false);
		
		input.OnTapSlot			+= OnTapSlot;
		input.OnTapInteractive	+= OnTapInteractive;
		
		PlayerManager.Instance.OnCurrentPlayerUpdate += CurrentPlayerUpdate;
		if(PlayerManager.Instance.CurrentPlayer != null)
			CurrentPlayerUpdate( PlayerManager.Instance.CurrentPlayer );
		
		MissionManager.Instance.OnListMissions	+= UpdateMissionIcon;
		MissionManager.Instance.OnScript		+= ZoomToSlot;

		StartCoroutine (DelayedStart ());

		// The refresh button is hidden during the tutorial. The skip button appears only in the
		// tutorial, and only when TUTORIAL_SKIP_ENABLED is 1.
		bool skipEnabled = false;
		if (TutorialManager.Instance.InTutorial)
		{
			skipEnabled = GameDataManager.Instance.GameParameterDict["TUTORIAL_SKIP_ENABLED"].IntValue == 1;
		}
		NGUITools.SetActive(refreshButton, !TutorialManager.Instance.InTutorial);
		NGUITools.SetActive(skipTutorialHACKButton, TutorialManager.Instance.InTutorial && skipEnabled);
	}

	/// <summary>
	/// Checks at the end of each frame until game data is ready, then reads the three level limits.
	/// After one more second it requests the mission list, whose result reaches UpdateMissionIcon.
	/// </summary>
	private IEnumerator DelayedStart()
	{
		while (!GameDataManager.Instance.GameDataReady) 
		{
			yield return new WaitForEndOfFrame();
		}
		mHealMinLevel		= GameDataManager.Instance.GameParameterDict["HEAL_OTHER_MINIMUM_PLAYER_LEVEL"].IntValue;
		mBattleAttackMinLevel	= GameDataManager.Instance.GameParameterDict["DUEL_ATTACK_MINIMUM_PLAYER_LEVEL"].IntValue;
		mBattleDefendMinLevel	= GameDataManager.Instance.GameParameterDict["DUEL_DEFEND_MINIMUM_PLAYER_LEVEL"].IntValue;

		yield return new WaitForSeconds(1f);
		MissionManager.Instance.ListMissions (true);
	}

	void OnDestroy()
	{
		SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("Map", false);
		
		// Unloads with the flag true, unlike ClearMap, then releases the current player's
		// thumbnail and those of every folk still on the board.
		for(int i=0;i<loadedTextureNames.size;i++)
			ResourceManager.Instance.UnloadFile(loadedTextureNames[i], true, OnDownloadTexture);
		loadedTextureNames.Clear();

		LocationManager.Instance.OnGetGameboardFail -= OnGetGameboardFail;
		LocationManager.Instance.OnCurrentMapUpdate -= PopulateMap;
		PlayerManager.Instance.OnCurrentPlayerUpdate -= CurrentPlayerUpdate;
		RemovePlayerAvatar(PlayerManager.Instance.CurrentPlayer);
		for(int i=0;i<interactives.size;i++)
			RemovePlayerAvatar(interactives[i].folk.Player);
		
		MissionManager.Instance.OnListMissions -= UpdateMissionIcon;
		MissionManager.Instance.OnScript -= ZoomToSlot;
	}
	
	/// <summary>
	/// Ignored while a refresh is running; otherwise asks for confirmation, and ConfirmedRefreshMap
	/// starts the same sequence that RefreshMapNoConfirm does.
	/// </summary>
	public void RefreshMap()
	{
		if(mRefreshingMap)
			return;
		
		GenericPopup.Confirm("Rescan", GameDataManager.Instance.LocalizationDict["ui_AYS_Refresh_Map"],
												ConfirmedRefreshMap, null);
		
	}

	public void RefreshMapNoConfirm()
	{
		SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("Map", false);
		
		mRefreshingMap = true;
		StartCoroutine(StartRefreshAnim(true));
	}

	private void ConfirmedRefreshMap(GenericPopup sender)
	{
		SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("Map", false);
		
		mRefreshingMap = true;
		StartCoroutine(StartRefreshAnim(true));
	}

	/// <summary>
	/// The enabling toggles start their tweens without waiting, so the fades overlap the waits that
	/// follow and the gameboard request goes out about 0.75 seconds after the start. The answer
	/// comes back through OnCurrentMapUpdate to PopulateMap, or through OnGetGameboardFail to
	/// EndRefreshAnim.
	/// </summary>
	private IEnumerator StartRefreshAnim(bool force)
	{
		float speed = 0.5f;
		yield return StartCoroutine(ToggleVignette(true, speed));
		yield return new WaitForSeconds(speed/2f);
		LoadingOverlay.Show("Recalibrating Hunter coordinates, please stand by...");
		yield return StartCoroutine(ToggleOverlay(true, speed));
		yield return new WaitForSeconds(speed);

		LocationManager.Instance.RefreshGameboard(true, force);
	}

	/// <summary>
	/// The disabling toggles wait for their fades, so this takes about 1.25 seconds plus two
	/// frames. Only then is mRefreshingMap cleared and "Map" marked ready. A failed request also
	/// ends here, so the overlay never stays up.
	/// </summary>
	private IEnumerator EndRefreshAnim()
	{
		float speed = 0.5f;
		yield return StartCoroutine(ToggleOverlay(false, speed));
		yield return new WaitForSeconds(speed/2f);
		LoadingOverlay.Hide();
		yield return StartCoroutine(ToggleVignette(false, speed));

		mRefreshingMap = false;
		SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("Map", true);
	}

	/// <summary>
	/// Enabling sets alpha to 0 and tweens it to 1 over speed seconds, returning at once. Disabling
	/// tweens alpha to 0, waits speed seconds plus a frame, and only then deactivates the sprite,
	/// so it is hidden once it is transparent. RGB is never changed.
	/// </summary>
	public IEnumerator ToggleVignette(bool enable, float speed)
	{
		if(enable)
		{
			Color vignetteColor = new Color(_refreshVignette.color.r, _refreshVignette.color.g, _refreshVignette.color.b, 1);
			_refreshVignette.color = new Color(vignetteColor.r, vignetteColor.g, vignetteColor.b, 0);
			_refreshVignette.gameObject.active = true;
			TweenColor.Begin(_refreshVignette.gameObject, speed, vignetteColor);
		}
		else
		{
			Color vignetteColor = new Color(_refreshVignette.color.r, _refreshVignette.color.g, _refreshVignette.color.b, 0);
			TweenColor.Begin(_refreshVignette.gameObject, speed, vignetteColor);
			yield return new WaitForSeconds(speed);
			yield return new WaitForEndOfFrame();
			_refreshVignette.gameObject.active = false;
		}
	}

	/// <summary>
	/// Same fade pattern as ToggleVignette, applied to the refresh overlay sprite.
	/// </summary>
	public IEnumerator ToggleOverlay(bool enable, float speed)
	{
		if(enable)
		{
			Color overlayColor = new Color(_refreshOverlay.color.r, _refreshOverlay.color.g, _refreshOverlay.color.b, 1);
			_refreshOverlay.color = new Color(overlayColor.r, overlayColor.g, overlayColor.b, 0);
			_refreshOverlay.gameObject.active = true;
			TweenColor.Begin(_refreshOverlay.gameObject, speed, overlayColor);
		}
		else
		{
			Color overlayColor = new Color(_refreshOverlay.color.r, _refreshOverlay.color.g, _refreshOverlay.color.b, 0);
			TweenColor.Begin(_refreshOverlay.gameObject, speed, overlayColor);
			yield return new WaitForSeconds(speed);
			yield return new WaitForEndOfFrame();
			_refreshOverlay.gameObject.active = false;
		}
	}

	/// <summary>
	/// Slot sprites are only deactivated, because PopulateSlots reuses them by position. Labels,
	/// shadows, activity markers and board-item labels are destroyed and their lists emptied. Folk
	/// are dropped from mPlayerAvatars.
	/// </summary>
	public void ClearMap()
	{
		for(int i=0;i<slots.Length;i++)
			slots[i].gameObject.active = false;
		for(int i=0;i<slotLabels.size;i++)
			Destroy(slotLabels[i].gameObject);
		slotLabels.Clear();
		
		for(int i=0;i<interactives.size;i++)
		{
			mPlayerAvatars.Remove(interactives[i].folk.Player);
			Destroy(interactives[i].gameObject);
		}
		interactives.Clear();
		for(int i=0;i<interactiveLabels.size;i++)
			Destroy(interactiveLabels[i].gameObject);
		interactiveLabels.Clear();
		
		for(int i=0;i<riftEffects.size;i++)
			Destroy(riftEffects[i].gameObject);
		riftEffects.Clear();
		for(int i=0;i<huntActivities.size;i++)
		{
			Destroy(huntActivities[i].gameObject);
		}
		huntActivities.Clear();

		for(int i=0;i<deadRiftEffects.size;i++)
			Destroy(deadRiftEffects[i].gameObject);
		deadRiftEffects.Clear();
		for(int i=0;i<deadHuntActivities.size;i++)
			Destroy(deadHuntActivities[i].gameObject);
		deadHuntActivities.Clear();
		
		for(int i=0;i<mapBoardItems.size;i++)
		{
			Destroy(mapBoardItems[i].MapLabel.gameObject);
			Destroy(mapBoardItems[i].Indicator.gameObject);
		}

		mapBoardItems.Clear();

		for(int i=0;i<loadedTextureNames.size;i++)
			ResourceManager.Instance.UnloadFile(loadedTextureNames[i], false, OnDownloadTexture);
		loadedTextureNames.Clear();
	}
	
	/*******************************
	 * MAP CREATION AND LOGIC
	******************************/
	
	private void SetBoardTextures(Texture2D worldTexture)
	{
		// Every board tile gets the same world texture, with its material cleared first.
		for(int i=0;i<boardTextures.Length;i++)
		{
			boardTextures[i].material = null;
			boardTextures[i].mainTexture = worldTexture;
		}		
	}

	/// <summary>
	/// On the same map object with WorldChanged set, the blur animation runs and the rebuild
	/// happens in its OnBlur callback. In every other case, including the first call where
	/// mCurrentMap is null, the map is stored and rebuilt at once with no blur, and "MapBlur" is
	/// marked ready immediately.
	/// </summary>
	public void PopulateMap(MapModel map, bool isNew)
	{
		SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("MapBlur", false);

		if(map == mCurrentMap && map.WorldChanged)
		{
			blurAnimation.Play();
		}
		else
		{
			mCurrentMap	= map;
			FinishPopulatingMap(false);
		}

		// Shown on every populate outside the tutorial while the user has location services turned
		// off.
		if(!Input.location.isEnabledByUser && !TutorialManager.Instance.InTutorial)
		{
			GenericPopup.Show(string.Empty, "For a complete Shadow Wars experience, please turn Location Services ON in your Settings", null);
		}

		// A new map resets the avatar and board to the defaults; otherwise the stored positions
		// are applied again.
		if(isNew)
		{
			LocationManager.Instance.CurrentPlayerPosition	= DEFAULT_PLAYER_POSITION;
			LocationManager.Instance.CurrentPlayerScale		= DEFAULT_PLAYER_SCALE;
			LocationManager.Instance.CurrentMapPosition		= DEFAULT_MAP_POSITION;
		}
		avatar.transform.localPosition = LocationManager.Instance.CurrentPlayerPosition;
		avatar.transform.localScale = LocationManager.Instance.CurrentPlayerScale;
		transform.localPosition = LocationManager.Instance.CurrentMapPosition;
	}

	/// <summary>
	/// "other" selects worldTextures[1]. "real" and any other value select worldTextures[0].
	/// </summary>
	private void FinishPopulatingMap(bool withBlur = true)
	{
		ClearMap();

		switch(mCurrentMap.World)
		{
			case "real":
				SetBoardTextures(worldTextures[0]);
				break;
			case "other":
				SetBoardTextures(worldTextures[1]);
				break;
			default:
				SetBoardTextures(worldTextures[0]);
				break;
		}

		PopulateSlots(mCurrentMap.Slots);
		PopulateFolk(mCurrentMap.Folk);

		// These counts come from LocationManager's hunt and rift lists, not from the slots just
		// laid out.
		_huntCountLabel.text = LocationManager.Instance.MapHunts.size + " Hunts Remaining";
		_riftCountLabel.text = LocationManager.Instance.MapRifts.size + " Rifts Open";

		// Runs on every rebuild, even when no refresh was started; it ends by clearing
		// mRefreshingMap.
		StartCoroutine(EndRefreshAnim());
		if(withBlur)
			blurAnimation.Rezoom();
		else
			FinishedPopulatingMap();
	}

	private void FinishedPopulatingMap()
	{
		SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("MapBlur", true);
	}

	/// <summary>
	/// slot.Position indexes the fixed slots array and also sets the sprite depth. The image name
	/// loses ".png" (for example "tower.png" becomes "tower") and then serves both as the
	/// mapBuildings key and as the sprite name.
	/// </summary>
	private void PopulateSlots(BetterList<SlotModel> mapSlots)
	{
		for(int i=0;i<mapSlots.size;i++)
		{
			SlotModel slot = mapSlots[i];
			string imageName = slot.Building.Image.Replace(".png", string.Empty);
			slots[slot.Position].atlas = mapBuildings[imageName];
			slots[slot.Position].spriteName = imageName;
			slots[slot.Position].pivot = UIWidget.Pivot.Bottom;
			slots[slot.Position].name = slot.Description;
			slots[slot.Position].gameObject.active = true;
			slots[slot.Position].depth = slot.Position;
			
			DDMapSlot mapSlot = slots[slot.Position].GetComponent<DDMapSlot>();
			mapSlot.slot = slot;
			// The board item is a component added to this GameObject. Its x comes from the slot
			// sprite and its y from the sprite's parent row.
			MapBoardItem board = gameObject.AddComponent<MapBoardItem>();
			board.SlotModel = slot;
			board.Position = new Vector2( slots[slot.Position].gameObject.transform.localPosition.x, slots[slot.Position].gameObject.transform.parent.transform.localPosition.y );
			
			//Label above building
			DDMapLabel label = DDMapLabel.CreateLabel(mapUI, this);
			if(label != null)
			{
				label.name = slot.Position + slot.Description;
				label.SetLabelText(slot.Description);
				label.SetArrowVisibility(false);
				label.backgroundSprite.pivot = UIWidget.Pivot.Top;
				label.AttachToBoardObject(slots[slot.Position].gameObject, Vector2.zero);
				board.MapLabel = label;
				NGUITools.SetActive(label.gameObject, false);
			}
			
			//Indicator icon
			DDMapLabel indicator = DDMapLabel.CreateLabel(mapUI, this);
			if(indicator != null)
			{
				indicator.name = slot.Position + slot.Description + "_indicator";
				indicator.SetArrowVisibility(false);
				indicator.AttachToBoardObject(slots[slot.Position].gameObject, Vector2.zero);
				indicator.AddIcon(atlas, "quest_marker_big");
				
				indicator.HideLabel(true);
				board.Indicator = indicator;
				NGUITools.SetActive(indicator.gameObject, false);
				if(slot.TypeId == "Miss")
				{
					NGUITools.SetActive(indicator.gameObject, true);
				}
			}
			
			mapBoardItems.Add(board);
			// Reset to the first board item on each pass, so Update compares against a valid item
			// from the start.
			prevClosestBoardItem = mapBoardItems[0];
			
			//Hunt and riftactivities
			for(int j=0;j<slot.Activities.size; j++)
			{
				switch(slot.Activities[j].Type)
				{
					case SlotActivityModel.SlotActivityType.Hunt:
						if(slot.Activities[j].Hunt != null)
						{	
							DDHuntActivity hunt = AddHuntActivityToSlot(slot.Activities[j].Hunt, mapSlot);
							huntActivities.Add(hunt);
						}
						break;
					case SlotActivityModel.SlotActivityType.Rift:
						if(slot.Activities[j].Rift != null)
						{
							DDRiftEffect rift	= AddRiftActivityToSlot( mapSlot );
							riftEffects.Add(rift);
						}
						break;
					default:
						break;
				}
			}
			
			// Finished activities are built like live ones but also get a one-shot animation with
			// a sound. Their finish callbacks destroy them, and the list is cleared afterwards so
			// a rebuild from the same model does not replay them.
			for(int j=0;j<slot.DeadActivities.size; j++)
			{
				switch(slot.DeadActivities[j].Type)
				{
					case SlotActivityModel.SlotActivityType.Hunt:
						if(slot.DeadActivities[j].Hunt != null)
						{	
							DDHuntActivity hunt = AddHuntActivityToSlot(slot.DeadActivities[j].Hunt, mapSlot);
							// The animation sits on the marker's activityObject, so
							// OnDeadHuntFinish destroys its parent, which removes the whole hunt
							// marker.
							MapHuntAnimation deadHunt = hunt.activityObject.AddComponent<MapHuntAnimation>();
							deadHunt.SoundClip = huntDeathSound;
							deadHunt.OnFinish += OnDeadHuntFinish;
							deadHuntActivities.Add(deadHunt);
						}
						break;
					case SlotActivityModel.SlotActivityType.Rift:
						if(slot.DeadActivities[j].Rift != null)
						{
							DDRiftEffect rift	= AddRiftActivityToSlot( mapSlot );
							MapRiftAnimation deadRift = rift.gameObject.AddComponent<MapRiftAnimation>();
							deadRift.SoundClip = riftSealedSound;
							deadRift.OnFinish += OnDeadRiftFinish;
							deadRiftEffects.Add(deadRift);
						}
						break;
					default:
						break;
				}
			}
			slot.DeadActivities.Clear();
		}
		boardItemsSet = true;
		
		StartCoroutine(DelayedPlayDeadActivities());
	}
	
	/// <summary>
	/// Waits two seconds after the board is laid out, then starts every dead hunt and dead rift
	/// animation.
	/// </summary>
	private IEnumerator DelayedPlayDeadActivities()
	{
		yield return new WaitForSeconds(2f);
		for(int i=0;i<deadHuntActivities.size;i++)
		{
			deadHuntActivities[i].Play();
		}
		for(int i=0;i<deadRiftEffects.size;i++)
		{
			deadRiftEffects[i].Play();
		}
	}

	/// <summary>
	/// Spawns a hunt marker under huntActivityRoot at the slot's position. It then loads
	/// "&lt;Image&gt;_thumb.png" for the hunt's toughest monster into the marker's monster texture,
	/// with a placeholder path as fallback, and records the name for unloading.
	/// </summary>
	private DDHuntActivity AddHuntActivityToSlot(HuntActivity hunt, DDMapSlot mapSlot)
	{
		DDHuntActivity huntActivity = NGUITools.AddChild(huntActivityRoot, huntActivityPrefab).GetComponent<DDHuntActivity>();
		huntActivity.SetAtPosition( CalculateSlotPosition( mapSlot.gameObject ) );

		MonsterModel toughest = GameDataManager.Instance.MonsterDict[hunt.toughestMonsterId];
		ResourceManager.Instance.LoadFile(toughest.Image + "_thumb.png", "Textures/MonsterThumbs/Placeholder/mon_placeholder_thumb", "Textures/MonsterThumbs", OnDownloadTexture, huntActivity.monster, false);
		loadedTextureNames.Add(toughest.Image + "_thumb.png");

		return huntActivity;
	}
	
	private DDRiftEffect AddRiftActivityToSlot(DDMapSlot mapSlot)
	{
		DDRiftEffect riftEffect = NGUITools.AddChild(riftEffectRoot, riftEffectPrefab).GetComponent<DDRiftEffect>();
		riftEffect.PositionToSlot( mapSlot );
		
		return riftEffect;
	}

	private void OnDeadHuntFinish(MapHuntAnimation sender)
	{
		Destroy(sender.transform.parent.gameObject);
		deadHuntActivities.Remove(sender);
	}

	private void OnDeadRiftFinish(MapRiftAnimation sender)
	{
		Destroy(sender.gameObject);
		deadRiftEffects.Remove(sender);
	}
	
	private void OnGetGameboardFail()
	{
		StartCoroutine(EndRefreshAnim());
	}
	
	/// <summary>
	/// storedData is the UITexture that was handed to LoadFile. Null textures are ignored, and so
	/// are downloads that finish after the current level is no longer "MainScene".
	/// </summary>
	private void OnDownloadTexture(Texture2D responce, object storedData, bool final)
	{
		if(responce != null && SceneManager.Instance.CurrentLevel == "MainScene")
		{
			UITexture uiTex = (UITexture)storedData;
			if(uiTex != null)
			{
				uiTex.material = null;
				uiTex.mainTexture = responce;
				uiTex.MakePixelPerfect();
			}
		}
	}

	/// <summary>
	/// Layers are checked in array order, and the z of the first layer whose y lies below the given
	/// y is returned. With layer y values 300, 0, -300 and z values 10, 20, 30, y=100 gives 20.
	/// Below every layer, for example y=-400, the result is 30-1=29.
	/// </summary>
	private float CalculateMapZ(float y)
	{
		for(int i=0;i<slotLayers.Length;i++)
		{
			if(y > slotLayers[i].transform.localPosition.y)
			{
				return slotLayers[i].transform.localPosition.z;
			}
		}
		return slotLayers[slotLayers.Length-1].transform.localPosition.z-1f;
	}

	/// <summary>
	/// x comes from the slot itself; y and z come from its parent row, which matches the board item
	/// positions.
	/// </summary>
	private Vector3 CalculateSlotPosition(GameObject slotObject)
	{
		Transform slotParent = slotObject.transform.parent;
		return new Vector3(slotObject.transform.localPosition.x, slotParent.localPosition.y, slotParent.localPosition.z);
	}

	/// <summary>
	/// Folk are spread over x from -1200 in steps of 2400/count, with ±50 jitter. For example, 4
	/// folk sit near -1200, -600, 0 and 600. The base y is 0.5833333·x with a random sign, plus
	/// ±100 jitter. z uses the base y, not the jittered one, and adds 0.5. An entry stays null when
	/// CreateInteractive fails.
	/// </summary>
	private void PopulateFolk(BetterList<FolkModel> mapFolk)
	{
		Collider[] colliders = new Collider[mapFolk.size];

		for(int i=0;i<mapFolk.size;i++)
		{
			FolkModel folk					= mapFolk[i];
			DDMapInteractive interactive	= DDMapInteractive.CreateInteractive( folk );
			if(interactive != null)
			{
				interactive.name		= folk.Player.Name;
				interactive.folk		= folk;
				interactives.Add(interactive);
				
				UnityHelper.ReparentTransform(interactive.transform, interactiveRoot.transform);
				
				float xPos = ((float)i * (2400f/mapFolk.size)) - 1200f + UnityEngine.Random.Range(-50f,50f);
				bool yIsNeg = UnityEngine.Random.Range(0, 2) == 1; //just for variety - is the player below the swag-rama line?
				float yOffsetMultiplier = yIsNeg?-1:1;
				float yBase = 0.5833333f*xPos*yOffsetMultiplier;
				float yPos = yBase + UnityEngine.Random.Range(-100f, 100f); 
				float zPos = CalculateMapZ(yBase)+0.5f;
				interactive.transform.localPosition = new Vector3(xPos, yPos, zPos);
				(interactive.clickCollider as BoxCollider).center += new Vector3(0f , 0f, interactive.transform.localPosition.z - 50f);
				colliders[i] = interactive.clickCollider;

				// "Assc" folk get a green shadow and "Duel" folk a red one; other types keep their
				// default colour.
				if( folk.TypeId == "Assc" )
				{
					interactive.shadow.color = Color.green;
				}
				else if( folk.TypeId == "Duel" )
				{
					interactive.shadow.color = Color.red;
				}

				AddPlayerAvatar( folk.Player, interactive.texture );
			}
		}
		// The input handler hit-tests taps against these colliders.
		input.interactiveColliders = colliders;
	}

	private void CurrentPlayerUpdate( PlayerModel player )
	{
		// The player's thumbnail goes to the first UITexture found under the avatar.
		AddPlayerAvatar( player, avatar.GetComponentInChildren<UITexture>() );
	}

	/// <summary>
	/// Only the first registration per player counts, and a later call with another texture is
	/// ignored. The thumbnail arrives later through UpdateAvatarTexture.
	/// </summary>
	private void AddPlayerAvatar( PlayerModel player, UITexture uitexture )
	{
		if( !mPlayerAvatars.ContainsKey( player ) )
		{
			mPlayerAvatars.Add( player, uitexture );
			player.OnUpdateAvatarThumbnail += UpdateAvatarTexture;
			player.GetAvatarThumbnail();
		}
	}

	/// <summary>
	/// Accepts null and unknown players. Otherwise it releases the thumbnail, unsubscribes and
	/// forgets the texture.
	/// </summary>
	private void RemovePlayerAvatar( PlayerModel player )
	{
		if( player != null && mPlayerAvatars.ContainsKey( player ) )
		{
			player.ReleaseAvatarThumbnail();
			player.OnUpdateAvatarThumbnail -= UpdateAvatarTexture;
			mPlayerAvatars.Remove( player );
		}
	}

	/// <summary>
	/// Ignores thumbnails for players that were removed before the download finished.
	/// </summary>
	private void UpdateAvatarTexture( PlayerModel player, Texture2D texture )
	{
		if( mPlayerAvatars.ContainsKey( player ) )
		{
			UITexture uitexture = mPlayerAvatars[ player ];
			uitexture.material = null;
			uitexture.mainTexture = texture;
			uitexture.MakePixelPerfect();
		}
	}
	
	/*******************************
		 * USER INTERACTION
	******************************/
	
	public void OnTapSlot(GameObject slotObject)
	{
		if(mInteracting)	return;
		mInteracting = true;
		
		Vector3 slotWorld	= CalculateSlotPosition(slotObject);
		input.Focus(slotWorld + new Vector3(0f, 200f, 0f), true);

		avatar.transform.localPosition = new Vector3(slotWorld.x + (slotWorld.x>0?100f:-100f), slotWorld.y, slotWorld.z - 0.5f);
		avatar.transform.localScale = new Vector3(slotWorld.x>0?-DEFAULT_PLAYER_SCALE.x:DEFAULT_PLAYER_SCALE.x, DEFAULT_PLAYER_SCALE.y, DEFAULT_PLAYER_SCALE.z);
		LocationManager.Instance.CurrentPlayerPosition = avatar.transform.localPosition;
		LocationManager.Instance.CurrentPlayerScale = avatar.transform.localScale;

		input.ZoomLocation();

		StartCoroutine(DelayedSlotPopup(slotObject));
		clickSound.Play();
	}
	
	/// <summary>
	/// After half a second, the location panel opens only if the map panel is still on top of the
	/// navigation stack; otherwise the zoom is reset. mInteracting is cleared in both cases.
	/// </summary>
	private IEnumerator DelayedSlotPopup(GameObject slotObject)
	{
		yield return new WaitForSeconds(0.5f);
		if(NavigationNode.PanelStackPeek == mapPanel)
		{
			NavigationPanel.Navigate(locationPanel, NavigationButton.NavigationType.ShowPanelOnTop, true);
			SlotModel slot = slotObject.GetComponent<DDMapSlot>().slot;
			
			DDLocationPanel loc = locationPanel.GetComponent<DDLocationPanel>();
			loc.PopulateWithSlot( slot );
		}
		else
		{
			input.ResetScale();
		}
		mInteracting = false;
	}
	
	/// <summary>
	/// Unlike a slot tap, the avatar always goes 100 units to the right, mirrored, and there is no
	/// zoom or click sound.
	/// </summary>
	public void OnTapInteractive(GameObject interactive)
	{
		if(mInteracting)	return;
		mInteracting = true;
		
		input.Focus( interactive.transform.localPosition, false );
		avatar.transform.localPosition = new Vector3(interactive.transform.localPosition.x + 100f, interactive.transform.localPosition.y, interactive.transform.localPosition.z);
		avatar.transform.localScale = new Vector3(-DEFAULT_PLAYER_SCALE.x, DEFAULT_PLAYER_SCALE.y, DEFAULT_PLAYER_SCALE.z);
			
		LocationManager.Instance.CurrentPlayerPosition = avatar.transform.localPosition;
		LocationManager.Instance.CurrentPlayerScale = avatar.transform.localScale;
		StartCoroutine(DelayedInteractivePopup(interactive));
	}
	
	private IEnumerator DelayedInteractivePopup(GameObject interactive)
	{
		yield return new WaitForSeconds(0.5f);
		// The shadow may have been destroyed by a rebuild during the delay; Unity's null check
		// covers that.
		if(interactive == null)
		{
			mInteracting = false;
			yield break;
		}
		FolkModel folk		= interactive.GetComponent<DDMapInteractive>().folk;
		var commandsPopup = DDPlayerCommandsPopup.Show(folk.Player);
		// All buttons start off. Block, hire, profile and whisper are always on. Haven shows only
		// when the current player has a haven that differs from the folk's. Heal is for "Assc".
		// Battle is for "Duel" only when both levels meet the limits: with both limits at 6, a
		// level 7 player facing a level 5 folk gets no battle.
		commandsPopup.SetAllActive(false);
		commandsPopup.SetActive(commandsPopup.blockButton, true);
		commandsPopup.SetActive(commandsPopup.havenButton, folk.Player.Haven != PlayerManager.Instance.CurrentPlayer.Haven && PlayerManager.Instance.CurrentPlayer.Haven != null);
		int tempPlayerLevel = PlayerManager.Instance.CurrentPlayer.Level;
		int tempFolkLevel = folk.Player.Level;
		commandsPopup.SetActive(commandsPopup.hireButton, true);
		commandsPopup.SetActive(commandsPopup.profileButton, true);
		commandsPopup.SetActive(commandsPopup.whisperButton, true);
		if( folk.TypeId == "Assc" )
		{
			commandsPopup.SetActive(commandsPopup.healButton, true);
		}
		else if( folk.TypeId == "Duel" && tempPlayerLevel >= mBattleAttackMinLevel && tempFolkLevel >= mBattleDefendMinLevel)
		{
			commandsPopup.SetActive(commandsPopup.battleButton, true);
		}
		mInteracting = false;
	}
	
	/// <summary>
	/// Acts only on GameboardZoom operations that carry a slot. It focuses the view there, closes
	/// the location panel and returns the map panel to default, and 0.75 seconds later marks
	/// "System" ready.
	/// </summary>
	private void ZoomToSlot(ScriptOperationModel scriptOperation)
	{
		if(scriptOperation.Operation == ScriptOperationModel.ScriptOperation.GameboardZoom && scriptOperation.Slot != null)
		{
			GameObject slotObject = slots[scriptOperation.Slot.Position].gameObject;
			Vector3 slotWorld = CalculateSlotPosition(slotObject);
			input.Focus( slotWorld, false);
			StartCoroutine(DelayedScriptReady());
			
			NavigationPanel.Navigate(locationPanel, NavigationButton.NavigationType.DismissPanel, true);
			NavigationPanel.Navigate(mapPanel, NavigationButton.NavigationType.BackToDefault, true);
		}
	}
	
	private IEnumerator DelayedScriptReady()
	{
		yield return new WaitForSeconds(0.75f);
		SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("System", true);
	}
	
	void Update ()
	{
		// Dividing the input's position by its negated scale gives board coordinates at the view
		// centre: x=-600 at scale 2 gives 300.
		Vector3 mapCenter = input.transform.localPosition;
		mapCenter.x/= (-input.transform.localScale.x);
		mapCenter.y/= (-input.transform.localScale.y);

		if (prevCenter != mapCenter) //only update when we new stuff to show
		{
			prevCenter = mapCenter;
			if(LocationManager.Instance.CurrentMap == null || !boardItemsSet) return;
			
			MapBoardItem closestBoardItem = mapBoardItems[0];
			float closestDistance = 99999f;
			for(int i=0;i<mapBoardItems.size;i++)
			{
				// Distances are measured to a point 200 above each slot, matching the focus offset
				// used in OnTapSlot.
				Vector2 slotAtCenter = mapBoardItems[i].Position + new Vector2(0,200);
				Vector2 position = new Vector2(mapCenter.x, mapCenter.y);
				float dist = GetDistanceBetween(slotAtCenter, position);
				// A later item must be closer than 90% of the best so far to win, so near-ties
				// stay with the earlier item. If every distance is at least 89999.1, the first
				// item is kept.
				if(dist < closestDistance*0.9f)
				{
					closestDistance = dist;
					closestBoardItem = mapBoardItems[i];
				}
			}
			
			if(closestBoardItem != null)
			{
				if(prevClosestBoardItem != closestBoardItem)
				{
					// When no item was shown before, this hides and then shows the same label,
					// which leaves it visible.
					if(prevClosestBoardItem == null)
						prevClosestBoardItem = closestBoardItem;
					// Hide other map labels
					NGUITools.SetActive(prevClosestBoardItem.MapLabel.gameObject, false);
					// Show only the closest map label
					NGUITools.SetActive(closestBoardItem.MapLabel.gameObject, true);
					prevClosestBoardItem = closestBoardItem;
					mCurrentMapLabel = closestBoardItem.MapLabel;
				}
			}
			
		}
	}
	
	/// <summary>
	/// Euclidean distance: (0,0) to (3,4) gives 5.
	/// </summary>
	float GetDistanceBetween(Vector2 p1, Vector2 p2)
	{
		return Mathf.Sqrt(Mathf.Pow(p1.x-p2.x, 2) + Mathf.Pow(p1.y-p2.y,2));
	}

	private void SkipTutorialHACK()
	{
		TutorialManager.Instance.SkipTutorialHACK();
	}

	/// <summary>
	/// Write-only. Stores the flag and shows or hides the label Update last made visible, if there
	/// is one.
	/// </summary>
	public bool HideMapLabel
	{
		set
		{
			mHideMapLabel = value;
			if(mCurrentMapLabel != null)
			{
				NGUITools.SetActive(mCurrentMapLabel.gameObject, !mHideMapLabel);
			}
		}
	}
	
	/// <summary>
	/// Counts missions whose status is not exactly "complete." (with the period) and passes that
	/// count to the mission icon; for statuses "active" and "complete." the count is 1.
	/// </summary>
	private void UpdateMissionIcon(BetterList<MissionModel> missions)
	{
		int availableMissions = 0;
		for(int i=0;i<missions.size;i++)
		{
			if(missions[i].Status != "complete.")
				availableMissions++;
		}
		DDWidgetController.SetMissionIcon(availableMissions);
	}
}
