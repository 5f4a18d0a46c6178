/*
 * One purchasable currency pack. Assigning model fills in the amount, cost and localized name, and
 * clicking the background asks MarketManager to buy that pack and plays clickSound.
 */
using UnityEngine;

public class UIBankerCell : MonoBehaviour
{
	[SerializeField]
	private UISprite background;
	[SerializeField]
	private UILabel currencyValue;
	[SerializeField]
	private UILabel cost;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UISprite icon;
	[SerializeField]
	private GameObject button;
	[SerializeField]
	private UIDragPanelContents mDragPanelContents;
	private CurrencyPackModel mModel;
	private string currencyColor;
	public AudioSource clickSound;
	public UITexture image;
	
	public UIDragPanelContents dragPanelContents
	{
		get
		{
			return mDragPanelContents;
		}
	}

	/// <summary>
	/// The setter fills the labels at once, so color must be set first or the amount shows without
	/// its color prefix.
	/// </summary>
	public CurrencyPackModel model
	{
		get
		{
			return mModel;
		}
		set
		{
			mModel = value;
			PopulateData();
		}
	}

    public string currencyIcon
    {
        set
        {
            icon.spriteName = value;
        }
    }

	public string color
	{
		set
		{
			currencyColor = value;
		}
	}

	void Start()
	{
		UIEventListener.Get(background.gameObject).onClick += OnPurchaseClick;
	}

	private void OnPurchaseClick(GameObject go)
	{
		SingletonMonoBehaviour<MarketManager>.Instance.PurchaseCurrencyPack(mModel);
		clickSound.Play();
	}

	private void PopulateData()
	{
        currencyValue.text = mModel.Amount.ToString();
		// The NGUI color markup goes in front of the amount, e.g. "[75ff45]" followed by "500".
		currencyValue.text = currencyColor + currencyValue.text;
		cost.text = mModel.Cost.ToString();
		// The name is looked up under "iap_" plus the pack Id.
		nameLabel.text = SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["iap_" + mModel.Id];
	}
}
