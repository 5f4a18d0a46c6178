/*
 * Keeps the game's data tables (localization, items, monsters, equipment and the rest) in memory
 * and in step with the server. Start fills them from a bundled text resource, then from
 * PlayerPrefs if the stored copy carries a later epoch, and then marks the data ready. Later table
 * checks send the loaded epoch to the server. The response handler merges whatever tables come
 * back, saves the changed ones with the new epoch, and checks again if the server epoch moved on
 * in the meantime. GameDataReady stays false while a check started through
 * ReadyForCheckTableVersion is still waiting for a successful response.
 */
using UnityEngine;
using System;
using Ionic.Zlib;

public class GameDataManager : SingletonMonoBehaviour<GameDataManager>
{
   #region Private Constants

   /// <summary>
   /// Each table's PlayerPrefs key is this prefix plus the table name, e.g.
   /// "GameDataDict_ItemDict". The load, delete and save paths all build keys this way, so their
   /// name strings must match.
   /// </summary>
   private const string  PREFS_DICT_PREFIX   = "GameDataDict_";

   #endregion
   #region Private Attributes

   /// <summary>
   /// Set only at the end of Start. Until then CheckTableVersion sends nothing and GameDataReady
   /// reads false.
   /// </summary>
   private bool  mGameDataManagerStarted = false;
   /// <summary>
   /// One half of GameDataReady. It is cleared when ReadyForCheckTableVersion is set true, and set
   /// again when a check is skipped or a check response succeeds.
   /// </summary>
   private bool  mGameDataReady          = false;
   /// <summary>
   /// Gate for sending table checks, set through ReadyForCheckTableVersion. While it is false,
   /// CheckTableVersion only marks the data ready.
   /// </summary>
   private bool  mReadyForCTV            = false;

   /// <summary>
   /// Latest server epoch passed to CheckSystemEpoch. Each sent check records it as
   /// mRequestedEpoch, and the handler compares it with mCurrentEpoch to decide whether to check
   /// again.
   /// </summary>
   private DateTime  mSystemEpoch  = DateTime.MinValue;
   /// <summary>
   /// Server version that was known when the last table check was sent.
   /// </summary>
   private DateTime  mRequestedEpoch = DateTime.MinValue;
   /// <summary>
   /// Epoch of the tables now in memory. It starts as the bundled system_epoch, is replaced by the
   /// stored PlayerPrefs epoch when that is later, and is raised by successful checks. It is sent
   /// as client_epoch and saved as GameDataEpoch.
   /// </summary>
   private DateTime  mCurrentEpoch = DateTime.MinValue;

   /// <summary>
   /// Every table field below appears under the same name string in SerializeDicts,
   /// SerializeDictsFromPrefs, the delete list, SerializeDictsToPrefs and an accessor. A table
   /// added to only some of these would not load, save or clear with the others. The fields are
   /// never reassigned, so the accessors always hand out these same instances.
   /// </summary>
   private LocalizationDict      mLocalizationDict      = new LocalizationDict();      
   private TutorialDict          mTutorialDict          = new TutorialDict();          
   private GameParameterDict     mGameParameterDict     = new GameParameterDict();     
   private LocationCategoryDict  mLocationCategoryDict  = new LocationCategoryDict();  
   private BuildingDict          mBuildingDict          = new BuildingDict();          
   private DecorDict             mDecorDict             = new DecorDict();             
   private MonsterDict           mMonsterDict           = new MonsterDict();           
   private ItemDict              mItemDict              = new ItemDict();              
   private AvatarCategoryDict    mAvatarCategoryDict    = new AvatarCategoryDict();    
   private AvatarPlacementDict   mAvatarPlacementDict   = new AvatarPlacementDict();   
   private AvatarClothingDict    mAvatarClothingDict    = new AvatarClothingDict();    
   private SkillLevellingDict    mSkillLevellingDict    = new SkillLevellingDict();    
   private SkillsDict            mSkillsDict            = new SkillsDict();            
   private HavenRoleDict         mHavenRoleDict         = new HavenRoleDict();         
   private EquipmentAttributeDict  mEquipmentAttributeDict  = new EquipmentAttributeDict();  
   private EquipmentDict         mEquipmentDict         = new EquipmentDict();         
   private EquipmentLevellingDict  mEquipmentLevellingDict  = new EquipmentLevellingDict();  
   private FactionDict           mFactionDict           = new FactionDict();           
   private ChatTokenPackageDict  mChatTokenPackageDict  = new ChatTokenPackageDict();  
   private CurrencyPurchaseDict  mCurrencyPurchaseDict  = new CurrencyPurchaseDict();  
   private MessageTypeDict       mMessageTypeDict       = new MessageTypeDict();     
   private TitleDict             mTitleDict             = new TitleDict();     
   private ItemLimitUpgradeDict  mItemLimitUpgradeDict  = new ItemLimitUpgradeDict();     
   
