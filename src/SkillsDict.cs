/*
 * Builds the skill dictionary from a response keyed by skill id. Unlike most catalogues here, it
 * creates each SkillModel with new instead of fetching it with Get, then fills it from the
 * sub-response.
 */
using System;
using System.Collections;

public class SkillsDict : BaseDictResponse<string, SkillModel>
{
    public SkillsDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;

            SkillModel skillModel = new SkillModel();
            WebServiceResponseModel serializedSkill = response.GetSubResponse(key.ToString());
            skillModel.SerializeFrom(serializedSkill, timestamp);

            AddToDict(key, skillModel);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
