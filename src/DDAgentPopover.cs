using System;
using UnityEngine;

/// <summary>
/// Popover for one helper. It shows level, XP and collection progress, and offers assigning to cash
/// or aethyr, retiring, and collecting.
/// </summary>
public class DDAgentPopover : MonoBehaviour {
    [SerializeField] private GameObject retireButton;

    [SerializeField] private GameObject hireCashAgent;
    [SerializeField] private GameObject hireAethyrAgent;

    [SerializeField] private UILabel cashAgentLevelLabel;
    [SerializeField] private UILabel aethyrAgentLevelLabel;

    [SerializeField] private UILabel locationName;
    [SerializeField] private UILabel agentName;

    [SerializeField] private UISprite typeIcon;
    [SerializeField] private UILabel agentType;

    [SerializeField] private UILabel agentLevel;
    [SerializeField] private UILabel agentLevelPercentage;
    [SerializeField] private UISlider agentLevelProgress;

    [SerializeField] private UISlider agentCollectionProgress;
    [SerializeField] private UILabel agentCollectionPercentage;
    [SerializeField] private UILabel collectionCountdown;

    [SerializeField] GameObject bonusItem;
    [SerializeField] UITexture bonusItemSprite;

    [SerializeField] private GameObject collectButton;

    // current variables
    private AgentsModel mCurrentAgent;
    private TimeSpan mTimeDiff;

    public AgentsModel CurrentAgent {
        get { return mCurrentAgent; }
        set {
            mCurrentAgent = value;
            UpdateDisplay();
        }
    }

    private void Start() {

        // Each button is optional; any left unset in the prefab gets no handler.
        if (retireButton != null) {
            UIEventListener.Get(retireButton).onClick += OnRetireClick;
        }

        if (hireCashAgent != null) {
            UIEventListener.Get(hireCashAgent).onClick += OnHireCashAgent;
        }

        if (hireAethyrAgent != null) {
            UIEventListener.Get(hireAethyrAgent).onClick += OnHireAethrynAgent;
        }

        if (collectButton != null) {
            UIEventListener.Get(collectButton).onClick += OnCollectClick;
        }
    }

    /// <summary>
    ///     Called when this component is enabled
    /// </summary>
    public void OnEnable() {
        // Redraws on every Agent/List response, but only while enabled.
        SingletonMonoBehaviour<WebServiceManager>.Instance.AddResponseHandler(OnUpdate, "Agent", "List");
    }

    /// <summary>
    ///     Called when this component is disabled
    /// </summary>
    public void OnDisable() {
        SingletonMonoBehaviour<WebServiceManager>.Instance.RemoveResponseHandler(OnUpdate);
    }

    /// <summary>
    ///     Called when a response is received from the server
    /// </summary>
    /// <param name="success">Was the response successful</param>
    /// <param name="response">the response object from the server</param>
    /// <param name="timestamp">the timestamp from the server</param>
    public void OnUpdate(bool success, WebServiceResponseModel response, System.DateTime timestamp) {
        UpdateDisplay();
    }

    /// <summary>
    ///     Called when the user hits the retire button
    /// </summary>
    private void OnRetireClick(GameObject go) {
        // Retiring is an assignment to type "NONE". The type is written to the model first because
        // AssignAgent is given the model itself.
        mCurrentAgent.AgentType = "NONE";
        SingletonMonoBehaviour<AgentsManager>.Instance.AssignAgent(mCurrentAgent);
    }

    /// <summary>
    ///     Called when the user selects the Demon Stalker
    /// </summary>
    /// <param name="go"></param>
    private void OnHireCashAgent(GameObject go) {
        // "cash" is the Demon Stalker type. It must match the keys used in AgentSkills and
        // SkillLevellingDict.
        mCurrentAgent.AgentType = "cash";
        SingletonMonoBehaviour<AgentsManager>.Instance.AssignAgent(mCurrentAgent);
    }

    /// <summary>
    ///     Called when the user selects the Street Mage
    /// </summary>
    /// <param name="go"></param>
    private void OnHireAethrynAgent(GameObject go) {
        // "aethyr" is the Street Mage type and must match the same keys.
        mCurrentAgent.AgentType = "aethyr";
        SingletonMonoBehaviour<AgentsManager>.Instance.AssignAgent(mCurrentAgent);
    }

    /// <summary>
    ///     Called when the user hits the collect button
    /// </summary>
    private void OnCollectClick(GameObject go) {
        SingletonMonoBehaviour<AgentsManager>.Instance.Collect(mCurrentAgent);
    }

