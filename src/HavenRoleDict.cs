/*
 * Builds the haven role dictionary from a response keyed by role id. Each key's HavenRoleModel
 * comes from BaseModelResponse.Get, is filled from the matching sub-response and is stored under
 * that key.
 */
using System;
using System.Collections;

public class HavenRoleDict : BaseDictResponse<string, HavenRoleModel>
{
    public HavenRoleDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;

            HavenRoleModel h = BaseModelResponse<HavenRoleModel>.Get(key);
            WebServiceResponseModel serializedRole = response.GetSubResponse(key);
            h.SerializeFrom(serializedRole, timestamp);

            AddToDict(key, h);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
