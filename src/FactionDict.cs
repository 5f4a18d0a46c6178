/*
 * Builds the faction dictionary from a response keyed by faction id. Each key's FactionModel comes
 * from BaseModelResponse.Get, is filled from the sub-response and is stored under the same key.
 */
using System;
using System.Collections;

public class FactionDict : BaseDictResponse<string, FactionModel>
{
    public FactionDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;

            FactionModel f = BaseModelResponse<FactionModel>.Get(key);
            WebServiceResponseModel serializedFaction = response.GetSubResponse(key);
            f.SerializeFrom(serializedFaction, timestamp);

            AddToDict(key, f);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
