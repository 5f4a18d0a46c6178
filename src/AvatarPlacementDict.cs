/*
 * Builds the placement dictionary from a response keyed by placement id. Each key's model comes
 * from BaseModelResponse.Get, is filled from that key's sub-response with the shared timestamp,
 * and is stored under the same key.
 */
using System;
using System.Collections;

public class AvatarPlacementDict : BaseDictResponse<string, AvatarPlacementModel>
{
    public AvatarPlacementDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;

            AvatarPlacementModel placementModel = BaseModelResponse<AvatarPlacementModel>.Get(key);
            WebServiceResponseModel serializedPlacement = response.GetSubResponse(key);
            placementModel.SerializeFrom(serializedPlacement, timestamp);

            AddToDict(key, placementModel);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
