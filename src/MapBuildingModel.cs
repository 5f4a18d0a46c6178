using System;

/// <summary>
/// One building of a building set: its image (the file name is also its sprite name without
/// ".png") and the kind of place it stands for.
/// </summary>
public class MapBuildingModel : BaseResponse
{
	#region fields

	private string mImage;
	private string mLocationCategoryId;
	private LocationCategoryModel mLocationCategory;

	#endregion

	#region constructors

	public MapBuildingModel()
	{
	}

	#endregion

	#region methods

	/// <summary>
	/// The category is the shared model of that id, so it is the one LocationCategoryDict fills,
	/// whichever table loads first.
	/// </summary>
	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		BaseResponse.SerializeFrom(response, "image", ref mImage);
		if (BaseResponse.SerializeFrom(response, "location_category_id", ref mLocationCategoryId))
		{
			mLocationCategory = BaseModelResponse<LocationCategoryModel>.Get(mLocationCategoryId);
		}
	}

	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel result = base.SerializeTo();

		BaseResponse.SerializeTo(ref result, "image", mImage);
		if (mLocationCategoryId != null)
		{
			BaseResponse.SerializeTo(ref result, "location_category_id", mLocationCategoryId);
		}

		return result;
	}

	#endregion

	#region properties

	public string Image { get { return mImage; } }

	/// <summary>
	/// Null for a building with no location category.
	/// </summary>
	public LocationCategoryModel locationCategoryModel { get { return mLocationCategory; } }

	#endregion
}