   #endregion
   #region MonoBehaviour Functions
   
   protected override void Start()
   {
      base.Start();

      // Order matters: the bundled load sets mCurrentEpoch, and the PlayerPrefs step compares its
      // stored epoch against that value.
      LoadBundledGameData();
      SerializeDictsFromPrefs();
      
      // mGameDataManagerStarted is still false here, so this call takes the else branch and only
      // sets mGameDataReady. No request is sent from Start, and the data counts as ready once the
      // next line sets the started flag.
      CheckTableVersion();

      mGameDataManagerStarted = true;
   }

   protected override void Init()
   {
      // Registers CheckTableVersionHandler for responses to the call that CheckTableVersion sends.
      // That handler is the only place server tables are merged.
      SingletonMonoBehaviour<WebServiceManager>.Instance.AddResponseHandler(CheckTableVersionHandler, 
                                           "Gameplay", "CheckTableVersion");
   }

   /// <summary>
   /// Unity calls this with false when the app resumes. A check is then attempted, subject to the
   /// same gates as any other.
   /// </summary>
   void OnApplicationPause(bool paused)
   {
      // resuming from sleep
      if (!paused)
         CheckTableVersion();
   }

   #endregion
   #region Public Functions

   /// <summary>
   /// Example: with tables loaded at epoch 10 and a last seen epoch of 10, a call with 11 starts a
   /// check. A call with 11 while a setter-started check is pending only records the value; the
   /// handler's final comparison picks it up when that check returns. The epoch is stored even when
   /// it is older than the previous one.
   /// </summary>
   public void CheckSystemEpoch(DateTime systemEpoch)
   {
      if (GameDataReady && systemEpoch > mSystemEpoch && systemEpoch > mCurrentEpoch)
      {
         Debug.Log(this + "> New dictionaries available.");
         CheckTableVersion();
      }
      
      mSystemEpoch = systemEpoch;
   }

   #endregion
   #region Private Functions

