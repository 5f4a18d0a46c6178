/*
 * One row in the haven search results. Populate stripes the background, sizes the labels and fills
 * them from a HavenModel, and a click asks LocationManager for that haven's info. Every enabled
 * cell listens to the same OnGetHavenInfo event, so each response is filtered down to the cell
 * whose haven matches. That cell fills the view panel and switches to it, unless the haven is the
 * player's own, which DDHavenSearchPanel handles.
 */
using UnityEngine;

public class DDHavenSearchCell : MonoBehaviour
{
	public UIPanel havenViewPanel;
	public UISprite Background;
	public UILabel nameLabel;
	public UILabel membersLabel;
	public UILabel typeLabel;
	private HavenModel mHaven;
	public AudioSource clickSound;
	
	private void OnEnable()
	{
		SingletonMonoBehaviour<LocationManager>.Instance.OnGetHavenInfo += this.OnGetHavenResponse;
	}
	
	private void OnDisable()
	{
		SingletonMonoBehaviour<LocationManager>.Instance.OnGetHavenInfo -= this.OnGetHavenResponse;
	}
	
	public void Populate(HavenModel haven, int index)
	{
		// Odd indexes get white and even ones grey, so row 0 is grey and row 1 white.
		this.Background.color = ((index % 2 != 0) ? Color.white : Color.grey);
		// Label width is the background's x scale less 84; for example, a scale of 400 gives 316.
		this.nameLabel.lineWidth = (int)this.Background.transform.localScale.x - 84;
		this.membersLabel.lineWidth = (int)this.Background.transform.localScale.x - 84;
		this.typeLabel.lineWidth = (int)this.Background.transform.localScale.x - 84;
		this.mHaven = haven;
		this.nameLabel.text = haven.Location.Name;
		this.membersLabel.text = haven.MemberCount.ToString();
		this.typeLabel.text = "Haven";
	}
	
	private void OnClick(GameObject sender)
	{
		SingletonMonoBehaviour<LocationManager>.Instance.HavenGetInfo(this.mHaven);
	}
	
	private void OnGetHavenResponse(HavenModel haven)
	{
		// Reference comparison: only the cell that requested this haven reacts, and never for the
		// player's own haven.
		if (haven == this.mHaven && haven != SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven)
		{
			this.havenViewPanel.GetComponent<DDHavenViewPanel>().UpdateHavenInfo(haven);
			NavigationPanel.Navigate(this.havenViewPanel, NavigationButton.NavigationType.SwitchToPanel, true);
			this.clickSound.Play();
		}
	}
}
