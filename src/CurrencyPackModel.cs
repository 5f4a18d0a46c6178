using System;

/// <summary>
/// A pack of cash, aethyr or credits bought with real money through the store. The id is also the
/// store's item id and, after "iap_", the localization key of the pack's name. Written after
/// ChatTokenPackageModel, the in-game pack of chat tokens, with the same keys.
/// </summary>
public class CurrencyPackModel : BaseModelResponse<CurrencyPackModel>
{
	#region fields

	private string mId;
	private string mCurrency;
	private int mCost;
	private int mAmount;
	private string mImage;

	#endregion

	#region constructors

	public CurrencyPackModel()
	{
	}

	#endregion

	#region methods

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		BaseResponse.SerializeFrom(response, "package_id", ref mId);
		BaseResponse.SerializeFrom(response, "currency_id", ref mCurrency);
		BaseResponse.SerializeFrom(response, "cost", ref mCost);
		BaseResponse.SerializeFrom(response, "amount", ref mAmount);
		BaseResponse.SerializeFrom(response, "image", ref mImage);
	}

	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel result = base.SerializeTo();

		BaseResponse.SerializeTo(ref result, "package_id", mId);
		BaseResponse.SerializeTo(ref result, "currency_id", mCurrency);
		BaseResponse.SerializeTo(ref result, "cost", mCost);
		BaseResponse.SerializeTo(ref result, "amount", mAmount);
		BaseResponse.SerializeTo(ref result, "image", mImage);

		return result;
	}

	#endregion

	#region properties

	public string Id { get { return mId; } }

	/// <summary>
	/// The currency the pack gives: "cash", "aethyr" or "credits", as the banker's tabs name them.
	/// </summary>
	public string Currency { get { return mCurrency; } }
	public int Cost { get { return mCost; } }
	public int Amount { get { return mAmount; } }
	public string Image { get { return mImage; } }

	#endregion
}
