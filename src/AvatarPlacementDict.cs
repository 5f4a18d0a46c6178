using System;
using System.Collections;

public class AvatarPlacementDict : BaseDictResponse<string, AvatarPlacementModel>
{
    public AvatarPlacementDict() : base()
    {
    }

    /// <summary>
    /// Each top-level key is a placement id; placements should be loaded after categories so their
    /// category lookups find filled instances.
    /// </summary>
    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;

            AvatarPlacementModel o = BaseModelResponse<AvatarPlacementModel>.Get(key);
            WebServiceResponseModel serializedExpeditionAttributes = response.GetSubResponse(key);
            o.SerializeFrom(serializedExpeditionAttributes, timestamp);

            AddToDict(key, o);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
