/*
 * Popup that creates, joins or resigns from a haven, depending on Type, which must be set before
 * the popup is shown. PreNavigate subscribes four LocationManager events and fills the labels and
 * member grid for that type. The action button sends the matching request, and the reply handlers
 * refresh haven data, dismiss the popup and, after an establish or join, switch to the haven
 * panel. PreDismiss removes the same four handlers.
 */
using UnityEngine;

public class DDHavenActionPopup : MonoBehaviour
{
    public enum HavenType
    {
        Join,
        Create,
        Resign
    }
    [SerializeField]
    private UIPanel _thisPopupPanel;
    [SerializeField]
    private UILabel _popupTitle;
    public UITexture _mainImage;
    [SerializeField]
    private UILabel _havenName;
    [SerializeField]
    private UILabel _memberCount;
    public UIDraggablePanel _dragPanel;
    public UIGrid _memberGrid;
    public UIPanel _havenPanel;
    public GameObject _memberPrefab;
    [SerializeField]
    private UILabel _memberFee;
    [SerializeField]
    private UILabel _aethyrCost;
    [SerializeField]
    private UILabel _cashCost;
    [SerializeField]
    private UILabel _actionLabel;
    [SerializeField]
    private UISprite _actionBackground;
    [SerializeField]
    private GameObject _havenFeesObject;

    /// <summary>
    /// Source of the name and location in the Create case; Join and Resign read _havenModel
    /// instead.
    /// </summary>
    public SlotModel _slotModel;
    public HavenModel _havenModel;

    private HavenType mType;
    /// <summary>
    /// Member icons added by SetupPanel, kept so that the next setup or a Create can destroy them.
    /// </summary>
    private BetterList<GameObject> mGridChildren = new BetterList<GameObject>();

    private void PreNavigate()
    {
        SingletonMonoBehaviour<LocationManager>.Instance.OnHavenEstablished += OnEstablishResponse;
        SingletonMonoBehaviour<LocationManager>.Instance.OnHavenJoined += OnJoinResponse;
        SingletonMonoBehaviour<LocationManager>.Instance.OnHavenLeft += OnLeaveResponse;
        SingletonMonoBehaviour<LocationManager>.Instance.OnGetHavenInfo += OnGetHavenResponse;

        // In both Create and Join, the two cost labels read the same HAVEN_JOIN_COST_INCREMENT
        // parameter, and the Aethyr label gets " + " appended.
        switch (mType)
        {
            case HavenType.Create:
                _actionLabel.text = "Create";
                _actionBackground.spriteName = "btn_green";
                Debug.Log(this + " OnEnable - model = " + _slotModel.Description);
                _havenName.text = _slotModel.Description;
                _memberCount.text = "Members: 0";
                _aethyrCost.text = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["HAVEN_JOIN_COST_INCREMENT"].StringValue + " + ";
                _cashCost.text = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["HAVEN_JOIN_COST_INCREMENT"].StringValue;

                NGUITools.SetActive(_havenFeesObject, true);

                // Create has no members yet, so leftover icons from a previous haven are removed
                // and the grid is closed up.
                for (int i = 0; i < mGridChildren.size; i++)
                {
                    NGUITools.DestroyImmediate(mGridChildren[i]);
                }
                mGridChildren.Clear();
                
                _memberGrid.Reposition();
                break;
            case HavenType.Join:
                _actionLabel.text = "Join";
                _actionBackground.spriteName = "btn_green";
                _havenName.text = _havenModel.Location.Name;
                _memberCount.text = "Members: " + _havenModel.MemberCount.ToString();
                _aethyrCost.text = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["HAVEN_JOIN_COST_INCREMENT"].StringValue + " + ";
                _cashCost.text = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["HAVEN_JOIN_COST_INCREMENT"].StringValue;

                NGUITools.SetActive(_havenFeesObject, true);
                // SetupPanel overwrites the cost labels set just above with this haven's own fees.
                SetupPanel();
                break;
            case HavenType.Resign:
                _actionLabel.text = "Resign";
                _actionBackground.spriteName = "btn_red";
                _havenName.text = _havenModel.Location.Name;
                _memberCount.text = "Members: " + _havenModel.MemberCount.ToString();
                // These labels are cleared here, but SetupPanel then writes the fees into them
                // while _havenFeesObject stays hidden.
                _aethyrCost.text = string.Empty;
                _cashCost.text = string.Empty;
                NGUITools.SetActive(_havenFeesObject, false);
                SetupPanel();
                break;
        }
    }

