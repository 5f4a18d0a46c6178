/*
 * Builds the equipment dictionary from a response keyed by equipment id. Each key's EquipmentModel
 * comes from BaseModelResponse.Get, is filled from its sub-response with the shared timestamp, and
 * is stored under the same key.
 */
using System;
using System.Collections;

public class EquipmentDict : BaseDictResponse<string, EquipmentModel>
{
    public EquipmentDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;

            EquipmentModel equipmentModel = BaseModelResponse<EquipmentModel>.Get(key);
            WebServiceResponseModel serializedItem = response.GetSubResponse(key);
            equipmentModel.SerializeFrom(serializedItem, timestamp);

            AddToDict(key, equipmentModel);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
