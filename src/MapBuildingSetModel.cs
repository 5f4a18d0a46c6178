using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A set of map buildings keyed by building id; a map slot names its set and its building.
/// </summary>
public class MapBuildingSetModel : BaseModelResponse<MapBuildingSetModel>
{
	private Dictionary<string, MapBuildingModel> mBuildings;

	public MapBuildingSetModel()
		: base()
	{
	}

	/// <summary>
	/// Each top-level key is a building id. The set is replaced on each read, so buildings missing
	/// from the new response are dropped.
	/// </summary>
	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		mBuildings = new Dictionary<string, MapBuildingModel>();

		ArrayList keys = response.Keys;
		for (int i = 0; i < keys.Count; i++)
		{
			string key = keys[i] as string;

			MapBuildingModel model = new MapBuildingModel();
			model.SerializeFrom(response.GetSubResponse(key), timestamp);

			mBuildings.Add(key, model);
		}
	}

	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel response = base.SerializeTo();

		foreach (string key in mBuildings.Keys)
		{
			WebServiceResponseModel serializedBuilding = mBuildings[key].SerializeTo();
			if (serializedBuilding != null)
			{
				response.SetSubResponse(key, serializedBuilding);
			}
		}

		return response;
	}

	/// <summary>
	/// Throws KeyNotFoundException for an absent building id.
	/// </summary>
	public MapBuildingModel this[string buildingId]
	{
		get
		{
			return mBuildings[buildingId];
		}
	}
}
