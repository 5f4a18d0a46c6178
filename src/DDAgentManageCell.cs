using System;
using UnityEngine;

/// <summary>
///     This is the class that will be attached to each manage list cell
/// </summary>
public class DDAgentManageCell : MonoBehaviour {

    // Serialised fields/variables
    [SerializeField] private UITexture avatarImage;
    [SerializeField] private UILabel nameLbl;
    [SerializeField] private UILabel location;
    [SerializeField] private UILabel type;
    [SerializeField] private UISprite typeIcon;
    [SerializeField] private UISlider progressSlider;
    [SerializeField] private UILabel progressLabel;
    [SerializeField] private UILabel level;

    [SerializeField] private UISlider agentProgress;
    [SerializeField] private UILabel agentProgressLabel;
    [SerializeField] private UILabel timeRemaining;

    //For the bonus items
    [SerializeField] private GameObject bonusItems;

    [SerializeField] private GameObject manageButton;
    [SerializeField] private GameObject collectButton;

    // variables for the cell
    private TimeSpan mTimeDiff;
    private AgentsModel mAgentModel;
    private DDAgentScreenManage mAgentScreen;

    /// <summary>
    ///     A setter for the agent data model
    /// </summary>
    public AgentsModel agentModel {
        get { return mAgentModel; }
        set {
            mAgentModel = value;
            UpdateDisplay();
        }
    }

    public DDAgentScreenManage agentScreen {
        get { return mAgentScreen; }
        set { mAgentScreen = value; }
    }

    /// <summary>
    ///     Use this for initialization
    /// </summary>
    public void Start() {

        UIEventListener.Get(manageButton).onClick += OnManageClick;
        UIEventListener.Get(collectButton).onClick += OnCollectClick;
    }

    /// <summary>
    ///     Called when this component is enabled
    /// </summary>
    public void OnEnable() {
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

    private void UpdateCollectionDisplay() {

        if (mAgentModel.AgentType != "NONE") {
            NGUITools.SetActive(agentProgress.gameObject, true);
            NGUITools.SetActive(agentProgressLabel.gameObject, true);
            NGUITools.SetActive(timeRemaining.gameObject, true);

            // Time left until the helper is full, measured against the local clock. It goes
            // negative once FullTime has passed.
            var timeToFull = mAgentModel.FullTime.Subtract(DateTime.Now);

            // calculate the agent progress
            float progress = 1.0f - (float)(timeToFull.TotalSeconds / mTimeDiff.TotalSeconds);
            // Progress is 1 - timeToFull / mTimeDiff. For example, with 3600 s from LastCollected
            // to FullTime and 900 s left, progress is 0.75. With FullAmount 200, the label shows
            // 150/200. Past FullTime, progress exceeds 1, but the clamp keeps the label at
            // FullAmount.
            agentProgress.sliderValue = progress;
            // Parts are not zero-padded, so the text looks like 1:5:9. TimeSpan.Hours excludes
            // whole days, so a wait longer than 24 hours shows only the remainder.
            timeRemaining.text = timeToFull.Hours + ":" + timeToFull.Minutes + ":" + timeToFull.Seconds;
            agentProgressLabel.text = Mathf.FloorToInt(Mathf.Clamp(mAgentModel.FullAmount * progress, 0, mAgentModel.FullAmount)) + "/" + mAgentModel.FullAmount;

            //set status to stop the countdown at 0.
            if (timeToFull.TotalSeconds < 0) {
                // Once the time has passed, the countdown is hidden rather than showing negative
                // parts.
                NGUITools.SetActive(timeRemaining.gameObject, false);
            } else {
                NGUITools.SetActive(timeRemaining.gameObject, true);
            }
        } else {
            NGUITools.SetActive(agentProgress.gameObject, false);
            NGUITools.SetActive(agentProgressLabel.gameObject, false);
            NGUITools.SetActive(timeRemaining.gameObject, false);
        }
    }

    private void Update() {
        // Per-frame refresh stops once the helper is full, so the bar and label keep their last
        // drawn values. There is no refresh before a model is set, or for an unassigned ("NONE")
        // helper.
        if (mAgentModel == null || mAgentModel.IsFull || mAgentModel.AgentType == "NONE")
            return;

        UpdateCollectionDisplay();
    }

    /// <summary>
    ///     Updates the display with the data model
    /// </summary>
    private void UpdateDisplay() {
        // A response can arrive before any model has been assigned.
        if (mAgentModel == null)
            return;

        nameLbl.text = mAgentModel.Player.Name;
        location.text = mAgentModel.Location.Name;

        if (mAgentModel.AgentType == "cash") {
            type.text = "Demon Stalker";
            typeIcon.spriteName = "icon_cash";
        } else {
            type.text = "Street Mage";
            typeIcon.spriteName = "icon_mana";
        }

        level.text = "Level: " + mAgentModel.ActiveSkillLevel;

        // An unassigned helper has no active skill. The lookups below need AgentSkills to hold
        // AgentType, and SkillLevellingDict to hold that type and level.
        if (mAgentModel.AgentType == "NONE") return;

        // get the skill of the active agent type
        var activeSkill = mAgentModel.AgentSkills[mAgentModel.AgentType];
        int currentSkillXP = activeSkill.XP;

        // XPRequired is the XP needed at the current level. For example, 40 XP of 160 fills the
        // bar to 0.25.
        int levelTotalXP = SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict
                                [mAgentModel.AgentType]
                                [activeSkill.Level].XPRequired;

        // xp toward next level from zero to one for levelling
        if (levelTotalXP != 0) {
            // A level needing 0 XP would divide by zero, so the bar shows empty instead.
            progressSlider.sliderValue = (float)currentSkillXP / levelTotalXP;
        } else {
            progressSlider.sliderValue = 0;
        }

        progressLabel.text = activeSkill.XP + "/" +
                             SingletonMonoBehaviour<GameDataManager>.Instance.SkillLevellingDict
                                 [mAgentModel.AgentType][mAgentModel.ActiveSkillLevel].XPRequired;

        // set up the collection timer
        mTimeDiff = mAgentModel.FullTime.Subtract(mAgentModel.LastCollected);

        //set status to disable and hide
        NGUITools.SetActive(bonusItems, false);

        // mTimeDiff must be set before this call, since progress divides by it.
        UpdateCollectionDisplay();
    }

    private void OnManageClick(GameObject obj) {
        if (mAgentScreen != null)
            mAgentScreen.OnManageClick(mAgentModel);
    }

    private void OnCollectClick(GameObject obj) {
        // Collect goes straight to AgentsManager, so it works even when no screen is set.
        SingletonMonoBehaviour<AgentsManager>.Instance.Collect(mAgentModel);
    }
}
