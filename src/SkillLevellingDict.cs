/*
 * Builds a dictionary of skill levelling sets, one per top-level key. Each set comes from
 * BaseModelResponse.Get, is filled from that key's sub-response with the shared timestamp, and is
 * stored under the key's ToString form.
 */
using System;
using System.Collections;

public class SkillLevellingDict : BaseDictResponse<string, SkillLevellingSetModel>
{
    public SkillLevellingDict()
        : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i].ToString();

            SkillLevellingSetModel levellingSetModel = BaseModelResponse<SkillLevellingSetModel>.Get(key);

            WebServiceResponseModel serializedLevelling = response.GetSubResponse(key);
            levellingSetModel.SerializeFrom(serializedLevelling, timestamp);

            AddToDict(key, levellingSetModel);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