    /// <summary>
    ///     Updates the display with the current agent popover data
    /// </summary>
    private void UpdateDisplay() {

        // update the levels of the hire agents
        cashAgentLevelLabel.text = "Level: " + (mCurrentAgent.AgentSkills.ContainsKey("cash") ? mCurrentAgent.AgentSkills["cash"].Level : 1);
        // As with cash, a type with no skill entry shows "Level: 1".
        aethyrAgentLevelLabel.text = "Level: " + (mCurrentAgent.AgentSkills.ContainsKey("aethyr") ? mCurrentAgent.AgentSkills["aethyr"].Level : 1);

        // update the display of the current agent
        locationName.text = mCurrentAgent.Location == null ? string.Empty : mCurrentAgent.Location.Name;
        agentName.text = mCurrentAgent.Player.Name;

        if (mCurrentAgent.AgentType == "cash") {
            agentType.text = "Demon Stalker";
            typeIcon.spriteName = "icon_cash";
        } else if (mCurrentAgent.AgentType == "aethyr") {
            agentType.text = "Street Mage";
            typeIcon.spriteName = "icon_mana";
        } else {
            // An unassigned ("NONE") agent has no type to show.
            agentType.text = string.Empty;
            typeIcon.spriteName = string.Empty;
        }

        agentLevel.text = "Level: " + mCurrentAgent.ActiveSkillLevel;

        // With no active type there is no skill to look up, so the level bar and its label are
        // hidden.
        if (mCurrentAgent.AgentType == "NONE") {
            NGUITools.SetActive(agentLevelProgress.gameObject, false);
            NGUITools.SetActive(agentLevelPercentage.gameObject, false);

        } else {
            NGUITools.SetActive(agentLevelProgress.gameObject, true);
            NGUITools.SetActive(agentLevelPercentage.gameObject, true);

            // get the skill of the active agent type
            var activeSkill = mCurrentAgent.AgentSkills[mCurrentAgent.AgentType];
            int currentSkillXP = activeSkill.XP;
            // For example, 40 XP against 160 required gives a bar at 0.25. A 0 requirement shows
            // an empty bar instead of dividing by zero.
            int levelTotalXP = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict[mCurrentAgent.AgentType][activeSkill.Level].XPRequired;

            // xp toward next level from zero to one for levelling
            if (levelTotalXP != 0) {
                agentLevelProgress.sliderValue = (float)currentSkillXP / levelTotalXP;
            } else {
                agentLevelProgress.sliderValue = 0;
            }
            agentLevelPercentage.text = activeSkill.XP + "/"+ SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict[
                                mCurrentAgent.AgentType][mCurrentAgent.ActiveSkillLevel].XPRequired;
        }

        // This is the span from last collection to full, used as the divisor for progress. It must
        // be set before UpdateCollectionDisplay runs.
        mTimeDiff = mCurrentAgent.FullTime.Subtract(mCurrentAgent.LastCollected);

        UpdateCollectionDisplay();
    }

    private void UpdateCollectionDisplay() {
        if (mCurrentAgent.AgentType != "NONE") {

            NGUITools.SetActive(agentCollectionProgress.gameObject, true);
            NGUITools.SetActive(collectionCountdown.gameObject, true);
            NGUITools.SetActive(agentCollectionPercentage.gameObject, true);

            // Negative once FullTime has passed. With 3600 s in mTimeDiff and 900 s left, progress
            // is 0.75.
            var timeToFull = mCurrentAgent.FullTime.Subtract(DateTime.Now);

            // calculate the agent progress
            float progress = 1.0f - (float)(timeToFull.TotalSeconds / mTimeDiff.TotalSeconds);
            agentCollectionProgress.sliderValue = progress;
            // Parts are not zero-padded, and whole days are dropped from the hours.
            collectionCountdown.text = (timeToFull.Hours + ":" + timeToFull.Minutes + ":" + timeToFull.Seconds);
            // Progress passes 1 after FullTime, but the clamp holds the amount at FullAmount.
            agentCollectionPercentage.text = Mathf.FloorToInt(Mathf.Clamp(mCurrentAgent.FullAmount * progress, 0, mCurrentAgent.FullAmount)) + "/" + mCurrentAgent.FullAmount;

            //set status to stop the countdown at 0.
            if (timeToFull.TotalSeconds < 0) {
                // After the time is reached the countdown is hidden instead of showing negative
                // parts.
                NGUITools.SetActive(collectionCountdown.gameObject, false);
            } else {
                NGUITools.SetActive(collectionCountdown.gameObject, true);
            }
        } else {
            NGUITools.SetActive(agentCollectionProgress.gameObject, false);
            NGUITools.SetActive(collectionCountdown.gameObject, false);
            NGUITools.SetActive(agentCollectionPercentage.gameObject, false);
        }
    }

    private void Update() {
        // There is no IsFull check here, so refreshing keeps running after the helper is full,
        // with the amount label held at FullAmount.
        if (mCurrentAgent == null || mCurrentAgent.AgentType == "NONE") return;

        UpdateCollectionDisplay();
    }
}
