/*
 * Turns a response whose keys are level numbers, each holding one level's data, into a dictionary
 * of SkillLevellingModel by level, and writes it back with the same keys; the indexer and
 * ContainsKey look levels up in that dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The level table of one skill, keyed by level number.
/// </summary>
public class SkillLevellingSetModel : BaseModelResponse<SkillLevellingSetModel>
{
	private Dictionary<int, SkillLevellingModel> mSkillLevels;

	public SkillLevellingSetModel()
		: base()
	{
	}

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		// A fresh dictionary each call, so reading again replaces the earlier table rather than
		// merging into it.
		mSkillLevels = new Dictionary<int, SkillLevellingModel>();

		ArrayList keys = response.Keys;
		for (int i = 0; i < keys.Count; i++)
		{
			// Each key must be an integer text: "3" gives level 3, while a key such as "max"
			// throws FormatException.
			int level = int.Parse(keys[i] as string);

			SkillLevellingModel model = new SkillLevellingModel();
			WebServiceResponseModel serializedLevel = response.GetSubResponse(keys[i] as string);
			model.SerializeFrom(serializedLevel, timestamp);

			// Keys "3" and "03" both parse to 3, and the second Add then throws ArgumentException.
			mSkillLevels.Add(level, model);
		}
	}

	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel response = base.SerializeTo();

		foreach (int key in mSkillLevels.Keys)
		{
			WebServiceResponseModel serializedLevel = mSkillLevels[key].SerializeTo();
			// A level whose data serializes to null is left out of the written response.
			if (serializedLevel != null)
			{
				response.SetSubResponse(key.ToString(), serializedLevel);
			}
		}

		return response;
	}

	/// <summary>
	/// Throws KeyNotFoundException for an absent level.
	/// </summary>
	public SkillLevellingModel this[int level]
	{
		get
		{
			return mSkillLevels[level];
		}
	}

	public bool ContainsKey(int level)
	{
		return mSkillLevels.ContainsKey(level);
	}
}
