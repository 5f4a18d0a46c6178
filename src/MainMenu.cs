/*
 * Main menu navbar. SetTab checks the checkbox matching the requested navbar state, and
 * SetMissionIcon forwards the active mission count to the badge. Every frame the market indicator
 * is shown only during the tutorial steps "buy_potion" or "buy_gun" while the market is not open.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour 
{
    public UIPanel MapPanel;
    public UIPanel MarketPanel;
    public UIPanel MissionsPanel;
    public UIPanel MorePanel;
    public UIPanel NewsPanel;

    public UICheckbox mapCheckbox;
    public UICheckbox newsCheckbox;
    public UICheckbox missionsCheckbox;
    public UICheckbox marketCheckbox;
    public UICheckbox moreCheckbox;

    public UITexture indicatorSprite;

    public UINotificationBadge missionBadge;
	
	private bool mMarketOpen;
	
	public bool MarketOpen{set{mMarketOpen = value;}}
 
    /// <summary>
    /// A state not listed here leaves every checkbox as it was.
    /// </summary>
    public void SetTab(DDWidgetController.NavbarState newState)
    {
        if (newState == DDWidgetController.NavbarState.Map)
        {
            mapCheckbox.isChecked = true;
        }
        else if (newState == DDWidgetController.NavbarState.News)
        {
            newsCheckbox.isChecked = true;
        }
        else if (newState == DDWidgetController.NavbarState.Missions)
        {
            missionsCheckbox.isChecked = true;
        }
        else if (newState == DDWidgetController.NavbarState.Market)
        {
            marketCheckbox.isChecked = true;
        }
        else if (newState == DDWidgetController.NavbarState.More)
        {
            moreCheckbox.isChecked = true;
        }
    }
	
	public void SetMissionIcon(int numActive)
	{
		missionBadge.SetIcon(numActive);
	}
	
	public void EnableMarketIndicator(bool enable)
	{
		NGUITools.SetActive(indicatorSprite.gameObject, enable);
	}
	
	void Update(){
		// Runs every frame, so a value set by EnableMarketIndicator is replaced on the next frame
		// by this tutorial check.
		if((TutorialManager.Instance.IndicatorState == "buy_potion" || TutorialManager.Instance.IndicatorState == "buy_gun") && !mMarketOpen && TutorialManager.Instance.InTutorial)
		{
			NGUITools.SetActive(indicatorSprite.gameObject, true);
		}
		else
		{
			NGUITools.SetActive(indicatorSprite.gameObject, false);
		}
	}
}
