/*
 * Keeps the player's coordinates and the current game map, and wraps the gameboard and haven
 * web-service calls. RefreshGameboard starts a location refresh and a coroutine. That coroutine
 * waits for a session, a finished location check and, when coordinates are known, venue data, then
 * sends the GetGameboard request. Init registers one handler per service and method; each handler
 * raises its matching event on success, and the gameboard handler also reports failure.
 * SerializeMap is how map data enters mCurrentMap, and it resets the rift and hunt lists.
 */
using System;
using System.Collections;
using UnityEngine;

public class LocationManager : SingletonMonoBehaviour<LocationManager>
{
    #region Enums / Delegates
    public delegate void GetGameboardDelegate(MapModel map);
    /// <summary>
    /// isNew is true when the map passed in was not the current map before the deserialization that
    /// raised the event.
    /// </summary>
    public delegate void OnCurrentMapUpdateDelegate(MapModel map, bool isNew);
    public delegate void GetGameboardFailDelegate();

    public delegate void OnHavenSearchDelegate(BetterList<HavenModel> havens);
    public delegate void OnHavenListMembersDelegate(BetterList<HavenMemberModel> members);
    public delegate void OnHavenEstablishedDelegate();
    public delegate void OnHavenJoinedDelegate();
    public delegate void OnHavenLeftDelegate();
    public delegate void OnHavenUpgradeDelegate(HavenModel haven);
    public delegate void OnGetHavenInfoDelegate(HavenModel haven);

    /// <summary>
    /// Raised by SerializeMap only when the deserialized map is the current map once the call has
    /// run.
    /// </summary>
    public event OnCurrentMapUpdateDelegate OnCurrentMapUpdate;
    /// <summary>
    /// Raised with whatever mCurrentMap holds when the GetGameboard response is handled; see
    /// GetGameboardHandler.
    /// </summary>
    public event GetGameboardDelegate OnGetGameboard;
    public event GetGameboardFailDelegate OnGetGameboardFail;
    public event OnGetHavenInfoDelegate OnGetHavenInfo;
    public event OnHavenSearchDelegate OnHavenSearch;
    public event OnHavenListMembersDelegate OnHavenListMembers;
    public event OnHavenEstablishedDelegate OnHavenEstablished;
    public event OnHavenJoinedDelegate OnHavenJoined;
    public event OnHavenLeftDelegate OnHavenLeft;
    public event OnHavenUpgradeDelegate OnHavenUpgrade;
    #endregion

    #region Fields
    private MapModel mCurrentMap;
    /// <summary>
    /// Fixed default coordinates, used until a location check completes. A failed or disabled check
    /// replaces them with 0,0, and a tutorial run never starts a check, so there they keep their
    /// last values.
    /// </summary>
    private float mLatitude = 37.7856f;
    private float mLongitude = -122.4064f;
    /// <summary>
    /// False while a location check is pending; outside the tutorial, CallGetGameboard polls it
    /// every frame before sending its request.
    /// </summary>
    private bool mLocationReady = false;

    /// <summary>
    /// Rift activities for the map last passed through SerializeMap; emptied at the start of every
    /// SerializeMap call and filled through AddMapRift.
    /// </summary>
    private BetterList<SlotActivityModel> mMapRifts = new BetterList<SlotActivityModel>();

    /// <summary>
    /// Hunt counterpart of mMapRifts, emptied at the same point and filled through AddMapHunt.
    /// </summary>
    private BetterList<SlotActivityModel> mMapHunts = new BetterList<SlotActivityModel>();

    /// <summary>
    /// The position of the current map.
    /// </summary>
    private Vector3 mCurrentMapPosition = DDMapBoard.DEFAULT_MAP_POSITION;

    /// <summary>
    /// The position of the player on the current map.
    /// </summary>
    private Vector3 mCurrentPlayerPosition = DDMapBoard.DEFAULT_PLAYER_POSITION;

    /// <summary>
    /// The scale of the player on the current map.
    /// </summary>
    private Vector3 mCurrentPlayerScale = DDMapBoard.DEFAULT_PLAYER_SCALE;

    #endregion

