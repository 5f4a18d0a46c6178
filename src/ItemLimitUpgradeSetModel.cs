/*
 * Builds a table of item limit upgrades keyed by integer level from a response whose top-level
 * keys are level numbers. Each key's sub-response is turned into an ItemLimitUpgradeModel.
 * SerializeTo writes the table back, with each level as a key. Lookups go through the indexer and
 * ContainsKey.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class
ItemLimitUpgradeSetModel : BaseModelResponse<ItemLimitUpgradeSetModel>
{
	private	Dictionary<int, ItemLimitUpgradeModel>	mUpgradeLevels = null;

	// construction -------------------------------------------------------------
	public ItemLimitUpgradeSetModel() : base()
	{}


	public override void
	SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		// The dictionary is rebuilt on every call, so levels from an earlier call are dropped; it
		// stays null until this method runs, and SerializeTo needs it.
		this.mUpgradeLevels = new Dictionary<int, ItemLimitUpgradeModel>();

		ArrayList	levels = response.Keys;
		for (int iLevel = 0; iLevel < levels.Count; ++iLevel)
		{
			// int.Parse throws on a non-numeric key, and "01" and "1" both give 1, so the later
			// Add throws on the duplicate.
			int	level = int.Parse(levels[iLevel] as string);
			ItemLimitUpgradeModel	upgradeModel = new ItemLimitUpgradeModel();
			WebServiceResponseModel	upgradeResponse = response.GetSubResponse(levels[iLevel] as string);
			upgradeModel.SerializeFrom(upgradeResponse, timestamp);
			this.mUpgradeLevels.Add(level, upgradeModel);
		}
	}
	public override WebServiceResponseModel
	SerializeTo()
	{
		WebServiceResponseModel	response = base.SerializeTo();
		foreach (int level in this.mUpgradeLevels.Keys)
		{
			// Keys are written with level.ToString(), so a key read as "01" comes back as "1";
			// null sub-responses are skipped.
			WebServiceResponseModel subResponse = this.mUpgradeLevels[level].SerializeTo();

			if (subResponse != null)
				response.SetSubResponse(level.ToString(), subResponse);
		}

		return response;
	}

	// properties ---------------------------------------------
	public	ItemLimitUpgradeModel
			this[int level] { get { return this.mUpgradeLevels[level]; } }

	public	bool
			ContainsKey(int key)
	{ return this.mUpgradeLevels.ContainsKey(key); }
}
