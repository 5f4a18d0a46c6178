/*
 * Shows an event banner. UpdateDisplay requests the banner image, and OnImageDownload applies it
 * only once a final, non-null texture arrives. Clicks are routed by the message's PanelTransition
 * when newsRoot is set, and disabling the cell unloads the shown texture by its name.
 */
using System.Collections.Generic;
using UnityEngine;
public class DDNewsCellEvent : DDNewsCell {
	
	public UITexture _mainImage;
	public UIPanel transitionPanel;
	
	static Dictionary<string, int> gv;
	protected override void UpdateDisplay ()
	{
		ResourceManager.Instance.LoadFile( Message.BannerImage, "", "", OnImageDownload);	
	}
	
	public void OnImageDownload( Texture2D texture, object data, bool final )
	{		
		if( texture == null || !final )
		{
			return;
		}
		
		_mainImage.material = null;
        _mainImage.mainTexture = texture;
	}
	
	void OnClick()
	{
		if (newsRoot != null)
		{
			// "bank" first switches to the market so the bank panel is then shown on top of it.
			// "sale" buys the pack by PackageId, and any other value does nothing.
			switch (mMessage.PanelTransition)
			{
				case "market":
					{
						NavigationPanel.Navigate(newsRoot.marketPanel, NavigationButton.NavigationType.SwitchToPanel, true);
						break;
					}
				case "bank":
					{
						NavigationPanel.Navigate(newsRoot.marketPanel, NavigationButton.NavigationType.SwitchToPanel, true);
						NavigationPanel.Navigate(newsRoot.bankPanel, NavigationButton.NavigationType.ShowPanelOnTop, true);
						break;
					}
				case "sale":
					{
						MarketManager.Instance.PurchaseCurrencyPackById(mMessage.PackageId);
						break;
					}
				default:
					break;
			}
		}
	}
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
		//unload image 
		if (mMessage != null && _mainImage.mainTexture != null)
		{
			ResourceManager.Instance.UnloadFile(_mainImage.mainTexture.name, false);
		}
	}
}
