/*
 * Turns a flat response of key/value strings into GameParameterModel entries, one per key, built
 * with new rather than Get. SerializeTo writes the same shape back, setting each key to its
 * StringValue.
 */
using System;
using System.Collections;

public class GameParameterDict : BaseDictResponse<string, GameParameterModel>
{
    public GameParameterDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;
            string value = response.GetString(key);

            GameParameterModel c = new GameParameterModel(key, value);
            AddToDict(key, c);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        WebServiceResponseModel d = base.SerializeTo();

        foreach (string key in mDict.Keys)
        {
            d.SetString(key, mDict[key].StringValue);
        }

        return d;
    }
}
