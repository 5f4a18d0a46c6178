/*
 * Shows three faction images and lets the player join or leave a faction. OnEnable loads the three
 * textures through ResourceManager, sets each label to "Leave" for the player's current faction
 * and "Join" for the others, and shows the overlay; OnDisable undoes this. A faction click records
 * the faction in mSelectedFaction and opens either the leave panel or the change panel. The
 * buttons on those panels call PlayerManager.ChangeFaction with the stored faction or NONE. The
 * labels are rebuilt when the "Player"/"ChangeFaction" web service responds.
 */
using System;
using UnityEngine;

public class DDFactionPanel : MonoBehaviour
{
	#region Fields
	[SerializeField] private UITexture umberWulfFaction;
	[SerializeField] private UITexture knightsTemplarFaction;
	[SerializeField] private UITexture hellFireFaction;

	[SerializeField] private UILabel umberWulfFactionLabel;
	[SerializeField] private UILabel knightsTemplarFactionLabel;
	[SerializeField] private UILabel hellFireFactionLabel;

	[SerializeField] private GameObject umberWulfFactionBtn;
	[SerializeField] private GameObject knightsTemplarFactionBtn;
	[SerializeField] private GameObject hellFireFactionBtn;

	[SerializeField] private UIPanel changePanel;
	[SerializeField] private UIPanel leavePanel;

	[SerializeField] private GameObject changeBtn;
	[SerializeField] private GameObject leaveBtn;

	/// <summary>
	/// Set by the three faction click handlers and read only by ChangeFaction, so the change panel
	/// acts on whichever faction was clicked last; before any click it holds the enum's default
	/// value.
	/// </summary>
	private FactionType mSelectedFaction;

	#endregion Fields

	#region Methods

	private void Start()
	{
		// Handlers are attached once in Start rather than in OnEnable, so hiding and showing the
		// panel again does not stack duplicate subscriptions.
		UIEventListener.Get(umberWulfFactionBtn).onClick += UmberWulfFactionClicked;
		UIEventListener.Get(knightsTemplarFactionBtn).onClick += KnightsTemplarFactionClicked;
		UIEventListener.Get(hellFireFactionBtn).onClick += HellFireFactionClicked;

		UIEventListener.Get(changeBtn).onClick += ChangeFaction;
		UIEventListener.Get(leaveBtn).onClick += LeaveFaction;

		// Registers OnFactionChange for responses to the Player/ChangeFaction call, which is how
		// the labels learn about a change made through ChangeFaction or LeaveFaction.
		SingletonMonoBehaviour<WebServiceManager>.Instance.AddResponseHandler(OnFactionChange, "Player", "ChangeFaction");
	}

	/// <summary>
	/// Each LoadFile passes its target UITexture as the stored data, and OnDownload casts it back
	/// to know which widget receives the texture.
	/// </summary>
	private void OnEnable()
	{
		// Download images
		SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile("faction_hellfiresociety", string.Empty,
			"Textures/Factions", OnDownload, this.hellFireFaction, false);

		SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile("faction_knightstemplar", string.Empty,
			"Textures/Factions", OnDownload, this.knightsTemplarFaction, false);

		SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile("faction_umberwulf", string.Empty,
			"Textures/Factions", OnDownload, this.umberWulfFaction, false);

		// The player's faction matches at most one of the three values, so at most one label reads
		// "Leave"; with NONE all three read "Join".
		umberWulfFactionLabel.text = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Faction == FactionType.UMBR ? "Leave" : "Join";
		knightsTemplarFactionLabel.text = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Faction == FactionType.KNTS ? "Leave" : "Join";
		hellFireFactionLabel.text = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Faction == FactionType.HLFR ? "Leave" : "Join";

		DDOverlay.DisplayOverlay();
	}

	private void OnDisable()
	{
		DDOverlay.HideOverlay();
		// Unloads the same three names loaded in OnEnable, so every show and hide pairs a load
		// with an unload.
		SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile("faction_hellfiresociety", false, null);
		SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile("faction_knightstemplar", false, null);
		SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile("faction_umberwulf", false, null);
	}

	/// <summary>
	/// The final flag is not read, so every callback for a file replaces the widget's texture.
	/// </summary>
	private void OnDownload(Texture2D texture, object storedData, bool final)
	{
		// storedData is expected to be the UITexture handed to LoadFile in OnEnable.
		UITexture uiTexture = storedData as UITexture;
		// Material is cleared so the widget draws from mainTexture.
		uiTexture.material = null;
		uiTexture.mainTexture = texture;

	}

	/// <summary>
	/// Clicking the player's own faction opens the leave panel; any other faction opens the change
	/// panel.
	/// </summary>
	private void UmberWulfFactionClicked(GameObject go)
	{
		mSelectedFaction = FactionType.UMBR;
		if (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Faction == FactionType.UMBR)
		{
			NavigationPanel.Navigate(leavePanel, NavigationButton.NavigationType.ShowPanelOnTop, true);
		}
		else
		{
			NavigationPanel.Navigate(changePanel, NavigationButton.NavigationType.ShowPanelOnTop, true);
		}
	}

	/// <summary>
	/// Same pattern as UmberWulfFactionClicked, compared against KNTS.
	/// </summary>
	private void KnightsTemplarFactionClicked(GameObject go)
	{
		mSelectedFaction = FactionType.KNTS;
		if (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Faction == FactionType.KNTS)
		{
			NavigationPanel.Navigate(leavePanel, NavigationButton.NavigationType.ShowPanelOnTop, true);
		}
		else
		{
			NavigationPanel.Navigate(changePanel, NavigationButton.NavigationType.ShowPanelOnTop, true);
		}
	}

	/// <summary>
	/// Same pattern as UmberWulfFactionClicked, compared against HLFR.
	/// </summary>
	private void HellFireFactionClicked(GameObject go)
	{
		mSelectedFaction = FactionType.HLFR;
		if (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Faction == FactionType.HLFR)
		{
			NavigationPanel.Navigate(leavePanel, NavigationButton.NavigationType.ShowPanelOnTop, true);
		}
		else
		{
			NavigationPanel.Navigate(changePanel, NavigationButton.NavigationType.ShowPanelOnTop, true);
		}
	}

	private void ChangeFaction(GameObject go)
	{
		// Labels are not touched here; they change only when OnFactionChange runs on the server
		// response.
		SingletonMonoBehaviour<PlayerManager>.Instance.ChangeFaction(mSelectedFaction);
	}

	private void LeaveFaction(GameObject go)
	{
		// NONE leaves every faction, so once the response arrives all three labels read "Join".
		SingletonMonoBehaviour<PlayerManager>.Instance.ChangeFaction(FactionType.NONE);
	}

	/// <summary>
	/// success, response and timestamp are ignored; labels are rebuilt from the current player's
	/// faction whatever the outcome, so after a failed call they still show the faction the player
	/// holds.
	/// </summary>
	private void OnFactionChange(bool success, WebServiceResponseModel response, DateTime timestamp)
	{
		umberWulfFactionLabel.text = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Faction == FactionType.UMBR ? "Leave" : "Join";
		knightsTemplarFactionLabel.text = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Faction == FactionType.KNTS ? "Leave" : "Join";
		hellFireFactionLabel.text = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Faction == FactionType.HLFR ? "Leave" : "Join";
	}

	#endregion Methods
}
