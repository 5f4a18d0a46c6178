/*
 * Fills a grid with manage cells for every agent whose AgentType is not "NONE", and shows leader
 * skill progress plus the cell count against the leader level, the same way the hire screen does.
 * OnEnable hooks the AgentsManager list event and the Agent Collect and Assign responses, and
 * OnDisable removes all of them. A successful response re-requests the list, and the result flows
 * through ListAgents into UpdateDisplay. OnManageClick hands the chosen agent to the popover and
 * opens the manage panel.
 */
using UnityEngine;

public class DDAgentScreenManage : MonoBehaviour {

    [SerializeField]
    private UISlider leadershipLevel;

    [SerializeField]
    private UILabel leadershipLevelLabel;

    [SerializeField]
    private UILabel levelLabel;

    [SerializeField]
    private UILabel numAgents;

    [SerializeField]
    private GameObject gridCell;

    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private UIPanel managePanel;

    [SerializeField]
    private UIPanel changePanel;

    [SerializeField]
    private UIPanel retirePanel;

    [SerializeField]
    private DDAgentPopover agentPopover;

    private BetterList<GameObject> mDisplayedObjects = new BetterList<GameObject>();

    /// <summary>
    /// The handler is attached before the request, so the reply cannot be missed even if it is
    /// raised during the call.
    /// </summary>
    void OnEnable()
    {

        //get all agents
        SingletonMonoBehaviour<AgentsManager>.Instance.OnListAgents += ListAgents;
        SingletonMonoBehaviour<AgentsManager>.Instance.ListAgents();

        SingletonMonoBehaviour<WebServiceManager>.Instance.AddResponseHandler(OnCollect, "Agent", "Collect");
        SingletonMonoBehaviour<WebServiceManager>.Instance.AddResponseHandler(OnAssign, "Agent", "Assign");
    }

    void OnDisable()
    {
        SingletonMonoBehaviour<AgentsManager>.Instance.OnListAgents -= ListAgents;

        SingletonMonoBehaviour<WebServiceManager>.Instance.RemoveResponseHandler(OnCollect);
        SingletonMonoBehaviour<WebServiceManager>.Instance.RemoveResponseHandler(OnAssign);
    }

    /// <summary>
    /// On success, shows the upgrade popup only when agent_upgrade is true, and always re-requests
    /// the list.
    /// </summary>
    public void OnCollect(bool success, WebServiceResponseModel response, System.DateTime timestamp)
    {
        if (success)
        {
            //process the response
            bool levelUp = response.GetBool("agent_upgrade");

            if(levelUp)
            {
                GenericPopup.Show("Agent upgrade", "your agent has upgraded!", null);
            }

            SingletonMonoBehaviour<AgentsManager>.Instance.ListAgents();
        }
    }

    public void OnAssign(bool success, WebServiceResponseModel response, System.DateTime timestamp)
    {
        if (success)
        {
            SingletonMonoBehaviour<AgentsManager>.Instance.ListAgents();
        }
    }

    /// <summary>
    /// Rebuilds the cells only for a non-null list, but refreshes the labels in every case.
    /// </summary>
    private void ListAgents(BetterList<AgentsModel> agents)
    {
        if (agents != null)
        {
            // Runs backwards over the old cells and destroys each one before the list is cleared.
            for (int i = mDisplayedObjects.size - 1; i >= 0; i--)
            {
                NGUITools.Destroy(mDisplayedObjects[i]);
            }

            mDisplayedObjects.Clear();

            for (int i = 0, iMax = agents.size; i < iMax; i++)
            {
                // This is the complement of the hire screen's filter: any agent type other than
                // "NONE" gets a manage cell.
                if (agents[i].AgentType != "NONE")
                {
                    GameObject obj = NGUITools.AddChild(grid.gameObject, gridCell);
                    DDAgentManageCell cell = obj.GetComponent<DDAgentManageCell>();
                    cell.agentModel = agents[i];
                    cell.agentScreen = this;
                    mDisplayedObjects.Add(obj);
                }
            }

            grid.Reposition();
        }
        UpdateDisplay();
    }

    /// <summary>
    /// Runs only when there is a current player and that player has a leader skill.
    /// </summary>
    private void UpdateDisplay()
    {
        if (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer != null)
        {
            PlayerModel player = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer;

            //leadership values
            if (player.Skills.ContainsKey("leader"))
            {
                PlayerSkillModel playerSkill = player.Skills["leader"];
                leadershipLevel.sliderValue = player.SkillPercentage("leader");

                if (SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict.ContainsKey("leader"))
                {
                    // Shows the skill's XP over the XPRequired of the levelling entry at its
                    // current level. For example, 120 XP with an entry requiring 300 shows
                    // "120/300".
                    leadershipLevelLabel.text = playerSkill.XP + "/" + SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict["leader"][playerSkill.Level].XPRequired;
                }
                else
                {
                    // Hides the label when there is no leader levelling data. This class never
                    // re-activates it.
                    NGUITools.SetActive(leadershipLevelLabel.gameObject, false);
                }

                //agent related stuff
                levelLabel.text = "Level: " + playerSkill.Level;
                // Displayed cells over leader level. With two cells at level 4 it reads "2/4".
                numAgents.text = mDisplayedObjects.size + "/" + playerSkill.Level;
            }
        }
    }

    /// <summary>
    /// Gives the popover the chosen agent, then shows managePanel on top of this screen.
    /// </summary>
    public void OnManageClick(AgentsModel model)
    {
        agentPopover.CurrentAgent = model;
        
        NavigationPanel.Navigate(managePanel, NavigationButton.NavigationType.ShowPanelOnTop, true);
    }
}
