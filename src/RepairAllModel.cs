/*
 * Parses a total cost and an item breakdown. Each item in the breakdown is sorted into the current
 * player's matching weapon or armour inventory entry.
 */
using UnityEngine;
using System;

public class RepairAllModel : BaseResponse
{
	private PriceModel mCost;
	
	private BetterList<InventoryWeaponModel> mWeapons;
	private BetterList<InventoryArmourModel> mArmours;
	
	public RepairAllModel ()
	{
	}
	
	public override void SerializeFrom( WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		PriceModel.SerializePriceFrom(response, timestamp, "total_cost", ref mCost);
		
		// Both lists are recreated on every parse. With no breakdown key they are empty, not null.
		mWeapons = new BetterList<InventoryWeaponModel>();
		mArmours = new BetterList<InventoryArmourModel>();
		if (response.HasKey("breakdown"))
		{
			BetterList<WebServiceResponseModel> overview = response.GetArray<WebServiceResponseModel>("breakdown");
			for (int i=0; i<overview.size; i++)
			{
				// The item definition from GameDataManager decides the category. The entry added
				// to a list is whatever the current player's GetInventoryItem returns for that
				// item_id.
				ItemModel item = SingletonMonoBehaviour<GameDataManager>.Instance.ItemDict[overview[i].GetString("item_id")];
				if (item.IsWeapon())
				{
					InventoryWeaponModel weapon = (InventoryWeaponModel)SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.GetInventoryItem(typeof(InventoryWeaponModel), overview[i].GetString("item_id"));
					mWeapons.Add (weapon);
				}
				else if (item.IsArmour())
				{
					InventoryArmourModel armour = (InventoryArmourModel)SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.GetInventoryItem(typeof(InventoryArmourModel), overview[i].GetString("item_id"));
					mArmours.Add (armour);
				}
			}
		}
	}
	
	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	#region Accessors
	
	public PriceModel Cost
	{
		get { return mCost; }
	}
	
	public BetterList<InventoryWeaponModel> Weapons
	{
		get { return mWeapons; }
	}
	
	public BetterList<InventoryArmourModel> Armours
	{
		get { return mArmours; }
	}
	
	#endregion
}
