/*
 * Builds a dictionary of equipment levelling sets, one per top-level key. Each set comes from
 * BaseModelResponse.Get and is filled from that key's sub-response, which it then splits into
 * per-level entries.
 */
using System;
using System.Collections;

public class EquipmentLevellingDict : BaseDictResponse<string, EquipmentLevellingSetModel>
{
    public EquipmentLevellingDict()
        : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            // Uses ToString rather than an as-string cast, so a non-string key object still yields
            // a usable key.
            string key = keys[i].ToString();

            EquipmentLevellingSetModel levellingSetModel = BaseModelResponse<EquipmentLevellingSetModel>.Get(key);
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