   /// <summary>
   /// Applies each table found by name under response. A missing sub-response leaves that table as
   /// it was, so a partial response updates only the tables it carries. dirtyPrefs is assigned
   /// after each SerializeFrom, so the caller's value decides whether SerializeDictsToPrefs writes
   /// that table.
   /// </summary>
   private void SerializeDicts(WebServiceResponseModel response, DateTime timestamp, bool dirtyPrefs = true)
   {
      WebServiceResponseModel responseLocalizationDict = response.GetSubResponse("LocalizationDict");
      if (responseLocalizationDict != null) 
      {
         mLocalizationDict.SerializeFrom(responseLocalizationDict, timestamp);
         mLocalizationDict.DirtyPrefs = dirtyPrefs;
      }

      WebServiceResponseModel responseTutorialDict = response.GetSubResponse("TutorialDict");
      if (responseTutorialDict != null)
      {
         mTutorialDict.SerializeFrom(responseTutorialDict, timestamp);
         mTutorialDict.DirtyPrefs = dirtyPrefs;
      }

      WebServiceResponseModel responseGameParameterDict = response.GetSubResponse("GameParameterDict");
      if (responseGameParameterDict != null)
      {
         mGameParameterDict.SerializeFrom(responseGameParameterDict, timestamp);
         mGameParameterDict.DirtyPrefs = dirtyPrefs;
      }
      
      WebServiceResponseModel responseLocationCategoryDict = response.GetSubResponse("LocationCategoryDict");
      if (responseLocationCategoryDict != null) 
      {
         mLocationCategoryDict.SerializeFrom(responseLocationCategoryDict, timestamp);
         mLocationCategoryDict.DirtyPrefs = dirtyPrefs;
      }

      WebServiceResponseModel responseBuildingDict = response.GetSubResponse("BuildingDict");
      if (responseBuildingDict != null)
      {
         mBuildingDict.SerializeFrom(responseBuildingDict, timestamp);
         mBuildingDict.DirtyPrefs = dirtyPrefs;
      }
      
      WebServiceResponseModel responseDecorDict = response.GetSubResponse("DecorDict");
      if (responseDecorDict != null) 
      {
         mDecorDict.SerializeFrom(responseDecorDict, timestamp);
         mDecorDict.DirtyPrefs = dirtyPrefs;
      }

      WebServiceResponseModel responseMonsterDict = response.GetSubResponse("MonsterDict");
      if (responseMonsterDict != null) 
      {
         mMonsterDict.SerializeFrom(responseMonsterDict, timestamp);
         mMonsterDict.DirtyPrefs = dirtyPrefs;
      }

      WebServiceResponseModel responseItemDict = response.GetSubResponse("ItemDict");
      if (responseItemDict != null)
      {
         mItemDict.SerializeFrom(responseItemDict, timestamp);
         mItemDict.DirtyPrefs = dirtyPrefs;
      }
      
      WebServiceResponseModel responseAvatarCategoryDict = response.GetSubResponse("AvatarCategoryDict");
      if (responseAvatarCategoryDict != null) 
      {
         mAvatarCategoryDict.SerializeFrom(responseAvatarCategoryDict, timestamp);
         mAvatarCategoryDict.DirtyPrefs = dirtyPrefs;
      }
      
      WebServiceResponseModel responseAvatarPlacementDict = response.GetSubResponse("AvatarPlacementDict");
      if (responseAvatarPlacementDict != null) 
      {
         mAvatarPlacementDict.SerializeFrom(responseAvatarPlacementDict, timestamp);
         mAvatarPlacementDict.DirtyPrefs = dirtyPrefs;
      }
      
      WebServiceResponseModel responseAvatarClothingDict = response.GetSubResponse("AvatarClothingDict");
      if (responseAvatarClothingDict != null) 
      {
         mAvatarClothingDict.SerializeFrom(responseAvatarClothingDict, timestamp);
         mAvatarClothingDict.DirtyPrefs = dirtyPrefs;
      }
      
      WebServiceResponseModel responseSkillLevellingDict = response.GetSubResponse("SkillLevellingDict");
      if (responseSkillLevellingDict != null)
      {
         mSkillLevellingDict.SerializeFrom(responseSkillLevellingDict, timestamp);
         mSkillLevellingDict.DirtyPrefs = dirtyPrefs;
      }

      WebServiceResponseModel responseSkillsDict = response.GetSubResponse("SkillsDict");
      if (responseSkillsDict != null)
      {
         mSkillsDict.SerializeFrom(responseSkillsDict, timestamp);
         mSkillsDict.DirtyPrefs = dirtyPrefs;
      }

      WebServiceResponseModel responseHavenRoleDict = response.GetSubResponse("HavenRoleDict");
      if (responseHavenRoleDict != null)
      {
         mHavenRoleDict.SerializeFrom(responseHavenRoleDict, timestamp);
         mHavenRoleDict.DirtyPrefs = dirtyPrefs;
      }

      WebServiceResponseModel responseEquipmentAttributeDict = response.GetSubResponse("EquipmentAttributeDict");
      if (responseEquipmentAttributeDict != null)
      {
         mEquipmentAttributeDict.SerializeFrom(responseEquipmentAttributeDict, timestamp);
         mEquipmentAttributeDict.DirtyPrefs = dirtyPrefs;
      }
      
      WebServiceResponseModel responseEquipmentDict = response.GetSubResponse("EquipmentDict");
      if (responseEquipmentDict != null)
      {
         mEquipmentDict.SerializeFrom(responseEquipmentDict, timestamp);
         mEquipmentDict.DirtyPrefs = dirtyPrefs;
      }

      WebServiceResponseModel responseEquipmentLevellingDict = response.GetSubResponse("EquipmentLevellingDict");
      if (responseEquipmentLevellingDict != null)
      {
         mEquipmentLevellingDict.SerializeFrom(responseEquipmentLevellingDict, timestamp);
         mEquipmentLevellingDict.DirtyPrefs = dirtyPrefs;
      }

      WebServiceResponseModel responseFactionDict = response.GetSubResponse("FactionDict");
      if (responseFactionDict != null)
      {
         mFactionDict.SerializeFrom(responseFactionDict, timestamp);
         mFactionDict.DirtyPrefs = dirtyPrefs;
      }

      WebServiceResponseModel responseChatTokenPackageDict = response.GetSubResponse("ChatTokenPackageDict");
      if (responseChatTokenPackageDict != null)
      {
         mChatTokenPackageDict.SerializeFrom(responseChatTokenPackageDict, timestamp);
         mChatTokenPackageDict.DirtyPrefs = dirtyPrefs;
      }
      
      WebServiceResponseModel responseCurrencyPurchaseDict = response.GetSubResponse("CurrencyPurchaseDict");
      if (responseCurrencyPurchaseDict != null)
      {
         mCurrencyPurchaseDict.SerializeFrom(responseCurrencyPurchaseDict, timestamp);
         mCurrencyPurchaseDict.DirtyPrefs = dirtyPrefs;
      }

      WebServiceResponseModel responseMessageTypeDict = response.GetSubResponse("MessageTypeDict");
      if (responseMessageTypeDict != null)
      {
         mMessageTypeDict.SerializeFrom(responseMessageTypeDict, timestamp);
         mMessageTypeDict.DirtyPrefs = dirtyPrefs;
      }

      WebServiceResponseModel responseTitleDict = response.GetSubResponse("TitleDict");
      if (responseTitleDict != null)
      {
         mTitleDict.SerializeFrom(responseTitleDict, timestamp);
         mTitleDict.DirtyPrefs = dirtyPrefs;
      }

      WebServiceResponseModel responseLimitUpgradeDict = response.GetSubResponse("ItemLimitUpgradeDict");
      if (responseLimitUpgradeDict != null)
      {
         mItemLimitUpgradeDict.SerializeFrom(responseLimitUpgradeDict, timestamp);
         mItemLimitUpgradeDict.DirtyPrefs = dirtyPrefs;
      }

   }

