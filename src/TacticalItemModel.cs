using UnityEngine;
using System;

/// <summary>
/// Tactical items, the duel items, add nothing to ItemModel; the type exists so SerializeItem and
/// IsTactical can tell them apart.
/// </summary>
public class TacticalItemModel : ItemModel
{
	public TacticalItemModel()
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
