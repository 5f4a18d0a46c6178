using System;

/// <summary>
/// One decoration of a decor set. The client reads none of its fields, so the row is kept as it
/// came and written back unchanged, which lets the table round-trip through the prefs cache.
/// </summary>
public class MapDecorModel : BaseResponse
{
	#region fields

	private WebServiceResponseModel mRow;

	#endregion

	#region constructors

	public MapDecorModel()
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
