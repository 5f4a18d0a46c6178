using System;

/// <summary>
/// A price in the game's currencies and resources: cash, aethyr, credits, energy and stamina. A
/// cost of zero means the price does not ask for that currency.
/// </summary>
public class PriceModel : BaseResponse
{
	#region fields

	private int mCashCost;
	private int mAethyrCost;
	private int mCreditCost;
	private int mEnergyCost;
	private int mStaminaCost;

	#endregion

	#region constructors

	public PriceModel()
	{
	}

	#endregion

	#region methods

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		SerializeFrom(response, "cash", ref mCashCost);
		SerializeFrom(response, "aethyr", ref mAethyrCost);
		SerializeFrom(response, "credits", ref mCreditCost);
		SerializeFrom(response, "energy", ref mEnergyCost);
		SerializeFrom(response, "stamina", ref mStaminaCost);
	}

	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel response = base.SerializeTo();

		SerializeTo(ref response, "cash", mCashCost);
		SerializeTo(ref response, "aethyr", mAethyrCost);
		SerializeTo(ref response, "credits", mCreditCost);
		SerializeTo(ref response, "energy", mEnergyCost);
		SerializeTo(ref response, "stamina", mStaminaCost);

		return response;
	}

	/// <summary>
	/// Reads the price under key into a new model. When the response or the key is missing, price
	/// keeps what it held, which may be null.
	/// </summary>
	public static void SerializePriceFrom(WebServiceResponseModel response, DateTime timestamp, string key, ref PriceModel price)
	{
		if (response == null)
		{
			return;
		}

		WebServiceResponseModel priceResponse = response.GetSubResponse(key);
		if (priceResponse != null)
		{
			price = new PriceModel();
			price.SerializeFrom(priceResponse, timestamp);
		}
	}

	#endregion

	#region properties

	public int CashCost { get { return mCashCost; } }
	public int AethyrCost { get { return mAethyrCost; } }
	public int CreditCost { get { return mCreditCost; } }
	public int EnergyCost { get { return mEnergyCost; } }
	public int StaminaCost { get { return mStaminaCost; } }

	public bool HasCashCost { get { return mCashCost > 0; } }
	public bool HasAethyrCost { get { return mAethyrCost > 0; } }
	public bool HasCreditCost { get { return mCreditCost > 0; } }
	public bool HasEnergyCost { get { return mEnergyCost > 0; } }
	public bool HasStaminaCost { get { return mStaminaCost > 0; } }

	#endregion
}
