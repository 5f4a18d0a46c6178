/*
 * Lists currency packs by category on the banker screen. OnNavigate subscribes to purchase results
 * and opens on credits, and checkbox clicks switch category by the checkbox parent's name.
 * ChangeCategory replaces the cells with one per CurrencyPackModel whose Currency matches, then
 * Reset waits four frames before repositioning the table and hiding the loading overlay. Update
 * keeps the three balance labels equal to the player's balances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBankerScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject prefab;
	[SerializeField]
	private GameObject grid;
	[SerializeField]
	private GameObject creditsCheck;
	[SerializeField]
	private GameObject aethyrCheck;
	[SerializeField]
	private GameObject cashCheck;
	[SerializeField]
	private UILabel creditsLabel;
	[SerializeField]
	private UILabel aethyrLabel;
	[SerializeField]
	private UILabel cashLabel;
	[SerializeField]
	private UIDraggablePanel mDraggablePanel;
	[SerializeField]
	private UIPanel conversionPopup;
	public UISlicedSprite background;
	/// <summary>
	/// Holds the cells for the current category; ChangeCategory destroys and clears them before
	/// adding new ones.
	/// </summary>
	private List<UIBankerCell> mBankerCells = new List<UIBankerCell>();
	private UITable mUITable;
	private void Start()
	{
		UIEventListener.Get(creditsCheck).onClick += OnButtonClick;
		UIEventListener.Get(aethyrCheck).onClick += OnButtonClick;
		UIEventListener.Get(cashCheck).onClick += OnButtonClick;
		mUITable = grid.GetComponent<UITable>();
	}

    void PreNavigate()
    {
		DDOverlay.DisplayOverlay();
    }

	private void OnNavigate()
	{
		SingletonMonoBehaviour<MobageManager>.Instance.ToggleBankButton(true);
        // The matching unsubscribe happens in OnDismiss, so each navigate must be paired with a
        // dismiss.
        SingletonMonoBehaviour<MarketManager>.Instance.OnPurchaseCurrencyPack += OnPurchaseCurrencyPack;
		ChangeCategory("credits");
		UICheckbox checkbox = creditsCheck.GetComponent<UICheckbox>();
		checkbox.isChecked = true;
    }

	private void OnDismiss()
	{
		DDOverlay.HideOverlay();
		UIBankerCell[] arrUIBankerCell = grid.GetComponentsInChildren<UIBankerCell>();
		foreach(UIBankerCell cell in arrUIBankerCell)
		{
			// Releases each cell image by texture name, matching the loads made in ChangeCategory.
			SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(cell.image.mainTexture.name);
		}
		SingletonMonoBehaviour<MobageManager>.Instance.ToggleBankButton(false);
		SingletonMonoBehaviour<MarketManager>.Instance.OnPurchaseCurrencyPack -= OnPurchaseCurrencyPack;
	}

	private void OnButtonClick(GameObject go)
	{
		UICheckbox checkbox = go.GetComponent<UICheckbox>();
		checkbox.isChecked = true;
		// The category comes from the parent object's name, so parents must be named "credits",
		// "cash" or "aethyr" to match the switch and the packs' Currency values.
		ChangeCategory(go.transform.parent.name);
	}
	
	private void ChangeCategory(string category)
	{
		// Every call starts Reset, which hides this overlay again.
		LoadingOverlay.Show();
        string icon = string.Empty;
		string color = string.Empty;
        // An unknown category leaves icon and color empty, but cells are still built for any packs
        // whose Currency matches.
        switch (category)
        {
            case "credits":
                icon = "icon_eldercoins";
				color = "[ff2586]";
                break;
            case "cash":
                icon = "icon_cash";
				color = "[75ff45]";
                break;
            case "aethyr":
                icon = "icon_mana";
				color = "[45f8ff]";
                break;
        }
		for(int i=0; i < mBankerCells.Count; ++i)
		{
			NGUITools.Destroy(mBankerCells[i].gameObject);
		}
		
		mBankerCells.Clear();
		foreach (CurrencyPackModel model in SingletonMonoBehaviour<GameDataManager>.Instance.CurrencyPurchaseDict.Values)
		{
			if (model.Currency == category)
			{
				GameObject banker = NGUITools.AddChild(grid, prefab);
				if (banker != null)
				{
					UIBankerCell bankerCell = banker.GetComponent<UIBankerCell>();
                    // Icon and color are set before model because the model setter fills the
                    // labels straight away.
                    bankerCell.currencyIcon = icon;
					bankerCell.color = color;
                    bankerCell.model = model;
					// The cell's image is passed as stored data for OnLoadIconTexture to fill.
					SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(model.Image, "Textures/Market/Placeholder/itm_placeholder", "Textures/Market", OnLoadIconTexture, bankerCell.image);
					UIAnchor uiAnchor = banker.gameObject.GetComponent<UIAnchor>();
					uiAnchor.widgetContainer = background;
					mBankerCells.Add(bankerCell);	
				}
			}
		}
		StartCoroutine(Reset());
	}

	private void OnPurchaseCurrencyPack(bool success)
    {
        // The bank button is turned off and on after every purchase result; the success popup
        // shows only when success is true.
        SingletonMonoBehaviour<MobageManager>.Instance.ToggleBankButton(false);
        SingletonMonoBehaviour<MobageManager>.Instance.ToggleBankButton(true);
        if (success)
        {
			GenericPopup.Show("Purchase Currency Pack", "Successfully purchased.");
        }
    }
    

	private void Update()
	{
		// Labels are parsed each frame, so they must hold plain integer text or int.Parse throws.
		if(int.Parse(creditsLabel.text) != SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Credits)
		{
			creditsLabel.text = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Credits.ToString();
		}
		if(int.Parse(cashLabel.text) != SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Cash)
		{
			cashLabel.text = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Cash.ToString();
		}
		if(int.Parse(aethyrLabel.text) != SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Aethyr)
		{
			aethyrLabel.text = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Aethyr.ToString();
		}
	}

	private void OnLoadIconTexture(Texture2D response, object storedData, bool final)
	{
		if (response == null) return;
		UITexture tex = storedData as UITexture;
		tex.material = null;
		tex.mainTexture = response;
	}
	
	private IEnumerator Reset()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		mUITable.Reposition();
		if(mDraggablePanel != null)
		{
			mDraggablePanel.ResetPosition();
			mDraggablePanel.repositionClipping = true;
		}
		
		LoadingOverlay.Hide();
	}
	
	/// <summary>
	/// The target type is set before Navigate so the popup's OnNavigate can read it.
	/// </summary>
	public void CashConvert(GameObject go)
	{
		UIConversionPopup conversionUI = conversionPopup.GetComponent<UIConversionPopup>();
		conversionUI.CurrencyType = "cash";
		NavigationPanel.Navigate(conversionPopup, NavigationButton.NavigationType.ShowPanelOnTop, true);
	}
	
	public void AethyrConvert(GameObject go)
	{
		UIConversionPopup conversionUI = conversionPopup.GetComponent<UIConversionPopup>();
		conversionUI.CurrencyType = "aethyr";
		NavigationPanel.Navigate(conversionPopup, NavigationButton.NavigationType.ShowPanelOnTop, true);
	}	
}