   private void LoadBundledGameData()
   {
      // The resource must exist as a TextAsset. Otherwise the as cast gives null and reading text
      // throws a NullReferenceException.
      TextAsset gameData = Resources.Load ("GameData") as TextAsset;

      WebServiceResponseModel tableVersions = new WebServiceResponseModel(gameData.text);
      
      if (tableVersions.HasKey("response"))
      {
         WebServiceResponseModel response = tableVersions.GetSubResponse("response");
       
         // Both keys are required. If either is missing, nothing is loaded and mCurrentEpoch stays
         // at DateTime.MinValue, so any stored PlayerPrefs epoch will win.
         if (response.HasKey("content") &&
             response.HasKey("system_epoch"))
         {
            WebServiceResponseModel content = response.GetSubResponse("content");

            // Bundled tables use the current local time as their timestamp and are marked not
            // dirty, so they are never copied into PlayerPrefs.
            SerializeDicts(content, DateTime.Now, false);

            mCurrentEpoch = response.GetDateTime("system_epoch");
         }
      }

   }

   /// <summary>
   /// Stored tables replace the bundled ones only when the stored GameDataEpoch is strictly later
   /// than the bundled epoch. Example: bundle at epoch 10 and stored epoch 12 loads the stored
   /// tables and sets the epoch to 12. A stored 10 or 8 means the bundle is at least as new, so the
   /// stored tables are deleted instead.
   /// </summary>
   private void SerializeDictsFromPrefs()
   {
      // if dictionaries exist in PlayerPrefs
      if (PlayerPrefs.HasKey("GameDataEpoch"))
      {  
         string epoch = PlayerPrefs.GetString("GameDataEpoch");
         DateTime prefsTimestamp;
         // An unparsable stored string leaves prefsTimestamp at DateTime.MinValue, which always
         // takes the delete path.
         DateTime.TryParse(epoch, out prefsTimestamp);

         // if prefs epoch is later than current epoch
         if (prefsTimestamp > mCurrentEpoch)
         {
            // deserialize into dictionaries
            
            mLocalizationDict.     SerializeFromPrefs(PREFS_DICT_PREFIX + "LocalizationDict",      DateTime.Now);
            mTutorialDict.         SerializeFromPrefs(PREFS_DICT_PREFIX + "TutorialDict",          DateTime.Now);
            mGameParameterDict.    SerializeFromPrefs(PREFS_DICT_PREFIX + "GameParameterDict",     DateTime.Now);
            mLocationCategoryDict. SerializeFromPrefs(PREFS_DICT_PREFIX + "LocationCategoryDict",  DateTime.Now);
            mBuildingDict.         SerializeFromPrefs(PREFS_DICT_PREFIX + "BuildingDict",          DateTime.Now);
            mDecorDict.            SerializeFromPrefs(PREFS_DICT_PREFIX + "DecorDict",             DateTime.Now);
            mMonsterDict.          SerializeFromPrefs(PREFS_DICT_PREFIX + "MonsterDict",           DateTime.Now);
            mItemDict.             SerializeFromPrefs(PREFS_DICT_PREFIX + "ItemDict",              DateTime.Now);
            mAvatarCategoryDict.   SerializeFromPrefs(PREFS_DICT_PREFIX + "AvatarCategoryDict",    DateTime.Now);
            mAvatarPlacementDict.  SerializeFromPrefs(PREFS_DICT_PREFIX + "AvatarPlacementDict",   DateTime.Now);
            mAvatarClothingDict.   SerializeFromPrefs(PREFS_DICT_PREFIX + "AvatarClothingDict",    DateTime.Now);
            mSkillLevellingDict.   SerializeFromPrefs(PREFS_DICT_PREFIX + "SkillLevellingDict",    DateTime.Now);
            mSkillsDict.           SerializeFromPrefs(PREFS_DICT_PREFIX + "SkillsDict",            DateTime.Now);
            mHavenRoleDict.        SerializeFromPrefs(PREFS_DICT_PREFIX + "HavenRoleDict",         DateTime.Now);	
            mEquipmentAttributeDict.  SerializeFromPrefs(PREFS_DICT_PREFIX + "EquipmentAttributeDict",   DateTime.Now);	
            mEquipmentDict.        SerializeFromPrefs(PREFS_DICT_PREFIX + "EquipmentDict",         DateTime.Now);
            mEquipmentLevellingDict.  SerializeFromPrefs(PREFS_DICT_PREFIX + "EquipmentLevellingDict",   DateTime.Now);
            mFactionDict.          SerializeFromPrefs(PREFS_DICT_PREFIX + "FactionDict",           DateTime.Now);
            mChatTokenPackageDict. SerializeFromPrefs(PREFS_DICT_PREFIX + "ChatTokenPackageDict",  DateTime.Now);
            mCurrencyPurchaseDict. SerializeFromPrefs(PREFS_DICT_PREFIX + "CurrencyPurchaseDict",  DateTime.Now);
            mMessageTypeDict.      SerializeFromPrefs(PREFS_DICT_PREFIX + "MessageTypeDict",       DateTime.Now);
            mTitleDict.            SerializeFromPrefs(PREFS_DICT_PREFIX + "TitleDict",             DateTime.Now);
            mItemLimitUpgradeDict. SerializeFromPrefs(PREFS_DICT_PREFIX + "ItemLimitUpgradeDict",  DateTime.Now);

            // From here on the stored epoch is what the next check sends as client_epoch.
            mCurrentEpoch = prefsTimestamp;
         }
         // otherwise, delete out of date dictionaries in prefs
         else 
         {
            // Only the table keys are removed; GameDataEpoch stays. Nothing here calls
            // PlayerPrefs.Save, so the removals are written out with the next save.
            DeleteDictFromPrefs("LocalizationDict");
            DeleteDictFromPrefs("TutorialDict");
            DeleteDictFromPrefs("GameParameterDict");
            DeleteDictFromPrefs("LocationCategoryDict");
            DeleteDictFromPrefs("BuildingDict");
            DeleteDictFromPrefs("DecorDict");
            DeleteDictFromPrefs("MonsterDict");
            DeleteDictFromPrefs("ItemDict");
            DeleteDictFromPrefs("AvatarCategoryDict");
            DeleteDictFromPrefs("AvatarPlacementDict");
            DeleteDictFromPrefs("AvatarClothingDict");
            DeleteDictFromPrefs("SkillLevellingDict");
            DeleteDictFromPrefs("SkillsDict");
            DeleteDictFromPrefs("HavenRoleDict");
            DeleteDictFromPrefs("EquipmentAttributeDict");
            DeleteDictFromPrefs("EquipmentDict");
            DeleteDictFromPrefs("EquipmentLevellingDict");
            DeleteDictFromPrefs("FactionDict");
            DeleteDictFromPrefs("ChatTokenPackageDict");
            DeleteDictFromPrefs("CurrencyPurchaseDict");
            DeleteDictFromPrefs("MessageTypeDict");
            DeleteDictFromPrefs("TitleDict");
            DeleteDictFromPrefs("ItemLimitUpgradeDict");
         }
      }
   }

