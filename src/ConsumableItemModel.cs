/*
 * Consumable item with no extra fields; both serialization overrides just pass through to the base
 * item model.
 */
using UnityEngine;
using System;

public class ConsumableItemModel : ItemModel
{
	public ConsumableItemModel()
	{
	}


	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);
	}


	public override WebServiceResponseModel SerializeTo()
	{
		return base.SerializeTo();
	}
}
