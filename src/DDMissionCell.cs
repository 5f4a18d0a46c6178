/*
 * One row in the missions list. SetData fills the labels from a MissionModel, and a click asks
 * MissionManager for that mission's details. The reply is broadcast to every live cell, and only
 * the cell whose mission id matches opens the info panel. The cell subscribes in Start,
 * unsubscribes in OnDestroy and relies on missionInfoPanel being assigned by whoever creates it.
 */
using UnityEngine;


public class DDMissionCell : MonoBehaviour
{
    public UILabel  Name;                   // quest name
    public UILabel  Reward;                 // end rewards text
    public UILabel  Progress;               // current progress text
    public UISprite Icon;                   // quest status icon
    public GameObject CompletedStamp;
    public UIPanel missionInfoPanel;
    public AudioSource clickSound;
    
    private MissionModel mMission;          // mission data
    
    void Start()
    {
        SingletonMonoBehaviour<MissionManager>.Instance.OnMissionDetails += OnMissionDetails;
    }
    
    void OnDestroy()
    {
        SingletonMonoBehaviour<MissionManager>.Instance.OnMissionDetails -= OnMissionDetails;
    }
    
    void OnMissionDetails(MissionDetailsModel details)
    {
        // Every cell receives every details reply, so this id check stops the other cells from
        // opening the panel.
        if (mMission.Id == details.Id)
        {
            NavigationPanel.Navigate(missionInfoPanel, NavigationButton.NavigationType.ShowPanelOnTop);
            missionInfoPanel.GetComponent<DDMissionInfo>().SetData(mMission, details, false);
        }
    }
    
    public void SetData(MissionModel mission)
    {
        mMission = mission;
        
        Name.text = mission.Title;
        Progress.text = mission.Progress;
        
        if (mission.Status == "complete.")
        {
            SetCompletedStamp();
        }
        
        Reward.text = string.Empty;
        
        for (int i = 0; i < mission.Rewards.size; i++)
        {
            // Rewards are joined with a comma between items, so A and B become "A, B" with no
            // trailing separator.
            Reward.text += mission.Rewards[i];
            
            if (i < mission.Rewards.size - 1)
            {
                Reward.text += ", ";
            }
        }
    }
    
    public void OnCellClick(GameObject sender)
    {
        SingletonMonoBehaviour<MissionManager>.Instance.GetMissionDetails(mMission);
        clickSound.Play();
    }
    
    void SetCompletedStamp()
    {
        GameObject newStamp = NGUITools.AddChild(this.gameObject, CompletedStamp);
        newStamp.name = "Completed Stamp";
    }
}
