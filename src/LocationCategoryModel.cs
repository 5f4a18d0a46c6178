using System;

/// <summary>
/// A kind of real-world place (a venue category), shown as the type of a map location.
/// </summary>
public class LocationCategoryModel : BaseModelResponse<LocationCategoryModel>
{
	#region fields

	private string mCategoryName;

	#endregion

	#region constructors

	public LocationCategoryModel()
	{
	}

	#endregion

	#region methods

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		BaseResponse.SerializeFrom(response, "category_name", ref mCategoryName);
	}

	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel result = base.SerializeTo();

		BaseResponse.SerializeTo(ref result, "category_name", mCategoryName);

		return result;
	}

	#endregion

	#region properties

	public string CategoryName { get { return mCategoryName; } }

	#endregion
}
