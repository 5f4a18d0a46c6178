using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player, the current one or another, shared per user id through the model cache, so every
/// reply about a player refreshes the same object. Each key read is optional: a reply that leaves a
/// key out keeps the value from earlier replies. The avatar pictures (full body, headshot, map
/// thumbnail) are combined on the device from the base model and the worn clothing layers, made on
/// the first request and kept while anyone holds them.
/// </summary>
public class PlayerModel : BaseModelResponse<PlayerModel>
{
	public delegate void UpdatePlayerDelegate(PlayerModel player);
	public delegate void UpdateAvatarDelegate(PlayerModel player, Texture2D texture);

	/// <summary>
	/// The head areas of the base models "A", "B" and "C", as fractions of the full avatar picture
	/// (from its bottom-left corner); any other model uses the last one.
	/// </summary>
	public static Rect[] HEADSHOT_UVRECT = new Rect[] {
		new Rect(0.25f, 0.70f, 0.5f, 0.25f),
		new Rect(0.25f, 0.68f, 0.5f, 0.25f),
		new Rect(0.25f, 0.72f, 0.5f, 0.25f)
	};

	/// <summary>
	/// The map thumbnail is the full avatar at a quarter of its width and height.
	/// </summary>
	private const int THUMBNAIL_DIVISOR = 4;

	private enum AvatarKind
	{
		Full,
		Headshot,
		Thumbnail
	}

	/// <summary>
	/// One avatar picture: the texture once made, how many holders asked for it, and the callback
	/// of the combine under way (null when none is).
	/// </summary>
	private class AvatarImage
	{
		public AvatarKind kind;
		public Texture2D texture;
		public int count;
		public DynamicTextureCombiner.OnCombineTextures onCombine;

		public AvatarImage(AvatarKind kind)
		{
			this.kind = kind;
		}
	}

	#region fields

	private int mId;
	private int mAgentUserId;
	private string mName;
	private int mLevel;
	private bool mLevelUpTrigger;
	private string mModelId = string.Empty;
	private string mBio;
	private string mInviteCode;
	private int mHiringCost = -1;
	private bool mIsOnline;
	private FactionType mFaction = FactionType.NONE;
	private PlayerGender mGender = PlayerGender.Male;
	private TitleModel mTitle;
	private HavenModel mHaven;

	private int mCash;
	private int mAethyr;
	private int mCredits;
	private int mChatTokens;
	private int mExp;
	private int mExpMax;
	private int mHealth;
	private int mHealthMax;
	private int mEnergy;
	private int mEnergyMax;
	private int mStamina;
	private int mStaminaMax;

	/// <summary>
	/// Seconds to the next recharge point as read, negative when none is under way, and the time
	/// (realtimeSinceStartup) each was read, so the properties count down from there.
	/// </summary>
	private float mHealthTimer = -1.0f;
	private float mEnergyTimer = -1.0f;
	private float mStaminaTimer = -1.0f;
	private float mHealthTimerReadAt;
	private float mEnergyTimerReadAt;
	private float mStaminaTimerReadAt;

	private int mBattlesTotal;
	private int mBattlesWon;
	private int mBoardsCleared;
	private int mRiftsClosed;
	private int mCvcRating;
	private int mFame;
	private int mIncome;
	private int mNumFriends;
	private int mTotalFiendKills;

	private BetterList<BuffModel> mBuffs = new BetterList<BuffModel>();
	private BetterList<PlayerModel> mFriends = new BetterList<PlayerModel>();
	private Dictionary<string, PlayerSkillModel> mSkills = new Dictionary<string, PlayerSkillModel>();

	private Dictionary<string, InventoryWeaponModel> mWeaponInventory = new Dictionary<string, InventoryWeaponModel>();
	private Dictionary<string, InventoryArmourModel> mArmourInventory = new Dictionary<string, InventoryArmourModel>();
	private Dictionary<string, InventoryTacticalItemModel> mTacticalInventory = new Dictionary<string, InventoryTacticalItemModel>();
	private Dictionary<string, InventoryConsumableItemModel> mConsumableInventory = new Dictionary<string, InventoryConsumableItemModel>();
	private Dictionary<string, int> mItemLimits = new Dictionary<string, int>();

	private AvatarClothingSet mWornClothing = new AvatarClothingSet();
	private AvatarClothingSet mWardrobe = new AvatarClothingSet();

