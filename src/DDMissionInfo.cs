/*
 * Popup that shows one mission's details and lets the player close it, replay its story or claim
 * its reward. SetData picks the visible buttons from ClaimReward and isScriptPopup and fills the
 * labels. MissionManager's OnReplayScript and OnClaimReward events are subscribed while the panel
 * is navigated, and each one dismisses the popup once its action completes. The popup also
 * switches MissionManager's "Mission" script readiness: off before navigation, and back on after
 * dismissal or in SetData when the popup is not a script popup.
 */
using UnityEngine;
using System;

public class DDMissionInfo : MonoBehaviour
{
    // public shit
    public UIPanel scrollPanel;
    public GameObject ScrollGrid;
    public GameObject TableCellPrefab;
    public GameObject BackgroundRef;
    
    public GameObject _CloseButton;
    public GameObject _OkayButton;
    public GameObject _StoryButton;
    public GameObject _RewardButton;
    
    public UILabel titleLabel;
    public UILabel progressLabel;
    public UILabel timeLabel;
    public UILabel tasksLabel;
    public UILabel rewardsLabel;
    public UILabel descriptionTitle;
    public UILabel descriptionLabel;
    public UILabel instructionsTitle;
    public UILabel instructionsLabel;
    
    public UITexture completedLabel;
    
    public UIPanel missionPanel;
    public UIPanel rewardsPanel;
    
    // private shit
    private MissionModel        mMission;
    private MissionDetailsModel mMissionDetails;
    
    void PreNavigate()
    {
        // Marks "Mission" as not ready for scripts before the panel appears; OnDismiss and SetData
        // turn it back on.
        SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("Mission", false);
    }
    
    void OnNavigate()
    {
        SingletonMonoBehaviour<MissionManager>.Instance.OnReplayScript += OnReplayScript;
        SingletonMonoBehaviour<MissionManager>.Instance.OnClaimReward += OnClaimReward;
        
        // The scroll is reset on each navigation, so a reopened popup does not keep the position
        // left by the previous mission.
        UIDraggablePanel draggablePanel = scrollPanel.GetComponent<UIDraggablePanel>();
        
        if (draggablePanel != null)
        {
            draggablePanel.ResetPosition();
            draggablePanel.repositionClipping = true;
        }
    }
    
    void OnDismiss()
    {
        SingletonMonoBehaviour<MissionManager>.Instance.OnReplayScript -= OnReplayScript;
        SingletonMonoBehaviour<MissionManager>.Instance.OnClaimReward -= OnClaimReward;
        SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("Mission", true);
    }
    
    public void SetData(MissionModel mission, MissionDetailsModel details, bool isScriptPopup = false)
    {
        mMission = mission;
        mMissionDetails = details;
        
        // A claimable reward shows only the reward button; otherwise a script popup shows Okay,
        // and a normal popup shows Close and Story.
        NGUITools.SetActive(_CloseButton, !details.ClaimReward && !isScriptPopup);
        NGUITools.SetActive(_OkayButton, !details.ClaimReward && isScriptPopup);
        NGUITools.SetActive(_StoryButton, !details.ClaimReward && !isScriptPopup);
        NGUITools.SetActive(_RewardButton, details.ClaimReward);
        
        NavigationProperties navigationProperties = this.gameObject.GetComponent<NavigationProperties>();
        
        // While a reward waits to be claimed, the panel cannot be dismissed.
        navigationProperties.canBeDismissed = (!details.ClaimReward);

        if (isScriptPopup == false)
        {
            SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("Mission", true);
        }
        
        titleLabel.text = details.Title;
        descriptionLabel.text = details.Description;
        // Section titles are hidden when their text is null or empty.
        NGUITools.SetActive(descriptionTitle.gameObject, (details.Description != null && details.Description != string.Empty));
        instructionsLabel.text = details.Instructions;
        NGUITools.SetActive(instructionsTitle.gameObject, (details.Instructions != null && details.Instructions != string.Empty));
        progressLabel.text = details.Progress;
        
        NGUITools.SetActive(completedLabel.gameObject, details.ClaimReward);
        
        tasksLabel.text = string.Empty;
        
        for (int i = 0; i < details.Tasks.size; i++)
        {
            // Each task loses its backslashes and gets a bullet, with line breaks only between
            // tasks, so two tasks give two bulleted lines and no trailing newline.
            tasksLabel.text += "• " + details.Tasks[i].Replace("\\", string.Empty);
            
            if (i < details.Tasks.size - 1)
            {
                tasksLabel.text += "\n";
            }
        }
        
        rewardsLabel.text = string.Empty;
        
        for (int i = 0; i < details.Rewards.size; i++)
        {
            rewardsLabel.text += details.Rewards[i];
            
            if (i < details.Rewards.size - 1)
            {
                rewardsLabel.text += "\n";
            }
        }
        
        // Reset again after the labels change, since the new text changes what the scroll panel
        // holds.
        UIDraggablePanel draggablePanel = scrollPanel.GetComponent<UIDraggablePanel>();
        
        if (draggablePanel != null)
        {
            draggablePanel.ResetPosition();
            draggablePanel.repositionClipping = true;
        }
    }
    
    void OnStoryClick(GameObject sender)
    {
        // Starts the replay, then dismisses both this popup and the missions panel beneath it.
        SingletonMonoBehaviour<MissionManager>.Instance.ReplayScript(mMission);
        NavigationPanel.Navigate(this.GetComponent<UIPanel>(), NavigationButton.NavigationType.DismissPanel);
        NavigationPanel.Navigate(missionPanel, NavigationButton.NavigationType.DismissPanel);
    }
    
    void OnReplayScript()
    {
        NavigationPanel.Navigate(this.GetComponent<UIPanel>(), NavigationButton.NavigationType.DismissPanel);
    }
    
    void OnRewardsClick(GameObject sender)
    {
        SingletonMonoBehaviour<MissionManager>.Instance.ClaimReward(mMissionDetails);
    }
    
    void OnClaimReward()
    {
        NavigationPanel.Navigate(this.GetComponent<UIPanel>(), NavigationButton.NavigationType.DismissPanel);
    }
}