    private void PreDismiss()
    {
        SingletonMonoBehaviour<LocationManager>.Instance.OnHavenEstablished -= OnEstablishResponse;
        SingletonMonoBehaviour<LocationManager>.Instance.OnHavenJoined -= OnJoinResponse;
        SingletonMonoBehaviour<LocationManager>.Instance.OnHavenLeft -= OnLeaveResponse;
        SingletonMonoBehaviour<LocationManager>.Instance.OnGetHavenInfo -= OnGetHavenResponse;
    }

    private void OnNavigate()
    {
    }

    /// <summary>
    /// Fills in the fees and up to four member icons. memberCount starts at 4 and counts down after
    /// each icon, so a haven with 6 members shows the first 4 and one with 2 shows both.
    /// </summary>
    private void SetupPanel()
    {
        _aethyrCost.text = "0";
        _cashCost.text = "0";
        _aethyrCost.text = UnityHelper.Truncate(_havenModel.FeeAethyr);
        _cashCost.text = UnityHelper.Truncate(_havenModel.FeeCash);

        for (int i = 0; i < mGridChildren.size; i++)
        {
            NGUITools.DestroyImmediate(mGridChildren[i]);
        }
        mGridChildren.Clear();

        // Repositioning before adding closes the gaps left by destroyed icons. The second
        // Reposition and ResetPosition after the loop lay out the new icons and scroll the panel
        // back to its start.
        _memberGrid.Reposition();

        BetterList<HavenMemberModel> members = _havenModel.Members;
        int memberCount = 4;
        foreach (HavenMemberModel member in members)
        {
            GameObject memberIconObj = NGUITools.AddChild(_memberGrid.gameObject, _memberPrefab);
            // The icon is tracked before the null check, so cleanup covers whatever AddChild
            // returned.
            mGridChildren.Add(memberIconObj);
            if (memberIconObj != null)
            {
                DDHavenMemberIconCell cell = memberIconObj.GetComponent<DDHavenMemberIconCell>();
                if (cell != null) //Sanitycheck
                    cell.SetData(member);
            }
            memberCount--;
            if (memberCount <= 0)
                break;
        }
        _memberGrid.Reposition();
        _dragPanel.ResetPosition();
    }

    public HavenType Type
    {
        get { return mType; }
        set
        {
            mType = value;
        }
    }

    /// <summary>
    /// Sends the request for the current type. Nothing here changes the UI, which waits for the
    /// reply events.
    /// </summary>
    private void OnActionButton()
    {
        switch (mType)
        {
            case HavenType.Create:
                SingletonMonoBehaviour<LocationManager>.Instance.HavenEstablish(_slotModel.Location);
                break;
            case HavenType.Join:
                SingletonMonoBehaviour<LocationManager>.Instance.HavenJoin(_havenModel);
                break;
            case HavenType.Resign:
                SingletonMonoBehaviour<LocationManager>.Instance.HavenLeave(_havenModel);
                break;
        }
    }

    /// <summary>
    /// After a haven is created, fills in the current player's haven location from the slot if the
    /// reply did not, then asks for the haven's full info, whose reply reaches OnGetHavenResponse.
    /// </summary>
    private void OnEstablishResponse()
    {
        if (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven.Location == null)
        {
            SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven.Location = _slotModel.Location;
        }
        SingletonMonoBehaviour<LocationManager>.Instance.HavenGetInfo(SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven);
    }

    /// <summary>
    /// Does the same location fill as after an establish, but requests info for the joined
    /// _havenModel.
    /// </summary>
    private void OnJoinResponse()
    {
        if (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven.Location == null)
        {
            SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven.Location = _slotModel.Location;
        }

        SingletonMonoBehaviour<LocationManager>.Instance.HavenGetInfo(_havenModel);
    }

    /// <summary>
    /// Final step for establish and join: it refreshes the haven panel with the current player's
    /// haven, dismisses this popup and then switches to the haven panel.
    /// </summary>
    private void OnGetHavenResponse(HavenModel haven)
    {
        if(SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven != null)
        {
            _havenPanel.GetComponent<DDHavenViewPanel>().UpdateHavenInfo(SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven);
        }
        NavigationPanel.Navigate(_thisPopupPanel, NavigationButton.NavigationType.DismissPanel, true);
        NavigationPanel.Navigate(_havenPanel, NavigationButton.NavigationType.SwitchToPanel, true);
    }

    /// <summary>
    /// A resign ends by dismissing the popup without switching panels.
    /// </summary>
    private void OnLeaveResponse()
    {
        NavigationPanel.Navigate(_thisPopupPanel, NavigationButton.NavigationType.DismissPanel, true);
    }

}
