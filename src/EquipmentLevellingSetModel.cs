/*
 * Groups the level entries of one piece of equipment by level number. SerializeFrom treats every
 * key of its response as a level, parses it to int, and builds a fresh EquipmentLevellingModel
 * from that key's sub-response. SerializeTo writes each entry back under its level as text. The
 * indexer, ContainsKey and Count give read access to the resulting dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class EquipmentLevellingSetModel : BaseModelResponse<EquipmentLevellingSetModel>
{
    private Dictionary<int, EquipmentLevellingModel> mEquipmentLevels;

    public EquipmentLevellingSetModel()
        : base()
    {

    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        // Replaced with a new dictionary on every read, so levels from an earlier response do not
        // survive.
        mEquipmentLevels = new Dictionary<int, EquipmentLevellingModel>();

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            // int.Parse throws on a non-numeric key. Keys such as "01" and "1" both parse to 1.
            int level = int.Parse(keys[i] as string);

            EquipmentLevellingModel model = new EquipmentLevellingModel();
            WebServiceResponseModel serializedLevelings = response.GetSubResponse(keys[i] as string);
            model.SerializeFrom(serializedLevelings, timestamp);

            // Dictionary.Add throws ArgumentException when a second key parses to a level already
            // present.
            mEquipmentLevels.Add(level, model);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        WebServiceResponseModel response = base.SerializeTo();

        foreach (int key in mEquipmentLevels.Keys)
        {
            WebServiceResponseModel serializedLevel = mEquipmentLevels[key].SerializeTo();
            if (serializedLevel != null)
                response.SetSubResponse(key.ToString(), serializedLevel);
        }

        return response;
    }

    public EquipmentLevellingModel this[int level]
    {
        get
        {
            // Throws KeyNotFoundException for a level that is not present. Call ContainsKey first.
            return mEquipmentLevels[level];
        }
    }

    public bool ContainsKey(int key)
    {
        return mEquipmentLevels.ContainsKey(key);
    }

    public int Count
    {
        get
        {
            return mEquipmentLevels.Count;
        }
    }
}
