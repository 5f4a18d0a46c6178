/*
 * Builds the monster dictionary from a response keyed by monster id. Each key's MonsterModel comes
 * from BaseModelResponse.Get, is filled from its sub-response and is stored under that key.
 */
using System;
using System.Collections;

public class MonsterDict : BaseDictResponse<string, MonsterModel>
{
    public MonsterDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;

            MonsterModel npcModel = BaseModelResponse<MonsterModel>.Get(key);
            WebServiceResponseModel serializedNpc = response.GetSubResponse(key);
            npcModel.SerializeFrom(serializedNpc, timestamp);

            AddToDict(key, npcModel);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