   /// <summary>
   /// Removes one stored table by its prefixed key; an absent key is skipped.
   /// </summary>
   private void DeleteDictFromPrefs(string dictName)
   {
      if (PlayerPrefs.HasKey(PREFS_DICT_PREFIX + dictName))
         PlayerPrefs.DeleteKey(PREFS_DICT_PREFIX + dictName);
   }

   private void SerializeDictsToPrefs()
   {
      WebServiceResponseModel response = new WebServiceResponseModel();
      
      // Only tables whose DirtyPrefs is set are written. Others keep whatever PlayerPrefs already
      // holds for them.
      CheckDirtyAndSerializeDictToPrefs("LocalizationDict",      mLocalizationDict);
      CheckDirtyAndSerializeDictToPrefs("TutorialDict",          mTutorialDict);
      CheckDirtyAndSerializeDictToPrefs("GameParameterDict",     mGameParameterDict);
      CheckDirtyAndSerializeDictToPrefs("LocationCategoryDict",  mLocationCategoryDict);
      CheckDirtyAndSerializeDictToPrefs("BuildingDict",          mBuildingDict);
      CheckDirtyAndSerializeDictToPrefs("DecorDict",             mDecorDict);
      CheckDirtyAndSerializeDictToPrefs("MonsterDict",           mMonsterDict);
      CheckDirtyAndSerializeDictToPrefs("ItemDict",              mItemDict);
      CheckDirtyAndSerializeDictToPrefs("AvatarCategoryDict",    mAvatarCategoryDict);
      CheckDirtyAndSerializeDictToPrefs("AvatarPlacementDict",   mAvatarPlacementDict);
      CheckDirtyAndSerializeDictToPrefs("AvatarClothingDict",    mAvatarClothingDict);
      CheckDirtyAndSerializeDictToPrefs("SkillLevellingDict",    mSkillLevellingDict);
      CheckDirtyAndSerializeDictToPrefs("SkillsDict",            mSkillsDict);
      CheckDirtyAndSerializeDictToPrefs("HavenRoleDict",         mHavenRoleDict);
      CheckDirtyAndSerializeDictToPrefs("EquipmentAttributeDict",   mEquipmentAttributeDict);
      CheckDirtyAndSerializeDictToPrefs("EquipmentDict",         mEquipmentDict);
      CheckDirtyAndSerializeDictToPrefs("EquipmentLevellingDict",   mEquipmentLevellingDict);
      CheckDirtyAndSerializeDictToPrefs("FactionDict",           mFactionDict);
      CheckDirtyAndSerializeDictToPrefs("ChatTokenPackageDict",  mChatTokenPackageDict);
      CheckDirtyAndSerializeDictToPrefs("CurrencyPurchaseDict",  mCurrencyPurchaseDict);
      CheckDirtyAndSerializeDictToPrefs("MessageTypeDict",       mMessageTypeDict);
      CheckDirtyAndSerializeDictToPrefs("TitleDict",             mTitleDict);
      CheckDirtyAndSerializeDictToPrefs("ItemLimitUpgradeDict",  mItemLimitUpgradeDict);

      // DateTime.ToString() uses the current culture's format, and SerializeDictsFromPrefs reads
      // it back with the equally culture-dependent DateTime.TryParse.
      PlayerPrefs.SetString("GameDataEpoch", mCurrentEpoch.ToString());

      // Flushes the table strings and the epoch written above to disk in one save.
      PlayerPrefs.Save();
   }