	private AvatarImage mAvatarFull = new AvatarImage(AvatarKind.Full);
	private AvatarImage mAvatarHeadshot = new AvatarImage(AvatarKind.Headshot);
	private AvatarImage mAvatarThumbnail = new AvatarImage(AvatarKind.Thumbnail);

	#endregion

	#region events

	/// <summary>
	/// Raised at the end of every SerializeFrom.
	/// </summary>
	public event UpdatePlayerDelegate OnUpdatePlayer;

	/// <summary>
	/// Raised with each picture as it is made (first a placeholder, then the finished one) and, to
	/// all holders, on each later request while the picture is held.
	/// </summary>
	public event UpdateAvatarDelegate OnUpdateAvatarFull;
	public event UpdateAvatarDelegate OnUpdateAvatarHeadshot;
	public event UpdateAvatarDelegate OnUpdateAvatarThumbnail;

	#endregion

	#region constructors

	public PlayerModel()
	{
	}

	#endregion

	#region methods

	/// <summary>
	/// Reads the player object of a reply. Titles, buffs and inventory items are looked up in the
	/// game data, so it must be loaded first.
	/// </summary>
	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		SerializeFrom(response, "user_id", ref mId);
		SerializeFrom(response, "agent_user_id", ref mAgentUserId);
		SerializeFrom(response, "name", ref mName);

		// A rise in level after the first read sets the level-up trigger.
		int previousLevel = mLevel;
		SerializeFrom(response, "level", ref mLevel);
		if (previousLevel > 0 && mLevel > previousLevel)
		{
			mLevelUpTrigger = true;
		}

		SerializeFrom(response, "bio", ref mBio);
		SerializeFrom(response, "invite_code", ref mInviteCode);
		SerializeFrom(response, "hiring_cost", ref mHiringCost);
		SerializeFrom(response, "is_online", ref mIsOnline);
		SerializeIdentity(response);

		string faction = string.Empty;
		if (SerializeFrom(response, "faction_id", ref faction))
		{
			mFaction = Enum.IsDefined(typeof(FactionType), faction) ? (FactionType)Enum.Parse(typeof(FactionType), faction) : FactionType.NONE;
		}

		string gender = string.Empty;
		if (SerializeFrom(response, "gender", ref gender))
		{
			mGender = gender.StartsWith("f", StringComparison.OrdinalIgnoreCase) ? PlayerGender.Female : PlayerGender.Male;
		}

		SerializeFrom(response, "cash", ref mCash);
		SerializeFrom(response, "aethyr", ref mAethyr);
		SerializeFrom(response, "credits", ref mCredits);
		SerializeFrom(response, "chat_tokens", ref mChatTokens);
		SerializeFrom(response, "exp", ref mExp);
		SerializeFrom(response, "exp_max", ref mExpMax);
		SerializeFrom(response, "health", ref mHealth);
		SerializeFrom(response, "health_max", ref mHealthMax);
		SerializeFrom(response, "energy", ref mEnergy);
		SerializeFrom(response, "energy_max", ref mEnergyMax);
		SerializeFrom(response, "stamina", ref mStamina);
		SerializeFrom(response, "stamina_max", ref mStaminaMax);

		if (SerializeFrom(response, "health_timer", ref mHealthTimer))
		{
			mHealthTimerReadAt = Time.realtimeSinceStartup;
		}
		if (SerializeFrom(response, "energy_timer", ref mEnergyTimer))
		{
			mEnergyTimerReadAt = Time.realtimeSinceStartup;
		}
		if (SerializeFrom(response, "stamina_timer", ref mStaminaTimer))
		{
			mStaminaTimerReadAt = Time.realtimeSinceStartup;
		}

		SerializeFrom(response, "battles_total", ref mBattlesTotal);
		SerializeFrom(response, "battles_won", ref mBattlesWon);
		SerializeFrom(response, "boards_cleared", ref mBoardsCleared);
		SerializeFrom(response, "rifts_closed", ref mRiftsClosed);
		SerializeFrom(response, "cvc_rating", ref mCvcRating);
		SerializeFrom(response, "fame", ref mFame);
		SerializeFrom(response, "income", ref mIncome);
		SerializeFrom(response, "num_friends", ref mNumFriends);
		SerializeFrom(response, "total_fiend_kills", ref mTotalFiendKills);

