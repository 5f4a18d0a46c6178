using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A set of map decorations keyed by decor id; a placed decoration names its set and its decor.
/// </summary>
public class MapDecorSetModel : BaseModelResponse<MapDecorSetModel>
{
	private Dictionary<string, MapDecorModel> mDecors;

	public MapDecorSetModel()
		: base()
	{
	}

	/// <summary>
	/// Each top-level key is a decor id. The set is replaced on each read, so decorations missing
	/// from the new response are dropped.
	/// </summary>
	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		mDecors = new Dictionary<string, MapDecorModel>();

		ArrayList keys = response.Keys;
		for (int i = 0; i < keys.Count; i++)
		{
			string key = keys[i] as string;

			MapDecorModel model = new MapDecorModel();
			model.SerializeFrom(response.GetSubResponse(key), timestamp);

			mDecors.Add(key, model);
		}
	}

	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel response = base.SerializeTo();

		foreach (string key in mDecors.Keys)
		{
			WebServiceResponseModel serializedDecor = mDecors[key].SerializeTo();
			if (serializedDecor != null)
			{
				response.SetSubResponse(key, serializedDecor);
			}
		}

		return response;
	}

	/// <summary>
	/// Throws KeyNotFoundException for an absent decor id.
	/// </summary>
	public MapDecorModel this[string decorId]
	{
		get
		{
			return mDecors[decorId];
		}
	}
}
