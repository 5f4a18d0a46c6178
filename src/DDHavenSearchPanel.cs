/*
 * Lists havens returned by LocationManager searches. PreNavigate subscribes to the search and info
 * events, starts a UI refresh and asks for nearby havens; OnDismiss unsubscribes. Each result list
 * replaces all rows with freshly built DDHavenSearchCell objects wired to the view panel and the
 * scroll panel. navProps.ReadyToNavigate stays false from PreNavigate until the first results
 * arrive. Info for the player's own haven, requested by the manage button, opens the view panel
 * from here.
 */
using System;
using System.Collections;
using UnityEngine;

public class DDHavenSearchPanel : MonoBehaviour
{
	public UIPanel havenViewPanel;
	public UIPanel scrollPanel;
	public UIInput searchInput;
	public GameObject searchCellPrefab;
	public UIGrid searchGrid;
	public GameObject background;
	public GameObject manageButton;
	public NavigationProperties navProps;
	private BetterList<DDHavenSearchCell> mSearchCells = new BetterList<DDHavenSearchCell>();
	
	private void PreNavigate()
	{
		// Set back to true only at the end of PopulateHavenResults, so navigation waits for a
		// result list.
		this.navProps.ReadyToNavigate = false;
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenSearch += this.PopulateHavenResults;
		SingletonMonoBehaviour<LocationManager>.Instance.OnGetHavenInfo += this.OnGetHavenResponse;
		base.StartCoroutine(this.UpdateUI());
		this.OnNearbyClick(null);
	}
	
	private void OnDismiss()
	{
		SingletonMonoBehaviour<LocationManager>.Instance.OnHavenSearch -= this.PopulateHavenResults;
		SingletonMonoBehaviour<LocationManager>.Instance.OnGetHavenInfo -= this.OnGetHavenResponse;
	}
	
	private IEnumerator UpdateUI()
	{
		// Waits briefly and then to the end of a frame before reading the player's haven and
		// resetting the clip.
		yield return new WaitForSeconds(0.01f);
		yield return new WaitForEndOfFrame();
		// The manage button shows only while the player belongs to a haven.
		NGUITools.SetActive(this.manageButton, SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven != null);
		// Keeps the clip's y and height (w) and sets its x and width (z) to zero.
		this.scrollPanel.clipRange = new Vector4(0f, this.scrollPanel.clipRange.y, 0f, this.scrollPanel.clipRange.w);
		yield break;
	}
	
	public void OnManageClick(GameObject sender)
	{
		SingletonMonoBehaviour<LocationManager>.Instance.HavenGetInfo(SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven);
	}
	
	public void OnNearbyClick(GameObject sender)
	{
		// An empty query is what the nearby listing sends.
		SingletonMonoBehaviour<LocationManager>.Instance.HavenSearch(string.Empty);
	}
	
	public void OnSearchClick(GameObject sender)
	{
		SingletonMonoBehaviour<LocationManager>.Instance.HavenSearch(this.searchInput.text);
	}
	
	private void PopulateHavenResults(BetterList<HavenModel> havens)
	{
		// DestroyImmediate removes old rows at once, so the Reposition below sees only the new
		// children.
		for (int i = 0; i < this.mSearchCells.size; i++)
		{
			UnityEngine.Object.DestroyImmediate(this.mSearchCells[i].gameObject);
		}
		this.mSearchCells.Clear();
		for (int j = 0; j < havens.size; j++)
		{
			HavenModel havenModel = havens[j];
			GameObject cellObject = NGUITools.AddChild(this.searchGrid.gameObject, this.searchCellPrefab);
			DDHavenSearchCell cell = cellObject.GetComponent<DDHavenSearchCell>();
			cell.havenViewPanel = this.havenViewPanel;
			// The index j picks the row's stripe colour.
			cell.Populate(havenModel, j);
			this.mSearchCells.Add(cell);
			// Lets a drag on a row scroll the results panel.
			cell.Background.GetComponent<UIDragPanelContents>().draggablePanel = this.scrollPanel.GetComponent<UIDraggablePanel>();
		}
		this.searchGrid.Reposition();
		this.navProps.ReadyToNavigate = true;
	}
	
	private void OnGetHavenResponse(HavenModel haven)
	{
		// Only the player's own haven is handled here; DDHavenSearchCell handles the others.
		if (haven == SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven)
		{
			this.havenViewPanel.GetComponent<DDHavenViewPanel>().UpdateHavenInfo(haven);
			NavigationPanel.Navigate(this.havenViewPanel, NavigationButton.NavigationType.SwitchToPanel, true);
		}
	}
}