   /// <summary>
   /// Stores the table's SerializeTo output as a string under the prefixed name.
   /// SerializeDictsFromPrefs reads that same key back.
   /// </summary>
   private void CheckDirtyAndSerializeDictToPrefs(string dictName, BaseResponse dict)
   {
      if (dict.DirtyPrefs)
      {
         WebServiceResponseModel dictResponse = dict.SerializeTo();
         string dictSerialized = dictResponse.ToString();
         
         PlayerPrefs.SetString(PREFS_DICT_PREFIX + dictName, dictSerialized);
      }
   }
   
   #endregion

   #region Accessor Methods

   public bool GameDataReady {
      // True only after Start has finished, and while no check begun through
      // ReadyForCheckTableVersion is still without a successful response.
      get { return (mGameDataReady && mGameDataManagerStarted); }
   }

   public LocalizationDict LocalizationDict {
      get { return mLocalizationDict; }
   }

   public TutorialDict TutorialDict {
      get { return mTutorialDict; }
   }

   public GameParameterDict GameParameterDict {
      get { return mGameParameterDict; }
   }

   public BuildingDict BuildingDict {
      get { return mBuildingDict; }
   }
   
   public DecorDict DecorDict {
      get { return mDecorDict; }
   }

   public MonsterDict MonsterDict {
      get { return mMonsterDict; }
   }
   
