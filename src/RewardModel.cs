/*
 * Turns one reward entry into a cash, aethyr or item reward, chosen by its "type" text.
 * SerializeRewards builds a fresh RewardModel for each element of a response's "rewards" array.
 * Each typed getter returns its value only for the matching type, so a cash reward of 50 reports
 * Cash 50, Aethyr 0 and Item null.
 */
using System;
using UnityEngine;

public class RewardModel : BaseResponse
{
	#region enums

	public enum RewardType
	{
		Cash,
		Aethyr,
		Item,
	}

	#endregion

	#region members

	private RewardType mType;
	private int mAmount;
	private ItemModel mItem;

	#endregion

	#region interface

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		// With this default, a missing "type" field matches no case below, so the fields stay as
		// they were.
		string type = "unsupported";
		SerializeFrom(response, "type", ref type);

		switch(type)
		{
		case "cash":
			mType = RewardType.Cash;
			SerializeFrom(response, "amount", ref mAmount);
			break;
		case "aethyr":
			mType = RewardType.Aethyr;
			SerializeFrom(response, "amount", ref mAmount);
			break;
		case "item":
			mType = RewardType.Item;
			string itemId = string.Empty;
			if(SerializeFrom(response, "item_id", ref itemId))
			{
				// The item comes from the game's shared item table, looked up by its id text, not
				// from the response itself.
				mItem = GameDataManager.Instance.ItemDict[itemId];
			}
			break;
		}
	}

	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	public static BetterList<RewardModel> SerializeRewards(WebServiceResponseModel response, DateTime timestamp)
	{
		BetterList<RewardModel> ret = new BetterList<RewardModel>();

		BetterList<WebServiceResponseModel> rewards = response.GetArray<WebServiceResponseModel>("rewards");
		// A missing "rewards" field gives an empty list, not null.
		if (rewards != null)
		{
			for (int i = 0; i < rewards.size; i++)
			{
				RewardModel reward = new RewardModel();
				reward.SerializeFrom(rewards[i], timestamp);
				ret.Add(reward);
			}
		}

		return ret;
	}

	#endregion

	#region properties

	public RewardType Type
	{
		get
		{
			return mType;
		}
	}

	public int Cash
	{
		get
		{
			return mType == RewardType.Cash ? mAmount : 0;
		}
	}

	public int Aethyr
	{
		get
		{
			return mType == RewardType.Aethyr ? mAmount : 0;
		}
	}

	public ItemModel Item
	{
		get
		{
			return mType == RewardType.Item ? mItem : null;
		}
	}

	#endregion
}
