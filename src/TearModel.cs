/*
 * Holds one rift tear: its id, its position and size given as percentages, and its aethyr. It is
 * kept in a shared registry keyed by "rift_tear_id" and refreshed in place by RiftModel.
 */
using UnityEngine;

using System;

public class TearModel : BaseModelResponse<TearModel>
{	
	#region interface
	
	public TearModel()
	{
	}

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		// All fields are ints, so GetInt truncates a fractional percentage from the server; for
		// example, 12.7 becomes 12.
		SerializeFrom(response, "rift_tear_id", ref mTearId);
		SerializeFrom(response, "x_pct", ref mXPct);
		SerializeFrom(response, "y_pct", ref mYPct);
		SerializeFrom(response, "size_pct", ref mSizePct);
		SerializeFrom(response, "aethyr", ref mAethyr);
	}
	
	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	#endregion

	#region accessors

	public int TearId
	{
		get
		{
			return mTearId;
		}
	}

	public int XPct
	{
		get
		{
			return mXPct;
		}
	}

	public int YPct
	{
		get
		{
			return mYPct;
		}
	}

	public int SizePct 
	{
		get
		{
			return mSizePct;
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
	
	int mTearId;
	int mXPct;
	int mYPct;
	int mSizePct;
	int mAethyr;
	
	#endregion
}
