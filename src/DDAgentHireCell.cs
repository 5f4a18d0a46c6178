using UnityEngine;

/// <summary>
///     This is the class that will be attached to each hire list cell
/// </summary>
public class DDAgentHireCell : MonoBehaviour {
    // Serialised fields/variables
    [SerializeField]
    private UITexture avatarImage;
    [SerializeField]
    private UILabel nameLbl;
    [SerializeField]
    private UILabel levelDemonStalker;
    [SerializeField]
    private UILabel levelStreetMage;
    [SerializeField]
    private GameObject assignButton;

    // variables for the cell
    private AgentsModel mAgentModel;
    private DDAgentScreenHire mAgentScreen;

    /// <summary>
    ///     A setter for the agent data model
    /// </summary>
    public AgentsModel agentModel {
        get { return mAgentModel; }
        // Assigning a model redraws the cell straight away, so the model must be set before the
        // cell is shown.
        set {
            mAgentModel = value;
            UpdateDisplay();
        }
    }

    public DDAgentScreenHire agentScreen {
        get { return mAgentScreen; }
        set { mAgentScreen = value; }
    }

    /// <summary>
    ///     Use this for initialization
    /// </summary>
    public void Start() {
        UIEventListener.Get(assignButton).onClick += OnRightButtonClick;
    }

    /// <summary>
    ///     Called when this component is enabled
    /// </summary>
    public void OnEnable() {
        // Redraws this cell whenever an Agent/List response arrives. It only listens while
        // enabled, because OnDisable removes the handler.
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
    ///     Updates the display with the data model
    /// </summary>
    private void UpdateDisplay() {
        // A response can arrive before any model has been assigned.
        if (mAgentModel == null)
            return;

        nameLbl.text = mAgentModel.Player.Name;

        // Skills are keyed by resource type, "cash" or "aethyr". A helper with no entry for a type
        // shows level 1, as "[1]".
        if (mAgentModel.AgentSkills.ContainsKey("cash"))
            levelDemonStalker.text = "[" + mAgentModel.AgentSkills["cash"].Level + "]";
        else levelDemonStalker.text = "[1]";

        if (mAgentModel.AgentSkills.ContainsKey("aethyr"))
            levelStreetMage.text = "[" + mAgentModel.AgentSkills["aethyr"].Level + "]";
        else levelStreetMage.text = "[1]";
    }

    private void OnRightButtonClick(GameObject obj) {
        // A click before the owning screen has been set does nothing.
        if (mAgentScreen != null)
            mAgentScreen.OnAssignClick(mAgentModel);
    }
}
