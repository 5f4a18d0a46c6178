/*
 * Maps text keys to localized strings, storing every key in lower case. The indexer also
 * lower-cases the key it is given, so lookups ignore case. A missing key returns the key itself,
 * so a caller always gets text to display.
 */
using System;
using System.Collections;

public class LocalizationDict : BaseDictResponse<string, string>
{
    public LocalizationDict()
        : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;
            string localizedText = response.GetString(key);

            AddToDict(key.ToLower(), localizedText);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }

    /// <summary>
    /// For example, "Clothing_Name_12" finds the entry stored as clothing_name_12. If there is no
    /// entry, "Clothing_Name_12" is returned unchanged.
    /// </summary>
    public override string this[string key]
    {
        get
        {
            string lowerKey = key.ToLower();
            if (mDict.ContainsKey(lowerKey))
                return mDict[lowerKey];

            return key;
        }
    }
}
