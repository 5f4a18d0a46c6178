/*
 * Builds the title dictionary from a response keyed by title id. Each key's TitleModel comes from
 * BaseModelResponse.Get, is filled from the matching sub-response and is stored under the same
 * key.
 */
using System;
using System.Collections;

public class TitleDict : BaseDictResponse<string, TitleModel>
{
    public TitleDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;
            TitleModel t = BaseModelResponse<TitleModel>.Get(key);
            WebServiceResponseModel serializedTitle = response.GetSubResponse(key);
            t.SerializeFrom(serializedTitle, timestamp);

            AddToDict(key, t);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
