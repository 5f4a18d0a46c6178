/*
 * Holds one level entry for a piece of equipment: the level, the progress required, an activity
 * id, a value with its unit and purpose, and class and attribute ids. It derives from BaseResponse
 * directly. EquipmentLevellingSetModel creates one instance per level key with new, so these
 * entries are not obtained through BaseModelResponse.Get. SerializeFrom and SerializeTo use the
 * same nine keys.
 */
using System;

public class EquipmentLevellingModel : BaseResponse
{
    private string mEquipmentId;
    private int mProgressRequired;
    /// <summary>
    /// The owning set stores this entry under the number parsed from the response key, not under
    /// this field, so the two values are read independently.
    /// </summary>
    private int mLevel;
    private string mPurpose;
    private string mUnit;
    /// <summary>
    /// Read through the float overload, the only non-integer number on this model.
    /// </summary>
    private float mValue;
    private string mActivityId;

    private string mClassId;
    private string mAttributeId;

    public EquipmentLevellingModel()
        : base()
    {
    }

    /// <summary>
    /// All nine keys go through the BaseResponse helpers, and SerializeTo writes them in the same
    /// order.
    /// </summary>
    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        BaseResponse.SerializeFrom(response, "equipment_id", ref mEquipmentId);
        BaseResponse.SerializeFrom(response, "level", ref mLevel);
        BaseResponse.SerializeFrom(response, "progress_required", ref mProgressRequired);
        BaseResponse.SerializeFrom(response, "activity_id", ref mActivityId);
        BaseResponse.SerializeFrom(response, "unit", ref mUnit);
        BaseResponse.SerializeFrom(response, "value", ref mValue);
        BaseResponse.SerializeFrom(response, "purpose", ref mPurpose);
        BaseResponse.SerializeFrom(response, "class_id", ref mClassId);
        BaseResponse.SerializeFrom(response, "attribute_id", ref mAttributeId);
    }

    public override WebServiceResponseModel SerializeTo()
    {
        WebServiceResponseModel response = base.SerializeTo();

        BaseResponse.SerializeTo(ref response, "equipment_id", mEquipmentId);
        BaseResponse.SerializeTo(ref response, "level", mLevel);
        BaseResponse.SerializeTo(ref response, "progress_required", mProgressRequired);
        BaseResponse.SerializeTo(ref response, "activity_id", mActivityId);
        BaseResponse.SerializeTo(ref response, "unit", mUnit);
        BaseResponse.SerializeTo(ref response, "value", mValue);
        BaseResponse.SerializeTo(ref response, "purpose", mPurpose);
        BaseResponse.SerializeTo(ref response, "class_id", mClassId);
        BaseResponse.SerializeTo(ref response, "attribute_id", mAttributeId);

        return response;
    }

    public string EquipmentId           { get { return mEquipmentId; } }
    public int ProgressRequired         { get { return mProgressRequired; } }
    public int Level                    { get { return mLevel; } }
    public string Purpose               { get { return mPurpose; } }
    public string Unit                  { get { return mUnit; } }
    public string ActivityId            { get { return mActivityId; } }
    public float Value                  { get { return mValue; } }
    public string ClassId               { get { return mClassId; } }
    public string AttributeId           { get { return mAttributeId; } }
}