    #region Property Accessors
    /// <summary>
    /// Gets the current map.
    /// </summary>
    /// <value>The current map.</value>
    public MapModel CurrentMap
    {
        get { return mCurrentMap; }
    }

    /// <summary>
    /// Gets / sets the current map position.
    /// </summary>
    /// <value>The current map position.</value>
    public Vector3 CurrentMapPosition
    {
        get { return mCurrentMapPosition; }
        set { mCurrentMapPosition = value; }
    }

    /// <summary>
    /// Gets / sets the current player position.
    /// </summary>
    /// <value>The current player position.</value>
    public Vector3 CurrentPlayerPosition
    {
        get { return mCurrentPlayerPosition; }
        set { mCurrentPlayerPosition = value; }
    }

    /// <summary>
    /// Gets / sets the current player scale.
    /// </summary>
    /// <value>The current player scale.</value>
    public Vector3 CurrentPlayerScale
    {
        get { return mCurrentPlayerScale; }
        set { mCurrentPlayerScale = value; }
    }

    /// <summary>
    /// Gets whether the location services are ready.
    /// </summary>
    /// <value><c>true</c> if location services are ready; otherwise, <c>false</c>.</value>
    public bool LocationReady
    {
        get { return mLocationReady; }
    }

    /// <summary>
    /// Gets the latitude of the location.
    /// </summary>
    /// <value>The latitude.</value>
    public float Latitude
    {
        get { return mLatitude; }
    }

    /// <summary>
    /// Gets the longitude of the location.
    /// </summary>
    /// <value>The longitude.</value>
    public float Longitude
    {
        get { return mLongitude; }
    }
    #endregion

    #region Unity Callbacks
    protected override void Start()
    {
        base.Start();
    }
    #endregion

    #region SingletonMonoBehaviour

    /// <summary>
    /// Each pair of names matches the service and method passed to CallWebService below, so
    /// responses to those calls reach the handler beside them. No handler is registered here for
    /// Gameplay/ActivityResponse.
    /// </summary>
    protected override void Init()
    {
        WebServiceManager.Instance.AddResponseHandler(GetGameboardHandler, "Gameboard", "GetGameboard");
        WebServiceManager.Instance.AddResponseHandler(GetHavenInfoHandler, "Haven", "GetInfo");
        WebServiceManager.Instance.AddResponseHandler(SearchHavenHandler, "Haven", "FindNearby");
        WebServiceManager.Instance.AddResponseHandler(ListHavenMembersHandler, "Haven", "ListMembers");
        WebServiceManager.Instance.AddResponseHandler(EstablishHavenHandler, "Location", "EstablishHaven");
        WebServiceManager.Instance.AddResponseHandler(JoinHavenHandler, "Player", "JoinHaven");
        WebServiceManager.Instance.AddResponseHandler(LeaveHavenHandler, "Player", "LeaveHaven");
        WebServiceManager.Instance.AddResponseHandler(UpgradeHavenHandler, "Haven", "Improve");
    }
    #endregion

    #region Location

    /// <summary>
    /// Order matters: RefreshLocation clears mLocationReady before the coroutine starts polling it,
    /// so the gameboard request waits for fresh coordinates rather than using stale ones. Venue
    /// fetching is skipped in the tutorial.
    /// </summary>
    public void RefreshGameboard(bool showLoadingOverlay = true, bool force = false)
    {
        RefreshLocation();
        if (!TutorialManager.Instance.InTutorial)
        {
            FoursquareManager.Instance.GetFoursquareVenues();
        }
        StartCoroutine(CallGetGameboard(showLoadingOverlay, force));
    }

