/*
 * Builds the decor-set dictionary from a response keyed by set name. For each key it gets the
 * MapDecorSetModel from BaseModelResponse.Get, fills it from the matching sub-response and stores
 * it under that key.
 */
using System;
using System.Collections;

public class DecorDict : BaseDictResponse<string, MapDecorSetModel>
{
    public DecorDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;

            MapDecorSetModel decorSetModel = BaseModelResponse<MapDecorSetModel>.Get(key);
            WebServiceResponseModel serializedResponse = response.GetSubResponse(key);
            decorSetModel.SerializeFrom(serializedResponse, timestamp);

            AddToDict(key, decorSetModel);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
