/*
 * Builds the currency pack dictionary from a response keyed by pack id. Each key's
 * CurrencyPackModel comes from BaseModelResponse.Get, is filled from the sub-response with the
 * shared timestamp, and is stored under the same key.
 */
using System;
using System.Collections;

public class CurrencyPurchaseDict : BaseDictResponse<string, CurrencyPackModel>
{
    public CurrencyPurchaseDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;

            CurrencyPackModel packModel = BaseModelResponse<CurrencyPackModel>.Get(key);
            WebServiceResponseModel serializedPack = response.GetSubResponse(key);
            packModel.SerializeFrom(serializedPack, timestamp);

            AddToDict(key, packModel);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