    private IEnumerator CallGetGameboard(bool showLoadingOverlay, bool force)
    {
        // In the tutorial no location check runs, so mLocationReady never turns true; skipping
        // every wait here is what lets the request go out at all.
        if (!TutorialManager.Instance.InTutorial)
        {
            while (SessionManager.Instance.CurrentSession == null)
            {
                yield return new WaitForEndOfFrame();
            }

            while (!mLocationReady)
            {
                yield return new WaitForEndOfFrame();
            }

            // Coordinates of exactly 0,0 mark a failed or disabled check, so venue data is not
            // waited for. GetGameboard then omits foursquare_data if FSVenueData is null.
            if (mLatitude != 0f || mLongitude != 0f)
            {
                while (FoursquareManager.Instance.State == FoursquareManager.FSDataState.Initializing)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        GetGameboard(showLoadingOverlay, force);
    }

    public void RefreshLocation()
    {
        // Cleared even in the tutorial, where no check is started to set it back.
        mLocationReady = false;

		if (!TutorialManager.Instance.InTutorial)
		{
			StartCoroutine(CheckLocationServices());
		}
    }

    IEnumerator CheckLocationServices()
    {
        if (Input.location.isEnabledByUser)
        {
            Input.location.Start();

            // Polls once per second for up to 15 seconds. If the service is still initializing
            // after that, the Running check below fails and the coordinates fall back to 0,0.
            int maxWaitTime = 15;

            while (Input.location.status == LocationServiceStatus.Initializing && maxWaitTime > 0)
            {
                yield return new WaitForSeconds(1f);
                maxWaitTime--;
            }

            if (Input.location.status == LocationServiceStatus.Running)
            {
                mLatitude = Input.location.lastData.latitude;
                mLongitude = Input.location.lastData.longitude;
            }
            else
            {
                mLatitude = 0f;
                mLongitude = 0f;
            }

            // The service is stopped after a single reading, so each refresh takes a new fix
            // instead of tracking continuously.
            Input.location.Stop();
        }
        else
        {
            mLatitude = 0f;
            mLongitude = 0f;
        }

        yield return new WaitForEndOfFrame();
        // Set only after the coordinates are written and one end-of-frame has passed, so pollers
        // never see ready with half-updated values.
        mLocationReady = true;
    }

    private void TryRefreshAgain(GenericPopup sender)
    {
        RefreshLocation();
    }
    #endregion

    #region Deserialize

    /// <summary>
    /// Deserializes a map from a server response.
    /// mCurrentMap is set to it when isCurrentMap is true or no map is current.
    /// </summary>
    /// <param name="response">Server response holding the map.</param>
    /// <param name="timestamp">Timestamp of the server response.</param>
    /// <param name="isCurrentMap">Whether the map becomes the current map.</param>
    /// <returns>The deserialized map</returns>
    public MapModel SerializeMap(WebServiceResponseModel response, DateTime timestamp, bool isCurrentMap = false)
    {
        // Runs before any check, so the rift and hunt lists are emptied even when no map is found
        // and null is returned.
        ClearMapActivities();
        MapModel newMap;

        // Without gameboard_id the response is treated as an update to the current map; if no map
        // is current, nothing is deserialized.
        if (response.HasKey("gameboard_id"))
        {
            newMap = MapModel.Get(response.GetInt("gameboard_id"));
        }
        else
        {
            newMap = mCurrentMap;
        }

        if (newMap == null)
        {
            return null;
        }

        // Computed before mCurrentMap changes. Example: current map id 5, response id 7,
        // isCurrentMap true gives flag true; map 7 becomes current and listeners get (map 7,
        // true). With isCurrentMap false, map 5 stays current and map 7 is filled in and returned,
        // but no event fires.
        bool newMapFlag = (newMap != mCurrentMap);
        newMap.SerializeFrom(response, timestamp);

        // The first map deserialized while none is current always becomes current, whatever
        // isCurrentMap says.
        if (isCurrentMap || mCurrentMap == null)
        {
            mCurrentMap = newMap;
        }
        
        if (newMap == mCurrentMap && OnCurrentMapUpdate != null)
        {
            OnCurrentMapUpdate(mCurrentMap, newMapFlag);
        }

        return newMap;
    }

    public BetterList<SlotActivityModel> MapRifts
    {
        get { return mMapRifts; }
    }

    public BetterList<SlotActivityModel> MapHunts
    {
        get { return mMapHunts; }
    }

    public void AddMapRift(SlotActivityModel rift)
    {
        mMapRifts.Add(rift);
    }

    public void AddMapHunt(SlotActivityModel hunt)
    {
        mMapHunts.Add(hunt);
    }

    private void ClearMapActivities()
    {
        mMapRifts.Clear();
        mMapHunts.Clear();
    }

    #endregion

    #region Clear

    /// <summary>
    /// Only drops the map reference; the rift and hunt lists keep their contents.
    /// </summary>
    public void ClearMap()
    {
        mCurrentMap = null;
    }
    #endregion

    #region Gameplay
    /// <summary>
    /// Gets the gameboard.
    /// </summary>
    /// <param name="showLoadingOverlay">Whether to show the loading overlay.</param>
    /// <param name="force">Whether to force a new gameboard.</param>
    public void GetGameboard(bool showLoadingOverlay = true, bool force = false)
    {
        // Cleared before the request, so CurrentMap reads null until a response is deserialized
        // through SerializeMap.
        mCurrentMap = null;
        // Four variants: foursquare_data is sent only when venue data is loaded, and force_new=1
        // only when force is true. Latitude and longitude are always sent, and every variant locks
        // the screen and requires auth.
        if (FoursquareManager.Instance.FSVenueData != null)
        {
            if (force)
            {
                WebServiceManager.Instance.CallWebService("Gameboard", "GetGameboard",
                    showLoadingOverlay,
                    true, //shouldLockScreen
                    true, //authRequired
                    "latitude", mLatitude.ToString(),
                    "longitude", mLongitude.ToString(),
                    "foursquare_data", FoursquareManager.Instance.FSVenueData.ToString(),
                    "force_new", "1");
            }
            else
            {
                WebServiceManager.Instance.CallWebService("Gameboard", "GetGameboard",
                showLoadingOverlay,
                true, //shouldLockScreen
                true, //authRequired
                "latitude", mLatitude.ToString(),
                "longitude", mLongitude.ToString(),
                "foursquare_data", FoursquareManager.Instance.FSVenueData.ToString());
            }
        }
        else
        {
            if (force)
            {
                WebServiceManager.Instance.CallWebService("Gameboard", "GetGameboard",
                    showLoadingOverlay,
                    true, //shouldLockScreen
                    true, //authRequired
                    "latitude", mLatitude.ToString(),
                    "longitude", mLongitude.ToString(),
                    "force_new", "1");
            }
            else
            {
                WebServiceManager.Instance.CallWebService("Gameboard", "GetGameboard",
                    showLoadingOverlay,
                    true, //shouldLockScreen
                    true, //authRequired
                    "latitude", mLatitude.ToString(),
                    "longitude", mLongitude.ToString());
            }
        }
    }

    /// <summary>
    /// Sends the player's response to a map activity to the server.
    /// </summary>
    /// <param name="slotActivity"></param>
    public void ActivityResponse(SlotActivityModel slotActivity)
    {
        WebServiceManager.Instance.CallWebService("Gameplay", "ActivityResponse",
            "gameboard_id", slotActivity.GameboardId.ToString(),
            "activity_id", slotActivity.Id.ToString());
    }

    #endregion

    #region Havens
    public void HavenSearch(string nameFilter)
    {
        // Searches around the coordinates from the last location check, or the defaults if none
        // has run; the name filter is sent as given.
        WebServiceManager.Instance.CallWebService("Haven", "FindNearby",
            "latitude", mLatitude.ToString(),
            "longitude", mLongitude.ToString(),
            "name", nameFilter);
    }

    /// <summary>
    /// index and count page the member list; the defaults ask for the first 10 members.
    /// </summary>
    public void HavenListMembers(HavenModel haven, int index = 0, int count = 10)
    {
        WebServiceManager.Instance.CallWebService("Haven", "ListMembers",
            "haven_id", haven.Id.ToString(),
            "index", index.ToString(),
            "count", count.ToString());
    }

    public void HavenEstablish(LocationModel location)
    {
        WebServiceManager.Instance.CallWebService("Location", "EstablishHaven",
            "location_id", location.Id.ToString());
    }

    public void HavenJoin(HavenModel haven)
    {
        WebServiceManager.Instance.CallWebService("Player", "JoinHaven",
            "haven_id", haven.Id.ToString());
    }

    public void HavenLeave(HavenModel haven)
    {
        WebServiceManager.Instance.CallWebService("Player", "LeaveHaven",
            "haven_id", haven.Id.ToString());
    }

    public void HavenUpgrade(EquipmentModel equipment, int contribution)
    {
        WebServiceManager.Instance.CallWebService("Haven", "Improve",
           "equipment_id", equipment.Id,
           "contribution", contribution.ToString());
    }

    /// <summary>
    /// Gets the specified haven's info.
    /// </summary>
    /// <param name="haven"></param>
    public void HavenGetInfo(HavenModel haven)
    {
        WebServiceManager.Instance.CallWebService("Haven", "GetInfo",
           "haven_id", haven.Id.ToString());
    }

    /// <summary>
    /// Gets the specified haven's info by haven ID.
    /// </summary>
    /// <param name="havenId"></param>
    public void HavenGetInfoById(int havenId)
    {
        WebServiceManager.Instance.CallWebService("Haven", "GetInfo",
           "haven_id", havenId.ToString());
    }
    #endregion

    #region Response Handlers

    /// <summary>
    /// Does not read the response itself. It passes mCurrentMap, which GetGameboard set to null, so
    /// listeners get a map only if SerializeMap made one current before this handler ran.
    /// </summary>
    private void GetGameboardHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if (success)
        {
            if (OnGetGameboard != null)
            {
                OnGetGameboard(mCurrentMap);
            }
        }
        else if (OnGetGameboardFail != null)
        {
            OnGetGameboardFail();
        }
    }

    private void SearchHavenHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if (success)
        {
            BetterList<HavenModel> havens = new BetterList<HavenModel>();
            // Every top-level key of the response is read as one haven record. Models come from
            // HavenModel.Get by haven_id and are refreshed in place, so existing references see
            // the new data.
            foreach (string key in response.Keys)
            {
                WebServiceResponseModel haven = response.GetSubResponse(key);
                HavenModel havenModel = HavenModel.Get(haven.GetInt("haven_id"));
                havenModel.SerializeFrom(haven, timestamp);
                havens.Add(havenModel);
            }

            if (OnHavenSearch != null)
            {
                OnHavenSearch(havens);
            }
        }
    }

