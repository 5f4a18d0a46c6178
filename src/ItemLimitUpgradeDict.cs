/*
 * Builds a dictionary of item limit upgrade sets, one per top-level key. Each set comes from
 * BaseModelResponse.Get, is filled from its sub-response and is stored under the key's ToString
 * form.
 */
using System;
using System.Collections;

public class ItemLimitUpgradeDict : BaseDictResponse<string, ItemLimitUpgradeSetModel>
{
    public ItemLimitUpgradeDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; ++i)
        {
            string key = keys[i].ToString();

            ItemLimitUpgradeSetModel itemLimitModel = BaseModelResponse<ItemLimitUpgradeSetModel>.Get(key);
            WebServiceResponseModel serializedItemLimit = response.GetSubResponse(key);
            itemLimitModel.SerializeFrom(serializedItemLimit, timestamp);

            AddToDict(key, itemLimitModel);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
