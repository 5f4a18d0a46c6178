/*
 * Converts credits into cash or Aethyr. The banker screen sets CurrencyType before navigating, and
 * OnNavigate picks the title, icons, color and rate for that target. UpdateDisplay parses the
 * input, multiplies it by the rate and shows Convert only for a positive amount. OnConverted,
 * subscribed from PreNavigate until OnDismiss, shows a success popup and clears the input.
 */
using UnityEngine;

public class UIConversionPopup : MonoBehaviour
{
    private string mFromCurrencyType = string.Empty;
    private string mToCurrencyType = string.Empty;
    private string mColor = string.Empty;
    public UILabel titleLabel;
    public UILabel amountLabel;
    public UILabel currencyRateLabel;
    public UISprite currencyIcon;
    public UISprite currencyRateIcon;
    public UIInput inputField;
    public GameObject convertButton;
    private int mGems = 0;
    private int mConvertedAmount = 0;
    private int mConversionRate = 0;
    void PreNavigate()
    {
        SingletonMonoBehaviour<MarketManager>.Instance.OnConvertCurrency += OnConverted;
        NGUITools.SetActive(convertButton, false);
    }
	
	void OnDismiss()
	{
        SingletonMonoBehaviour<MarketManager>.Instance.OnConvertCurrency -= OnConverted;
		inputField.text = string.Empty;
		inputField.selected = false;
	}
	
	void OnNavigate()
	{
        // The source currency is always "credits".
        mFromCurrencyType = "credits";

        // Any other target leaves the title, icons, color and rate from the previous showing.
        switch (mToCurrencyType)
        {
            case "cash":
                titleLabel.text = "Convert to Cash";
                currencyIcon.spriteName = "icon_cash";
				currencyRateIcon.spriteName = "icon_cash";
				mColor = "[75ff45]";
                mConversionRate = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["CURRENCY_CONVERSION_RATE_CREDITS_TO_CASH"].IntValue;
                break;
            case "aethyr":
                titleLabel.text = "Convert to Aethyr";
                currencyIcon.spriteName = "icon_mana";
				currencyRateIcon.spriteName = "icon_mana";
				mColor = "[45f8ff]";
                mConversionRate = SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict["CURRENCY_CONVERSION_RATE_CREDITS_TO_AETHYR"].IntValue;
                break;
        }

        currencyRateLabel.text = mColor + mConversionRate.ToString();
        mGems = 0;
		UpdateDisplay();
	}
	
	private void UpdateDisplay()
	{
		// For example, input "12" at rate 50 shows 600. Empty, non-numeric or negative input hides
		// Convert.
		if(!int.TryParse(inputField.text, out mGems))
		{
			mGems = 0;
		}
        mConvertedAmount = mGems * mConversionRate;
        amountLabel.text = mColor + mConvertedAmount.ToString();
		
		if(mGems > 0)
		{
			NGUITools.SetActive(convertButton, true);
		}
		else
		{
			NGUITools.SetActive(convertButton, false);
		}
	}
	
	private void OnConverted()
	{
		// Any target other than "cash" gets the Aethyr message.
		if(mToCurrencyType == "cash")
		{
			GenericPopup.Show("Convert Currency", SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["ui_Convert_Gems_to_Cash"]);
		}
		else
		{
			GenericPopup.Show("Convert Currency", SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict["ui_Convert_Gems_to_Aethyr"]);
		}
		inputField.text = string.Empty;
		UpdateDisplay();
	}
	
	public void Convert(GameObject go)
	{
        // Sends the amount last parsed by UpdateDisplay.
        SingletonMonoBehaviour<MarketManager>.Instance.ConvertCurrency(mFromCurrencyType, mToCurrencyType, mGems);
	}
	
	public string CurrencyType
	{
		set
		{
			mToCurrencyType = value;
		}
	}
}