    private void ListHavenMembersHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if (success)
        {
            BetterList<HavenMemberModel> members = new BetterList<HavenMemberModel>();
            BetterList<WebServiceResponseModel> membersJson = response.GetArray<WebServiceResponseModel>("matches");
            // Ends up as the haven of the last member read. With no matches it stays null, and the
            // haven's stored member list is left untouched.
            HavenModel hModel = null;

            for (int i = 0; i < membersJson.size; ++i)
            {
                HavenMemberModel member = new HavenMemberModel();
                member.SerializeFrom(membersJson[i], timestamp);
                members.Add(member);
                hModel = member.Haven;
            }

            if (hModel != null)
            {
                // Clear the old membership data
                hModel.Members.Clear();

                // The stored list is rebuilt from this page only, so members held from earlier
                // pages are dropped.
                for (int i = 0; i < members.size; ++i)
                {
                    hModel.Members.Add(members[i]);
                }
            }

            if (OnHavenListMembers != null)
            {
                OnHavenListMembers(members);
            }
        }
    }

    private void EstablishHavenHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if (success)
        {
            if (OnHavenEstablished != null)
            {
                OnHavenEstablished();
            }
        }
    }

    private void JoinHavenHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if (success)
        {
            if (OnHavenJoined != null)
            {
                OnHavenJoined();
            }
        }
    }
    
    private void LeaveHavenHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if (success)
        {
            if (OnHavenLeft != null)
            {
                OnHavenLeft();
            }
        }
    }
    
    private void UpgradeHavenHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if (success)
        {
            // The upgraded haven comes back nested under the haven key, unlike GetInfo, where its
            // fields sit at the top level of the response.
            WebServiceResponseModel havenJson = response.GetSubResponse("haven");
            HavenModel haven = HavenModel.Get(havenJson.GetInt("haven_id"));
            haven.SerializeFrom(havenJson, timestamp);

            if (OnHavenUpgrade != null)
            {
                OnHavenUpgrade(haven);
            }
        }
    }

    private void GetHavenInfoHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if (success)
        {
            HavenModel haven = HavenModel.Get(response.GetInt("haven_id"));
            haven.SerializeFrom(response, timestamp);

            if (OnGetHavenInfo != null)
            {
                OnGetHavenInfo(haven);
            }
        }
    }
    #endregion
}
