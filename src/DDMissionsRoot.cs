/*
 * Missions list screen that asks MissionManager for missions before navigation and holds
 * navigation until the list is built. Each OnListMissions reply replaces all cells and skips
 * completed missions while they are hidden. It then lays out the table a frame later. The toggle
 * flips that filter and requests the list again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DDMissionsRoot : MonoBehaviour
{
    public GameObject ScrollGrid;                       // scrollview grid object for table cells
    public GameObject TableCellPrefab;
    public GameObject BackgroundRef;
    public UIPanel MissionInfoPanel;

    UITable mUITable;
    
    public UISlicedSprite background;
    public NavigationProperties navProps;
    public UILabel ShowHideCompleted;
    
    private bool mHideCompleted = false;
    
    private BetterList<DDMissionCell> mMissionCells = new BetterList<DDMissionCell>();

    void Start()
    {
        UIPanel panel = this.gameObject.GetComponent<UIPanel>();
        panel.clipRange = new Vector4(panel.clipRange.x, panel.clipRange.y, 0, panel.clipRange.w);
        mUITable = ScrollGrid.GetComponent<UITable>();
    }    
    
    void OnDestroy()
    {
        // Frees the "MissionTextures" group that DDMissionRewardCell loads its icons into.
        SingletonMonoBehaviour<DynamicTexturePacker>.Instance.RemoveGroup( "MissionTextures", false );
    }

    void PreNavigate()
    {
        // Navigation waits until Reset has laid out the freshly built cells.
        navProps.ReadyToNavigate = false;
        SingletonMonoBehaviour<MissionManager>.Instance.OnListMissions += OnListMissions;
        SingletonMonoBehaviour<MissionManager>.Instance.ListMissions(true);
    }

    void OnDismiss()
    {
        SingletonMonoBehaviour<MissionManager>.Instance.OnListMissions -= OnListMissions;
    }

    public void OnListMissions(BetterList<MissionModel> missions)
    {
        // delete existing mission cells
        // deletion MUST be done immediately
        for (int i = 0; i < mMissionCells.size; i++)
        {
            NGUITools.Destroy( mMissionCells[i].gameObject);
        }
        
        mMissionCells.Clear();
        
        for (int i = 0; i < missions.size; i++)
        {
            // The status string is matched exactly, including its trailing period, the same way
            // DDMissionCell matches it for its stamp.
            if (mHideCompleted && missions[i].Status == "complete.")
            {
                continue;
            }
            
            GameObject container = NGUITools.AddChild( ScrollGrid, TableCellPrefab);
        
            if (container != null)
            {
                DDMissionCell cell = container.GetComponent<DDMissionCell>();
                
                if (cell != null)
                {
                    cell.SetData(missions[i]);
                }
                
                // This sets the info panel that the cell opens when a matching details reply
                // arrives.
                cell.missionInfoPanel = MissionInfoPanel;
                
                mMissionCells.Add(cell);
                
                UIAnchor anchor = container.GetComponent<UIAnchor>();
                anchor.widgetContainer = background;
            }
        }
        
        StartCoroutine(Reset());
    }

    IEnumerator Reset()
    {
        // The table is laid out at the end of the frame in which the new cells were created, and
        // only then is navigation allowed.
        yield return new WaitForEndOfFrame();
        
        mUITable.Reposition();
        navProps.ReadyToNavigate = true;
    }

    //< Makes the buttons show or hide the finished missions and updates the UI.
    void ToggleHide() {
        mHideCompleted = !mHideCompleted;
        // The label names the action the next toggle will take: "Show" while completed missions
        // are hidden.
        ShowHideCompleted.text = mHideCompleted ? "Show" : "Hide";
        
        // The new filter takes effect when this request returns through OnListMissions.
        SingletonMonoBehaviour<MissionManager>.Instance.ListMissions(true);
    }
    
    //< Retrieves which mission state we are in.
    public bool HideCompleted {
        get {
            return mHideCompleted;
        }
        set {
            // Setting this directly neither relists the missions nor updates the label; only
            // ToggleHide does both.
            mHideCompleted = value;
        }
    }
}
