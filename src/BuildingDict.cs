/*
 * Builds the building-set dictionary from a response keyed by map set name. For each key it gets
 * the MapBuildingSetModel from BaseModelResponse.Get, fills it from the matching sub-response and
 * stores it under that key.
 */
using System;
using System.Collections;

public class BuildingDict : BaseDictResponse<string, MapBuildingSetModel>
{
    public BuildingDict()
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
            MapBuildingSetModel mapModel = BaseModelResponse<MapBuildingSetModel>.Get(key);
            WebServiceResponseModel serializedMap = response.GetSubResponse(key);
            mapModel.SerializeFrom(serializedMap, timestamp);
            AddToDict(key, mapModel);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