		BetterList<WebServiceResponseModel> buffs = response.GetArray<WebServiceResponseModel>("buffs");
		if (buffs != null)
		{
			mBuffs.Clear();
			for (int i = 0; i < buffs.size; ++i)
			{
				BuffModel buff = new BuffModel();
				buff.SerializeFrom(buffs[i], timestamp);
				mBuffs.Add(buff);
			}
		}

		BetterList<WebServiceResponseModel> friends = response.GetArray<WebServiceResponseModel>("friends");
		if (friends != null)
		{
			mFriends.Clear();
			for (int i = 0; i < friends.size; ++i)
			{
				PlayerModel friend = BaseModelResponse<PlayerModel>.Get(friends[i].GetInt("user_id"));
				friend.SerializeFrom(friends[i], timestamp);
				mFriends.Add(friend);
			}
		}

		// Skills are updated one by one; a skill the reply leaves out keeps its earlier values.
		WebServiceResponseModel skills = response.GetSubResponse("skills");
		if (skills != null)
		{
			foreach (string skill in skills.Keys)
			{
				if (!mSkills.ContainsKey(skill))
				{
					mSkills.Add(skill, new PlayerSkillModel());
				}
				mSkills[skill].SerializeFrom(skills.GetSubResponse(skill), timestamp);
			}
		}

		// The inventory is replaced as a whole; each entry goes to the list of its kind. An entry the
		// player held before is read again into the same object, as the market's views keep it.
		BetterList<WebServiceResponseModel> inventory = response.GetArray<WebServiceResponseModel>("inventory");
		if (inventory != null)
		{
			List<InventoryItemModel> held = new List<InventoryItemModel>();
			held.AddRange(mWeaponInventory.Values);
			held.AddRange(mArmourInventory.Values);
			held.AddRange(mTacticalInventory.Values);
			held.AddRange(mConsumableInventory.Values);
			mWeaponInventory.Clear();
			mArmourInventory.Clear();
			mTacticalInventory.Clear();
			mConsumableInventory.Clear();
			for (int i = 0; i < inventory.size; ++i)
			{
				InventoryItemModel item = InventoryItemModel.SerializeItem(inventory[i], timestamp);
				InventoryItemModel before = item == null ? null : held.Find(h => h.Id == item.Id && h.GetType() == item.GetType());
				if (before != null)
				{
					before.SerializeFrom(inventory[i], timestamp);
					item = before;
				}
				AddToInventory(item);
			}
		}

		// Carry limits raised above an item's hard limit, keyed by item id.
		WebServiceResponseModel itemLimits = response.GetSubResponse("item_limits");
		if (itemLimits != null)
		{
			mItemLimits.Clear();
			foreach (string itemId in itemLimits.Keys)
			{
				mItemLimits.Add(itemId, itemLimits.GetInt(itemId));
			}
		}

