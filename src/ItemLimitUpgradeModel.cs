/*
 * Holds the limit-upgrade data for one item: its id, its carry limit, and the upgrade price and
 * currency. SerializeFrom copies four keys of a response into private fields after the base class
 * has read its own data. SerializeTo writes the same four keys back after the base output. The
 * fields are exposed only through read-only properties.
 */
using System;

public class
ItemLimitUpgradeModel : BaseResponse
{
	private	string	mItemId = null;

	private	int		mCarryLimit = 0;
	private	int		mPrice = 0;
	private	string	mCurrency = null;


	// construction -------------------------------------------------------------
	public ItemLimitUpgradeModel() : base()
	{}

	/// <summary>
	/// Calls the base first, then reads each key into its field by reference; the key strings must
	/// stay the same as those in SerializeTo, or a round trip loses the value.
	/// </summary>
	public override void
	SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		SerializeFrom(response, "item_id",			ref this.mItemId);
		SerializeFrom(response, "carry_limit",		ref this.mCarryLimit);
		SerializeFrom(response, "upgrade_price",	ref this.mPrice);
		SerializeFrom(response, "upgrade_currency",	ref this.mCurrency);
	}
	public override WebServiceResponseModel
	SerializeTo()
	{
		// Starts from the base output so that the item keys are added beside the base data, not in
		// place of it.
		WebServiceResponseModel	response = base.SerializeTo();
		SerializeTo(ref response, "item_id",		this.mItemId);
		SerializeTo(ref response, "carry_limit",	this.mCarryLimit);
		SerializeTo(ref response, "upgrade_price",	this.mPrice);
		SerializeTo(ref response, "upgrade_currency", this.mCurrency);
		return response;
	}

	// properties ---------------------------------------------
	public	string	ItemId				{ get { return this.mItemId; } }

	public	int		CarryLimit			{ get { return this.mCarryLimit; } }

	public	int		UpgradePrice		{ get { return this.mPrice; } }
	public	string	UpgradeCurrency		{ get { return this.mCurrency; } }
}