   public ItemDict ItemDict {
      get { return mItemDict; }
   }
   
   public AvatarCategoryDict AvatarCategoryDict {
      get { return mAvatarCategoryDict; }
   }

   public AvatarPlacementDict AvatarPlacementDict {
      get { return mAvatarPlacementDict; }
   }

   public AvatarClothingDict AvatarClothingDict {
      get { return mAvatarClothingDict; }
   }
   
   public SkillLevellingDict SkillLevellingDict {
      get { return mSkillLevellingDict; }
   }
   
   public SkillsDict SkillsDict {
      get { return mSkillsDict; }
   }

   public HavenRoleDict HavenRoleDict {
      get { return mHavenRoleDict; }
   }
   
   public EquipmentAttributeDict EquipmentAttributeDict {
      get { return mEquipmentAttributeDict; }
   }
  
   public EquipmentDict EquipmentDict {
      get { return mEquipmentDict; }
   }

   public EquipmentLevellingDict EquipmentLevellingDict {
      get { return mEquipmentLevellingDict; }
   }

   public FactionDict FactionDict {
      get { return mFactionDict; }
   }

   public ChatTokenPackageDict ChatTokenPackageDict {
      get { return mChatTokenPackageDict; }
   }
   
   public CurrencyPurchaseDict CurrencyPurchaseDict {
      get { return mCurrencyPurchaseDict; }
   }

