/*
 * Builds the clothing catalogue from a response keyed by clothing id. For each key it gets the
 * model from BaseModelResponse.Get, fills it from that key's sub-response using the shared
 * timestamp, and stores it under the same key.
 */
using System;
using System.Collections;

public class AvatarClothingDict : BaseDictResponse<string, AvatarClothingModel>
{
    public AvatarClothingDict()
        : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;

            AvatarClothingModel clothingModel = BaseModelResponse<AvatarClothingModel>.Get(key);
            WebServiceResponseModel serializedClothing = response.GetSubResponse(key);
            clothingModel.SerializeFrom(serializedClothing, timestamp);

            AddToDict(key, clothingModel);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
