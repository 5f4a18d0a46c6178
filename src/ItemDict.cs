/*
 * Builds the item dictionary from a response keyed by item id. Unlike the other catalogues, it
 * creates each entry through ItemModel.SerializeItem from the sub-response rather than fetching it
 * with Get.
 */
using System;
using System.Collections;

public class ItemDict : BaseDictResponse<string, ItemModel>
{
    public ItemDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            // key is string
            string key = keys[i] as string;

            WebServiceResponseModel serializedItem = response.GetSubResponse(key);
            ItemModel item = ItemModel.SerializeItem(serializedItem, timestamp);

            AddToDict(key, item);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
