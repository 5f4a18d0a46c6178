/*
 * Holds one rift spirit's id and percentage stats, kept in a shared registry keyed by
 * "rift_spirit_id" and refreshed in place by RiftModel.
 */
using UnityEngine;

using System;

public class SpiritModel : BaseModelResponse<SpiritModel>
{	
	#region interface
	
	public SpiritModel()
	{
	}

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		// Missing fields keep their earlier values, because the instance is reused.
		SerializeFrom(response, "rift_spirit_id", ref mSpiritId);
		SerializeFrom(response, "speed_pct", ref mSpeedPct);
		SerializeFrom(response, "agility_pct", ref mAgilityPct);
		// The "strength_pct" field is what fills mAethyr, so Aethyr returns that server value.
		SerializeFrom(response, "strength_pct", ref mAethyr);
	}
	
	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	#endregion

	#region accessors

	public int SpiritId
	{
		get
		{
			return mSpiritId;
		}
	}

	public int SpeedPct
	{
		get
		{
			return mSpeedPct;
		}
	}

	public int AgilityPct
	{
		get
		{
			return mAgilityPct;
		}
	}

	public int Aethyr
	{
		get
		{
			return mAethyr;
		}
	}

	#endregion
	
	#region members
	
	int mSpiritId;
	int mSpeedPct;
	int mAgilityPct;
	int mAethyr;
	
	#endregion
}
