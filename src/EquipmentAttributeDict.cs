/*
 * Builds a dictionary of equipment attributes keyed by integer id. Each string key is parsed with
 * int.Parse, so a non-numeric key throws. The model comes from BaseModelResponse.Get with the int,
 * and it is filled from the sub-response found by that int turned back into text.
 */
using System;
using System.Collections;

public class EquipmentAttributeDict : BaseDictResponse<int, EquipmentAttributeModel>
{
    public EquipmentAttributeDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;
            int keyAsInt = int.Parse(key);

            EquipmentAttributeModel itemModel = BaseModelResponse<EquipmentAttributeModel>.Get(keyAsInt);
            WebServiceResponseModel serializedItem = response.GetSubResponse(keyAsInt.ToString());
            itemModel.SerializeFrom(serializedItem, timestamp);

            AddToDict(keyAsInt, itemModel);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