   public LocationCategoryDict LocationCategoryDict {
      get { return mLocationCategoryDict; }
   }
   
   public MessageTypeDict MessageTypeDict {
      get { return mMessageTypeDict; }
   }

   public TitleDict TitleDict {
      get { return mTitleDict; }
   }

   public ItemLimitUpgradeDict ItemLimitUpgradeDict {
      get { return mItemLimitUpgradeDict; }
   }

   public bool ReadyForCheckTableVersion {
      get { return mReadyForCTV; }
      // Setting true clears readiness and starts a check. After Start that sends a request, and
      // readiness returns only when the handler succeeds. Before Start the check takes its else
      // branch and readiness comes back at once. Setting false only stops later checks and leaves
      // readiness unchanged.
      set
      {
         mReadyForCTV = value;
         if (mReadyForCTV)
         {
            mGameDataReady = false;
            CheckTableVersion();
         }
      }
   }

   /// <summary>
   /// Sends the loaded epoch in UTC as "yyyy-MM-dd HH:mm:ss". It does not clear mGameDataReady
   /// itself, so checks from resume or CheckSystemEpoch leave the current tables usable while they
   /// run.
   /// </summary>
   public void CheckTableVersion()
   {
      if (mReadyForCTV && mGameDataManagerStarted)
      {
         // Recorded before sending, so the handler adopts the server epoch as it stood at request
         // time even if CheckSystemEpoch changes mSystemEpoch meanwhile.
         mRequestedEpoch = mSystemEpoch;
         SingletonMonoBehaviour<WebServiceManager>.Instance.CallWebService("Gameplay", "CheckTableVersion", false, false, true,
                                          "client_epoch", mCurrentEpoch.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));
      }
      else
      {
         // With either gate closed, no request is made and the tables already loaded are declared
         // ready.
         mGameDataReady = true;
      }
   }

   /// <summary>
   /// On failure nothing changes: no tables are merged, mCurrentEpoch stays, and mGameDataReady
   /// keeps its value. A check started through ReadyForCheckTableVersion therefore leaves the data
   /// not ready until a later check skips or succeeds.
   /// </summary>
   private void CheckTableVersionHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
   {
      if (success)
      {
         // The loaded epoch becomes the server epoch known when the check was sent, not a value
         // read from the response. It never moves backwards.
         if (mRequestedEpoch > mCurrentEpoch)
            mCurrentEpoch = mRequestedEpoch;
         
         // Merged tables are marked dirty so the save below writes them. The epoch is raised first
         // so it is saved alongside them.
         SerializeDicts(response, timestamp);

         SerializeDictsToPrefs();

         mGameDataReady = true;

         // Example: a check sent at server epoch 10 sets mCurrentEpoch to 10. If CheckSystemEpoch
         // recorded 11 while it ran, 11 > 10 and another check starts at once.
         if (mSystemEpoch > mCurrentEpoch)
            CheckTableVersion();
      }
   }

   #endregion
}
