/*
 * Holds one avatar placement: its id, its icon and the category it belongs to. SerializeFrom reads
 * placement_id into both the id and the name, and resolves category_id to a category model through
 * BaseModelResponse.Get. SerializeTo writes the same keys back, giving the category as its Id.
 */
using System;

public class AvatarPlacementModel : BaseModelResponse<AvatarPlacementModel>
{
    private string mId;
    private string mName;
    private string mIcon;

    private AvatarCategoryModel mCategory;

    public AvatarPlacementModel() : base()
    {        
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        // placement id is primary key
        BaseResponse.SerializeFrom(response, "placement_id", ref mId);

        // placement name is derived from placement id
        BaseResponse.SerializeFrom(response, "placement_id", ref mName);
        BaseResponse.SerializeFrom(response, "placement_icon", ref mIcon);

		// Unlike in AvatarClothingModel, category_id is read without a HasKey check, so every read
		// replaces the category reference.
		mCategory = BaseModelResponse<AvatarCategoryModel>.Get(response.GetString("category_id"));
    }

    public override WebServiceResponseModel SerializeTo()
    {
        WebServiceResponseModel response = base.SerializeTo();

        BaseResponse.SerializeTo(ref response, "placement_id", mId);
        BaseResponse.SerializeTo(ref response, "placement_id", mName);
        BaseResponse.SerializeTo(ref response, "placement_icon", mIcon);
        response.SetString("category_id", mCategory.Id);

        return response;
    }

    public string Id                            { get { return mId; } }
    public string Name                          { get { return mName; } }
    public string Icon                          { get { return mIcon; } }

    public AvatarCategoryModel Category         { get { return mCategory; } }
}
