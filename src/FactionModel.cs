using System;

/// <summary>
/// One row of the faction table. The client reads none of its fields (the player's faction is a
/// FactionType), so the row is kept as it came and written back unchanged, which lets the table
/// round-trip through the prefs cache.
/// </summary>
public class FactionModel : BaseModelResponse<FactionModel>
{
	#region fields

	private WebServiceResponseModel mRow;

	#endregion

	#region constructors

	public FactionModel()
	{
	}

	#endregion

	#region methods

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		mRow = response;
	}

	public override WebServiceResponseModel SerializeTo()
	{
		return mRow;
	}

	#endregion
}
