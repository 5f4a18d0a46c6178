/*
 * Holds one equipment attribute: an integer id, a name, an image and a description. SerializeFrom
 * and SerializeTo use the same four keys through the BaseResponse helpers. Instances are reached
 * through BaseModelResponse.Get, where EquipmentAttributeDict looks them up by the same integer it
 * stores them under.
 */
using System;

public class EquipmentAttributeModel : BaseModelResponse<EquipmentAttributeModel>
{
    private int mId;
    private string mName;
    private string mImage;
    private string mDescription;

    public EquipmentAttributeModel()
        : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        BaseResponse.SerializeFrom(response, "attribute_id", ref mId);
        BaseResponse.SerializeFrom(response, "name", ref mName);
        BaseResponse.SerializeFrom(response, "image", ref mImage);
        BaseResponse.SerializeFrom(response, "description", ref mDescription);
    }

    public override WebServiceResponseModel SerializeTo()
    {
        WebServiceResponseModel response = base.SerializeTo();

        BaseResponse.SerializeTo(ref response, "attribute_id", mId);
        BaseResponse.SerializeTo(ref response, "name", mName);
        BaseResponse.SerializeTo(ref response, "image", mImage);
        BaseResponse.SerializeTo(ref response, "description", mDescription);

        return response;
    }

    public int Id                       { get { return mId; } }
    public string Name                  { get { return mName; } }
    public string Image                 { get { return mImage; } }
    public string Description           { get { return mDescription; } }
}