		if (OnUpdatePlayer != null)
		{
			OnUpdatePlayer(this);
		}
	}

	/// <summary>
	/// Players are not cached in prefs.
	/// </summary>
	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	/// <summary>
	/// Reads the smaller player object that a chat message carries, flat in the message: the id,
	/// name, title, haven and the look (model and worn clothing).
	/// </summary>
	public void SerializeFromChatMessage(WebServiceResponseModel response, DateTime timestamp)
	{
		SerializeFrom(response, "user_id", ref mId);
		SerializeFrom(response, "name", ref mName);
		SerializeIdentity(response);
	}

	/// <summary>
	/// True once after each rise in level, so the level-up panel is shown once per level-up.
	/// </summary>
	public bool CheckLevelUpTrigger()
	{
		bool trigger = mLevelUpTrigger;
		mLevelUpTrigger = false;
		return trigger;
	}

	/// <summary>
	/// How far the skill is through its current level, from 0 to 1, by the skill's level table:
	/// XP 150 with level 100 and next level 200 gives 0.5. 0 for a skill the player lacks, 1 at
	/// the last level of the table.
	/// </summary>
	public float SkillPercentage(string skill)
	{
		if (!mSkills.ContainsKey(skill) || !SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict.ContainsKey(skill))
		{
			return 0.0f;
		}

		PlayerSkillModel playerSkill = mSkills[skill];
		SkillLevellingSetModel levels = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict[skill];
		if (!levels.ContainsKey(playerSkill.Level) || !levels.ContainsKey(playerSkill.Level + 1))
		{
			return 1.0f;
		}

		int levelXP = levels[playerSkill.Level].XPRequired;
		int nextLevelXP = levels[playerSkill.Level + 1].XPRequired;
		if (nextLevelXP <= levelXP)
		{
			return 1.0f;
		}
		return Mathf.Clamp01((float)(playerSkill.XP - levelXP) / (nextLevelXP - levelXP));
	}

	/// <summary>
	/// The entry for an item id, or null when the player has none. The type names the kind of
	/// entry, either as the inventory type (InventoryWeaponModel) or as the item's own type
	/// (WeaponModel); any other type finds nothing.
	/// </summary>
	public InventoryItemModel GetInventoryItem(Type type, string itemId)
	{
		if (type == typeof(InventoryWeaponModel) || type == typeof(WeaponModel))
		{
			return FindInInventory(mWeaponInventory, itemId);
		}
		if (type == typeof(InventoryArmourModel) || type == typeof(ArmourModel))
		{
			return FindInInventory(mArmourInventory, itemId);
		}
		if (type == typeof(InventoryTacticalItemModel) || type == typeof(TacticalItemModel))
		{
			return FindInInventory(mTacticalInventory, itemId);
		}
		if (type == typeof(InventoryConsumableItemModel) || type == typeof(ConsumableItemModel))
		{
			return FindInInventory(mConsumableInventory, itemId);
		}
		return null;
	}

	/// <summary>
	/// How many of the item the player may carry: the limit the player has upgraded to, or else
	/// the item's hard limit.
	/// </summary>
	public int GetItemLimit(ItemModel item)
	{
		return mItemLimits.ContainsKey(item.Id) ? mItemLimits[item.Id] : item.HardLimit;
	}

	public void GetAvatarFull()
	{
		GetAvatar(mAvatarFull);
	}

	public void GetAvatarHeadshot()
	{
		GetAvatar(mAvatarHeadshot);
	}

	public void GetAvatarThumbnail()
	{
		GetAvatar(mAvatarThumbnail);
	}

	public void ReleaseAvatarFull()
	{
		ReleaseAvatar(mAvatarFull);
	}

	public void ReleaseAvatarHeadshot()
	{
		ReleaseAvatar(mAvatarHeadshot);
	}

	public void ReleaseAvatarThumbnail()
	{
		ReleaseAvatar(mAvatarThumbnail);
	}

	/// <summary>
	/// Makes every held picture again from the current look, after the clothing changed; the old
	/// pictures stay up until the new ones arrive.
	/// </summary>
	public void ForceAvatarUpdate()
	{
		RemakeAvatar(mAvatarFull);
		RemakeAvatar(mAvatarHeadshot);
		RemakeAvatar(mAvatarThumbnail);
	}

	/// <summary>
	/// The images the avatar of a base model is built on: front is the model's body, the first
	/// layer under the clothes; back is its silhouette, shown while the avatar is being made.
	/// </summary>
	public static void SetBaseImages(string modelId, ref string front, ref string back)
	{
		front = "avatar_base_" + modelId + ".png";
		back = "avatar_silhouette_" + modelId + ".png";
	}

	/// <summary>
	/// False: avatars are combined on the device from the layer images, not fetched pre-made per
	/// player from the content bucket.
	/// </summary>
	public static bool UseS3AvatarSystem()
	{
		return false;
	}

	/// <summary>
	/// The look and the labels that both the full reader and the chat reader take: the base model,
	/// the clothing, the title and the haven.
	/// </summary>
	private void SerializeIdentity(WebServiceResponseModel response)
	{
		SerializeFrom(response, "model_id", ref mModelId);

		// "clothing" lists what the player owns with a worn flag; "clothing_worn" lists only the
		// worn ids, comma-separated. Ids missing from AvatarClothingDict are skipped.
		BetterList<WebServiceResponseModel> clothing = response.GetArray<WebServiceResponseModel>("clothing");
		string clothingWorn = string.Empty;
		if (clothing != null)
		{
			mWornClothing = new AvatarClothingSet();
			mWardrobe = new AvatarClothingSet();
			for (int i = 0; i < clothing.size; ++i)
			{
				AvatarClothingModel model = SingletonMonoBehaviour<GameDataManager>.Instance.AvatarClothingDict[clothing[i].GetString("clothing_id")];
				if (model != null)
				{
					mWardrobe[model] = true;
					if (clothing[i].GetBool("is_worn"))
					{
						mWornClothing[model] = true;
					}
				}
			}
		}
		else if (SerializeFrom(response, "clothing_worn", ref clothingWorn))
		{
			mWornClothing = new AvatarClothingSet();
			string[] ids = clothingWorn.Split(',');
			for (int i = 0; i < ids.Length; ++i)
			{
				AvatarClothingModel model = SingletonMonoBehaviour<GameDataManager>.Instance.AvatarClothingDict[ids[i]];
				if (model != null)
				{
					mWornClothing[model] = true;
				}
			}
		}

		// An empty title id means no title.
		string titleId = string.Empty;
		if (SerializeFrom(response, "title_id", ref titleId))
		{
			mTitle = string.IsNullOrEmpty(titleId) ? null : SingletonMonoBehaviour<GameDataManager>.Instance.TitleDict[titleId];
		}

		// The haven is the shared model of its id, so players of one haven hold the same object;
		// its id is set here, as the haven calls send it before any haven reply fills the model.
		// 0 means no haven.
		int havenId = 0;
		if (SerializeFrom(response, "haven_id", ref havenId))
		{
			mHaven = null;
			if (havenId > 0)
			{
				mHaven = BaseModelResponse<HavenModel>.Get(havenId);
				mHaven.Id = havenId;
			}
		}
	}

	private void AddToInventory(InventoryItemModel item)
	{
		if (item is InventoryWeaponModel)
		{
			mWeaponInventory[item.Id] = (InventoryWeaponModel)item;
		}
		else if (item is InventoryArmourModel)
		{
			mArmourInventory[item.Id] = (InventoryArmourModel)item;
		}
		else if (item is InventoryTacticalItemModel)
		{
			mTacticalInventory[item.Id] = (InventoryTacticalItemModel)item;
		}
		else if (item is InventoryConsumableItemModel)
		{
			mConsumableInventory[item.Id] = (InventoryConsumableItemModel)item;
		}
	}

	private static InventoryItemModel FindInInventory<T>(Dictionary<string, T> inventory, string itemId) where T : InventoryItemModel
	{
		return inventory.ContainsKey(itemId) ? inventory[itemId] : null;
	}

	/// <summary>
	/// A held picture goes straight to the listeners; otherwise the first request starts making it.
	/// Nothing is made while the player has no base model yet; a later request, once it has one,
	/// starts it.
	/// </summary>
	private void GetAvatar(AvatarImage image)
	{
		image.count++;
		if (image.texture != null)
		{
			RaiseAvatarUpdate(image);
		}
		else if (image.onCombine == null)
		{
			StartCombine(image);
		}
	}

	/// <summary>
	/// The last holder's release drops the picture and stops a combine under way. Releasing more
	/// often than requesting does nothing more.
	/// </summary>
	private void ReleaseAvatar(AvatarImage image)
	{
		if (image.count <= 0)
		{
			return;
		}

		image.count--;
		if (image.count == 0)
		{
			if (image.onCombine != null)
			{
				SingletonMonoBehaviour<DynamicTextureCombiner>.Instance.CancelCombine(image.onCombine);
				image.onCombine = null;
			}
			if (image.texture != null)
			{
				UnityEngine.Object.Destroy(image.texture);
				image.texture = null;
			}
		}
	}

	private void RemakeAvatar(AvatarImage image)
	{
		if (image.count <= 0)
		{
			return;
		}

		if (image.onCombine != null)
		{
			SingletonMonoBehaviour<DynamicTextureCombiner>.Instance.CancelCombine(image.onCombine);
			image.onCombine = null;
		}
		StartCombine(image);
	}

	/// <summary>
	/// Queues the layers of the current look: the base model, then the worn clothing in layer order
	/// (only the layers shown in a headshot, for the headshot), cropped to the head area for the
	/// headshot; the silhouette is the placeholder.
	/// </summary>
	private void StartCombine(AvatarImage image)
	{
		if (string.IsNullOrEmpty(mModelId))
		{
			return;
		}

		string front = string.Empty;
		string back = string.Empty;
		SetBaseImages(mModelId, ref front, ref back);

		string[] textureNames;
		mWornClothing.OrderedTextureNames(front, out textureNames, image.kind == AvatarKind.Headshot);

		Rect uvRect = DynamicTextureCombiner.UNIT_UVRECT;
		if (image.kind == AvatarKind.Headshot)
		{
			uvRect = mModelId == "A" ? HEADSHOT_UVRECT[0] : (mModelId == "B" ? HEADSHOT_UVRECT[1] : HEADSHOT_UVRECT[2]);
		}

		image.onCombine = delegate(Texture2D combinedTexture, bool isFinal)
		{
			OnCombineAvatar(image, combinedTexture, isFinal);
		};
		SingletonMonoBehaviour<DynamicTextureCombiner>.Instance.CombineTextures(textureNames, back, image.onCombine, uvRect);
	}

	/// <summary>
	/// Takes each texture the combiner hands over (the placeholder, then the finished picture) in
	/// place of the one before, which it destroys, and passes it on.
	/// </summary>
	private void OnCombineAvatar(AvatarImage image, Texture2D combinedTexture, bool isFinal)
	{
		if (isFinal)
		{
			image.onCombine = null;
		}
		if (combinedTexture == null)
		{
			return;
		}

		if (image.kind == AvatarKind.Thumbnail)
		{
			combinedTexture = Shrink(combinedTexture, THUMBNAIL_DIVISOR);
		}

		if (image.texture != null && image.texture != combinedTexture)
		{
			UnityEngine.Object.Destroy(image.texture);
		}
		image.texture = combinedTexture;
		RaiseAvatarUpdate(image);
	}

	private void RaiseAvatarUpdate(AvatarImage image)
	{
		switch (image.kind)
		{
		case AvatarKind.Full:
			if (OnUpdateAvatarFull != null)
			{
				OnUpdateAvatarFull(this, image.texture);
			}
			break;

		case AvatarKind.Headshot:
			if (OnUpdateAvatarHeadshot != null)
			{
				OnUpdateAvatarHeadshot(this, image.texture);
			}
			break;

		case AvatarKind.Thumbnail:
			if (OnUpdateAvatarThumbnail != null)
			{
				OnUpdateAvatarThumbnail(this, image.texture);
			}
			break;
		}
	}

	/// <summary>
	/// A copy divisor times smaller each way, taking every divisor-th pixel; the source is
	/// destroyed.
	/// </summary>
	private static Texture2D Shrink(Texture2D source, int divisor)
	{
		int width = Mathf.Max(source.width / divisor, 1);
		int height = Mathf.Max(source.height / divisor, 1);
		Color[] sourcePixels = source.GetPixels();
		Color[] pixels = new Color[width * height];
		for (int y = 0; y < height; ++y)
		{
			for (int x = 0; x < width; ++x)
			{
				pixels[y * width + x] = sourcePixels[y * divisor * source.width + x * divisor];
			}
		}

		Texture2D shrunk = new Texture2D(width, height, TextureFormat.ARGB32, false);
		shrunk.SetPixels(pixels);
		shrunk.Apply(false);
		UnityEngine.Object.Destroy(source);
		return shrunk;
	}

	private static float TimeLeft(float timer, float readAt)
	{
		if (timer < 0.0f)
		{
			return timer;
		}
		return Mathf.Max(timer - (Time.realtimeSinceStartup - readAt), 0.0f);
	}

	private static float Fraction(int value, int max)
	{
		return max > 0 ? (float)value / max : 0.0f;
	}

	#endregion

	#region properties

	public int Id { get { return mId; } }

	/// <summary>
	/// The user id of an agent's player, as the agent list names it.
	/// </summary>
	public int AgentUserId { get { return mAgentUserId; } }
	public string Name { get { return mName; } }
	public int Level { get { return mLevel; } }

	/// <summary>
	/// The base model, "A", "B" or "C"; empty until the player has chosen one.
	/// </summary>
	public string ModelId { get { return mModelId; } }
	public string Bio { get { return mBio; } }

	/// <summary>
	/// Null until a reply gives one.
	/// </summary>
	public string InviteCode { get { return mInviteCode; } }

	/// <summary>
	/// Negative when the player cannot be hired.
	/// </summary>
	public int HiringCost { get { return mHiringCost; } }
	public bool isOnline { get { return mIsOnline; } }
	public FactionType Faction { get { return mFaction; } }
	public PlayerGender Gender { get { return mGender; } }

	/// <summary>
	/// Null when the player wears no title.
	/// </summary>
	public TitleModel Title { get { return mTitle; } }

	/// <summary>
	/// Null when the player belongs to no haven.
	/// </summary>
	public HavenModel Haven { get { return mHaven; } }

	public int Cash { get { return mCash; } }
	public int Aethyr { get { return mAethyr; } }
	public int Credits { get { return mCredits; } }
	public int ChatTokens { get { return mChatTokens; } }
	public int Exp { get { return mExp; } }
	public int ExpMax { get { return mExpMax; } }

	/// <summary>
	/// Set by a hunt to the health the player finished with.
	/// </summary>
	public int Health
	{
		get { return mHealth; }
		set { mHealth = value; }
	}
	public int HealthMax { get { return mHealthMax; } }
	public int Energy { get { return mEnergy; } }
	public int EnergyMax { get { return mEnergyMax; } }
	public int Stamina { get { return mStamina; } }
	public int StaminaMax { get { return mStaminaMax; } }

	/// <summary>
	/// Seconds left to the next point of health, energy or stamina, counting down from the last
	/// reply and stopping at 0; negative when no recharge is under way.
	/// </summary>
	public float HealthTimer { get { return TimeLeft(mHealthTimer, mHealthTimerReadAt); } }
	public float EnergyTimer { get { return TimeLeft(mEnergyTimer, mEnergyTimerReadAt); } }
	public float StaminaTimer { get { return TimeLeft(mStaminaTimer, mStaminaTimerReadAt); } }

	/// <summary>
	/// Each value over its maximum, from 0 to 1; 0 while the maximum is unknown.
	/// </summary>
	public float PercentageHealth { get { return Fraction(mHealth, mHealthMax); } }
	public float PercentageEnergy { get { return Fraction(mEnergy, mEnergyMax); } }
	public float PercentageStamina { get { return Fraction(mStamina, mStaminaMax); } }
	public float PercentageXP { get { return Fraction(mExp, mExpMax); } }

	public int BattlesTotal { get { return mBattlesTotal; } }
	public int BattlesWon { get { return mBattlesWon; } }
	public int BoardsCleared { get { return mBoardsCleared; } }
	public int RiftsClosed { get { return mRiftsClosed; } }
	public int CvcRating { get { return mCvcRating; } }
	public int Fame { get { return mFame; } }
	public int Income { get { return mIncome; } }
	public int NumFriends { get { return mNumFriends; } }

	/// <summary>
	/// Fiends killed, read from "total_fiend_kills"; the property keeps the callers'
	/// spelling.
	/// </summary>
	public int TotalFriendKills { get { return mTotalFiendKills; } }

	public BetterList<BuffModel> Buffs { get { return mBuffs; } }
	public BetterList<PlayerModel> Friends { get { return mFriends; } }

	/// <summary>
	/// Keyed by skill name: "hunt", "rift", "duel", "heal", "lead", "leader", "life" (the player's
	/// own level and XP), "energy", "stamina".
	/// </summary>
	public Dictionary<string, PlayerSkillModel> Skills { get { return mSkills; } }

	/// <summary>
	/// Keyed by item id.
	/// </summary>
	public Dictionary<string, InventoryWeaponModel> WeaponInventory { get { return mWeaponInventory; } }
	public Dictionary<string, InventoryArmourModel> ArmourInventory { get { return mArmourInventory; } }
	public Dictionary<string, InventoryTacticalItemModel> TacticalInventory { get { return mTacticalInventory; } }

	/// <summary>
	/// What the player wears, and everything the player owns.
	/// </summary>
	public AvatarClothingSet WornClothing { get { return mWornClothing; } }
	public AvatarClothingSet Wardrobe { get { return mWardrobe; } }

	public string BaseModelImageName
	{
		get
		{
			string front = string.Empty;
			string back = string.Empty;
			SetBaseImages(mModelId, ref front, ref back);
			return front;
		}
	}

	public string SilhouetteImageName
	{
		get
		{
			string front = string.Empty;
			string back = string.Empty;
			SetBaseImages(mModelId, ref front, ref back);
			return back;
		}
	}

	#endregion
}
