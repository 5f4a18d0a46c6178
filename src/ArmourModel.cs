/*
 * Armour item that adds no data of its own and serializes exactly as its base item model.
 */
using UnityEngine;
using System;

public class ArmourModel : ItemModel
{
	public ArmourModel()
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
