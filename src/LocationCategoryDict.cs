/*
 * Builds the location category dictionary from a response keyed by category id. Each key's
 * LocationCategoryModel comes from BaseModelResponse.Get, is filled from the sub-response and is
 * stored under the same key.
 */
using System;
using System.Collections;

public class LocationCategoryDict : BaseDictResponse<string, LocationCategoryModel>
{
    public LocationCategoryDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;

            LocationCategoryModel l = BaseModelResponse<LocationCategoryModel>.Get(key);
            WebServiceResponseModel serializedCategory = response.GetSubResponse(key);
            l.SerializeFrom(serializedCategory, timestamp);

            AddToDict(key, l);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
