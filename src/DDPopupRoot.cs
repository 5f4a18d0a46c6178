/*
 * Listens to MissionManager script operations for its whole lifetime. For a mission update that
 * carries a mission, it shows the mission info popup on top, fills it with that mission and then
 * calls ReadyForScript("System", true).
 */
using UnityEngine;

public class DDPopupRoot : MonoBehaviour
{
    public UIPanel missionInfoPopup;
    // Use this for initialization
    void Start()
    {
        SingletonMonoBehaviour<MissionManager>.Instance.OnScript += ShowMissionUpdate;
    }
    void OnDestroy()
    {
        SingletonMonoBehaviour<MissionManager>.Instance.OnScript -= ShowMissionUpdate;
    }
    void ShowMissionUpdate(ScriptOperationModel scriptOperation)
    {
        if (scriptOperation.Operation == ScriptOperationModel.ScriptOperation.MissionUpdate && scriptOperation.Mission!=null)
        {
            NavigationPanel.Navigate(missionInfoPopup, NavigationButton.NavigationType.ShowPanelOnTop, true);
            missionInfoPopup.GetComponent<DDMissionInfo>().SetData(null, scriptOperation.Mission, true);
            SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("System", true);
        }
    }
}
