/*
 * Drives the friends screen: a navigation step asks the PlayerManager singleton for a page of
 * friends, and the OnGetFriends callback rebuilds the grid of player cells from the reply. The
 * filter, page, search and add-friend buttons each change the local filter or page and send a new
 * GetFriends request, so the view is redrawn from each reply rather than edited in place.
 * PreNavigate and OnDismiss bracket the screen by subscribing and unsubscribing the PlayerManager
 * events and toggling the "Friends" growl. PopulateFriendList and UpdateGrid form a second, local
 * path that filters, sorts and pages the current player's cached Friends list.
 */
using UnityEngine;
using System.Collections;

public class DDFriendsScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject backgroundRef;
    [SerializeField]
    private GameObject inviteEmailBtn;
    [SerializeField]
    private GameObject inviteSMSBtn;
    [SerializeField]
    private GameObject inviteFBBtn;

    [SerializeField]
    private UIInput friendCodeInput;
    [SerializeField]
    private GameObject addFriendBtn;
    [SerializeField]
    private UILabel yourFriendCode;

    [SerializeField]
    private UILabel numFriends;
    [SerializeField]
    private UIInput searchInput;
    [SerializeField]
    private GameObject searchBtn;

    [SerializeField]
    private UIGrid friendsGrid;
    [SerializeField]
    private GameObject friendCellPrefab;

    [SerializeField]
    private GameObject filterNoneBtn;
    [SerializeField]
    private GameObject filterOnlineBtn;
    [SerializeField]
    private GameObject filterHavenBtn;
    [SerializeField]
    private GameObject filterInjuredBtn;

    [SerializeField]
    private UILabel pageCounter;
    [SerializeField]
    private GameObject pageFirstBtn;
    [SerializeField]
    private GameObject pagePrevBtn;
    [SerializeField]
    private GameObject pageNextBtn;
    [SerializeField]
    private GameObject pageLastBtn;

    /// <summary>
    /// Page size used to turn a page index into a request offset and to count pages in OnGetFriends
    /// and UpdateGrid.
    /// </summary>
    [SerializeField]
    private int numFriendPerPage;

    [SerializeField]
    private UIDraggablePanel draggablePanel;
    /// <summary>
    /// Filter sent with every GetFriends request and used by SortFriends to choose the comparison.
    /// </summary>
    private PlayerManager.FriendsFilter mCurrentFilter;
    /// <summary>
    /// Zero-based page index, shown to the user as mCurrentPage + 1.
    /// </summary>
    private int mCurrentPage;

    public NavigationProperties navProps;

    /// <summary>
    /// Friends left after PopulateFriendList's name match, in the order SortFriends gives them.
    /// </summary>
    private BetterList<PlayerModel> mFilteredFriends = new BetterList<PlayerModel>();
    /// <summary>
    /// Cells currently in the grid. OnGetFriends destroys and recreates all of them, while
    /// UpdateGrid reuses them by slot index.
    /// </summary>
    private BetterList<DDPlayerCell> mDisplayiedFriends = new BetterList<DDPlayerCell>();


    // Use this for initialization
    void Start()
    {
        // All four filter buttons share Filter and all four page buttons share Page, and those
        // handlers tell the buttons apart by object name.
        UIEventListener.Get(inviteEmailBtn).onClick += InviteViaEmail;
        UIEventListener.Get(inviteSMSBtn).onClick += InviteViaSMS;
        UIEventListener.Get(inviteFBBtn).onClick += InviteViaFaceBook;

        UIEventListener.Get(addFriendBtn).onClick += AddFriend;

        UIEventListener.Get(searchBtn).onClick += SearchFriend;

        UIEventListener.Get(filterNoneBtn).onClick += Filter;
        UIEventListener.Get(filterOnlineBtn).onClick += Filter;
        UIEventListener.Get(filterHavenBtn).onClick += Filter;
        UIEventListener.Get(filterInjuredBtn).onClick += Filter;

        UIEventListener.Get(pageFirstBtn).onClick += Page;
        UIEventListener.Get(pagePrevBtn).onClick += Page;
        UIEventListener.Get(pageNextBtn).onClick += Page;
        UIEventListener.Get(pageLastBtn).onClick += Page;
    }

    /// <summary>
    /// Page count from the last reply or UpdateGrid, never below 1. Page clamps Next and Last to
    /// mMaxPages - 1.
    /// </summary>
    int mMaxPages = 1;
    /// <summary>
    /// Runs before the screen shows: it holds growls for "Friends" and blocks navigation until
    /// OnGetFriends sets ReadyToNavigate back to true. The += subscriptions must be matched by
    /// OnDismiss, because running this twice without it would add each handler twice and redraw
    /// twice per reply.
    /// </summary>
    private void PreNavigate()
    {
        SingletonMonoBehaviour<PlayerManager>.Instance.GrowlReady("Friends", false);
        navProps.ReadyToNavigate = false;
        SingletonMonoBehaviour<PlayerManager>.Instance.OnGetFriends += OnGetFriends;
        SingletonMonoBehaviour<PlayerManager>.Instance.OnAddFriend += OnAddFriend;
        // The filter, page and search text are reset before the request so it matches the controls.
        mCurrentFilter = PlayerManager.FriendsFilter.None;
        mCurrentPage = 0;
        searchInput.text = string.Empty;
        SingletonMonoBehaviour<PlayerManager>.Instance.GetFriends(mCurrentFilter, searchInput.text, 0, 10, true);
    }


    /// <summary>
    /// Resets the same state again once navigation completes and also clears the friend code box.
    /// The invite code label keeps its old text when the player has no code.
    /// </summary>
    private void OnNavigate()
    {
        mCurrentFilter = PlayerManager.FriendsFilter.None;
        mCurrentPage = 0;
        searchInput.text = string.Empty;
        friendCodeInput.text = string.Empty;
        DDOverlay.DisplayOverlay();
        
        if (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.InviteCode!=null)
        {
            yourFriendCode.text = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.InviteCode;
        }
    }

    /// <summary>
    /// Coroutine that waits for the end of the frame and another 0.1 seconds, then hides the three
    /// invite buttons.
    /// </summary>
    private IEnumerator HideItems()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.1f);
        NGUITools.SetActive(inviteEmailBtn, false);
        NGUITools.SetActive(inviteFBBtn, false);
        NGUITools.SetActive(inviteSMSBtn, false);  
    }    

    /// <summary>
    /// Undoes PreNavigate: it releases the growl hold and removes both handlers, so replies that
    /// arrive after dismissal no longer touch this screen.
    /// </summary>
    private void OnDismiss()
    {
        SingletonMonoBehaviour<PlayerManager>.Instance.GrowlReady("Friends", true);
        SingletonMonoBehaviour<PlayerManager>.Instance.OnGetFriends -= OnGetFriends;
        SingletonMonoBehaviour<PlayerManager>.Instance.OnAddFriend -= OnAddFriend;
        DDOverlay.HideOverlay();
    }

    private void InviteViaEmail(GameObject go)
    {
        Debug.LogWarning(this + "InviteViaEmail - Not implemented");
    }

    private void InviteViaSMS(GameObject go)
    {
        Debug.LogWarning(this + "InviteViaSMS - Not implemented");
    }

    private void InviteViaFaceBook(GameObject go)
    {
        Debug.LogWarning(this + "InviteViaFacebook - Not implemented");
    }

    /// <summary>
    /// Sends the code only when the box has text. Success comes back through OnAddFriend, which
    /// clears the box and reloads page 0.
    /// </summary>
    private void AddFriend(GameObject go)
    {
        Debug.LogWarning(this + "AddFriend - Not implemented?");
        if(!string.IsNullOrEmpty(friendCodeInput.text))
        {
            SingletonMonoBehaviour<PlayerManager>.Instance.AddFriend(friendCodeInput.text);
        }
    }

    /// <summary>
    /// Starts a fresh search from page 0, with the current filter and the box text as the query.
    /// </summary>
    private void SearchFriend(GameObject go)
    {
        Debug.LogWarning(this + "SearchFriend - Not implemented");
        mCurrentPage = 0;
        SingletonMonoBehaviour<PlayerManager>.Instance.GetFriends(mCurrentFilter, searchInput.text, 0, 10, true);    
    }

    /// <summary>
    /// Matches the UIInput validator signature. On each typed character it resets to page 0 and
    /// re-filters the cached list, then returns the character unchanged so typing is never blocked.
    /// </summary>
    private char SearchValidator(string currentText, char nextChar)
    {
        mCurrentPage = 0;
        PopulateFriendList();

        return nextChar;
    }

    /// <summary>
    /// The filter comes from the name of the clicked button's parent. Checks run in order, so a
    /// name containing both "Online" and "Haven" picks Online, and a name matching none of the
    /// words selects None.
    /// </summary>
    private void Filter(GameObject go)
    {
        string name = go.transform.parent.name;
        if (name.Contains("Online"))
        {
            Debug.Log(this + " Filter = Online");
            mCurrentFilter = PlayerManager.FriendsFilter.Online;
        }
        else if (name.Contains("Haven"))
        {
            Debug.Log(this + " Filter = Haven");
            mCurrentFilter = PlayerManager.FriendsFilter.Haven;
        }
        else if (name.Contains("Injured"))
        {
            Debug.Log(this + " Filter = Injured");
            mCurrentFilter = PlayerManager.FriendsFilter.Injured;
        }
        else // None
        {
            Debug.Log(this + " Filter = None");
            mCurrentFilter = PlayerManager.FriendsFilter.None;
        }
        // A new filter always starts at the first page.
        mCurrentPage = 0;
        SingletonMonoBehaviour<PlayerManager>.Instance.GetFriends(mCurrentFilter, searchInput.text, mCurrentPage, 10, true);
    }

    /// <summary>
    /// Moves the page index by the clicked button's name, clamped to 0..mMaxPages-1, and requests
    /// data only when the index really changed. Example: with mMaxPages 3 and the current page at
    /// 2, Next gives Min(3, 2) = 2, so no request is sent; with numFriendPerPage 10, moving to page
    /// 1 requests from offset 10.
    /// </summary>
    private void Page(GameObject go)
    {
        int prevPage = mCurrentPage;
        if (go.name.Contains("First"))
        {
            mCurrentPage = 0;
        }
        else if (go.name.Contains("Prev"))
        {
            mCurrentPage = Mathf.Max(--mCurrentPage, 0);
        }
        else if (go.name.Contains("Next"))
        {
            mCurrentPage = Mathf.Min(++mCurrentPage, mMaxPages - 1);
        }
        else if (go.name.Contains("Last"))
        {
            mCurrentPage = mMaxPages - 1;
        }
        
        if(prevPage != mCurrentPage)
        {
            SingletonMonoBehaviour<PlayerManager>.Instance.GetFriends(mCurrentFilter, searchInput.text, mCurrentPage*numFriendPerPage, 10, true);
        }
    }

    /// <summary>
    /// Sorts mFilteredFriends in place with the comparison that matches the current filter; None
    /// falls through to name order.
    /// </summary>
    public void SortFriends()
    {
        switch (mCurrentFilter)
        {
            case PlayerManager.FriendsFilter.Injured:
                mFilteredFriends.Sort(InjuredSort);
                break;
            case PlayerManager.FriendsFilter.Haven:
                mFilteredFriends.Sort(HavenSort);
                break;
            case PlayerManager.FriendsFilter.Online:
                mFilteredFriends.Sort(OnlineSort);
                break;
            default:
                mFilteredFriends.Sort(NameSort);
                break;
        }
    }

    /// <summary>
    /// An online friend compares greater (returns 1), so online friends sort after offline ones.
    /// Equal online states fall back to name order.
    /// </summary>
    private int OnlineSort(PlayerModel a, PlayerModel b)
    {
        Debug.Log(this + " OnlineSort");
        if (a.isOnline && !b.isOnline)
            return 1;
        else if (!a.isOnline && b.isOnline)
            return -1;

        return NameSort(a, b);
    }

    /// <summary>
    /// Uses the same online-then-name ordering as OnlineSort.
    /// </summary>
    private int InjuredSort(PlayerModel a, PlayerModel b)
    {
        Debug.Log(this + " InjuredSort");
        Debug.LogWarning("Inured Sort is not proper yet");
        if (a.isOnline && !b.isOnline)
            return 1;
        else if (!a.isOnline && b.isOnline)
            return -1;

        return NameSort(a, b);
    }

    /// <summary>
    /// Uses the same online-then-name ordering as OnlineSort.
    /// </summary>
    private int HavenSort(PlayerModel a, PlayerModel b)
    {
        Debug.Log(this + " HavenSort");
        Debug.LogWarning("Haven Sort is not proper yet");
        if (a.isOnline && !b.isOnline)
            return 1;
        else if (!a.isOnline && b.isOnline)
            return -1;

        return NameSort(a, b);
    }

    /// <summary>
    /// Plain string comparison of names. A null Name on the left operand throws
    /// NullReferenceException.
    /// </summary>
    private int NameSort(PlayerModel a, PlayerModel b)
    {
        Debug.Log(this + " NameSort");
        return a.Name.CompareTo(b.Name);
    }

    /// <summary>
    /// Handler for a GetFriends reply. count is the total across all pages and sets the label and
    /// the page count, while friends holds only the entries to show now. Example: count 25 with 10
    /// per page gives CeilToInt(2.5) = 3 pages, and count 0 still gives 1.
    /// </summary>
    private void OnGetFriends(BetterList<PlayerModel> friends, int count)
    {
        numFriends.text = count.ToString() + " Friends";

        mMaxPages = Mathf.Max(Mathf.CeilToInt((float)count / (float)numFriendPerPage), 1);
        pageCounter.text = "Page " + (mCurrentPage+1).ToString() + " / " + mMaxPages.ToString();

        // DestroyImmediate removes the old cells at once, so the Reposition below sees only the
        // new children.
        for (int i = 0; i < mDisplayiedFriends.size; i++)
        {
            DestroyImmediate(mDisplayiedFriends[i].gameObject);
        }
        mDisplayiedFriends.Clear();
        for (int i = 0, iMax = friends.size; i < iMax; ++i)
        {
            GameObject go = NGUITools.AddChild(friendsGrid.gameObject, friendCellPrefab);
            DDPlayerCell cell = go.GetComponent<DDPlayerCell>();
            cell.panelContents.draggablePanel = draggablePanel;
            cell.UpdatePlayerCell(friends[i]);
            mDisplayiedFriends.Add(cell);
        }
        friendsGrid.Reposition();

        // Releases the navigation block set in PreNavigate.
        navProps.ReadyToNavigate = true;
    }

    private void OnAddFriend(PlayerModel friend)
    {
        GenericPopup.Show("Added Friend", friend.Name, null);
        friendCodeInput.text = string.Empty;
        // After adding, the list reloads from the first page.
        mCurrentPage = 0;
        SingletonMonoBehaviour<PlayerManager>.Instance.GetFriends(mCurrentFilter, searchInput.text, 0, 10, true);
    }

    /// <summary>
    /// Filters the cached Friends list locally, keeping names that contain the search text
    /// (case-sensitive; empty text keeps everyone), then sorts. It does not redraw; UpdateGrid does
    /// that.
    /// </summary>
    public void PopulateFriendList()
    {
        mFilteredFriends.Clear();
        BetterList<PlayerModel> friends = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Friends;
        string searchText = searchInput.text;
        for (int i = 0, iMax = friends.size; i < iMax; ++i)
        {
            if (friends[i].Name.Contains(searchText))
            {
                mFilteredFriends.Add(friends[i]);
            }
        }

        SortFriends();
    }

    /// <summary>
    /// Draws the current page from mFilteredFriends. It creates cells lazily, so at most
    /// numFriendPerPage exist, and deactivates cells past the end of the list. Example: with 23
    /// friends, 10 per page and page 2, it starts at index 20, fills three cells and deactivates
    /// the other seven.
    /// </summary>
    public void UpdateGrid()
    {
        int startingPoint = mCurrentPage * numFriendPerPage;

        mMaxPages = Mathf.Max(Mathf.CeilToInt((float)mFilteredFriends.size / (float)numFriendPerPage), 1);
        pageCounter.text = "Page " + (mCurrentPage + 1).ToString() + " / " + mMaxPages.ToString();

        for (int i = 0; i < numFriendPerPage; i++)
        {
            if (startingPoint + i < mFilteredFriends.size)
            {
                // A cell is created only when this slot has never had one; later calls reuse it.
                if (i >= mDisplayiedFriends.size)
                {
                    GameObject go = NGUITools.AddChild(friendsGrid.gameObject, friendCellPrefab);
                    DDPlayerCell cell = go.GetComponent<DDPlayerCell>();
                    cell.panelContents.draggablePanel = draggablePanel;
                    mDisplayiedFriends.Add(cell);
                }
                mDisplayiedFriends[i].gameObject.active = false;//HACK: to force a reposition, should prolly not be done
                UpdatePlayerCell(mDisplayiedFriends[i], mFilteredFriends[startingPoint + i]);
            }
            else // No more friends to display
            {
                if (i < mDisplayiedFriends.size)
                {
                    mDisplayiedFriends[i].gameObject.active = false;//HACK: to force a reposition, should prolly not be done
                }
            }
        }
        friendsGrid.Reposition();
    }

    private void UpdatePlayerCell(DDPlayerCell cell, PlayerModel playerModel)
    {
    }
}
