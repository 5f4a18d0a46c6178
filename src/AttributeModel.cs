/*
 * Represents one attribute bonus: an integer value with a unit of points or percent, plus optional
 * ids tying it to a class, an activity and a purpose, read from and written back to a web service
 * response.
 */
using UnityEngine;
using System;

public class AttributeModel : BaseResponse
{
	public enum UnitType
	{
		Point = 0,
		Percent = 1
	}
	
	private string mAttributeId;
	private string mClassId;
	private string mActivityId;
	private string mPurpose;	
	
	private UnitType mUnit;
	private int mValue;
	
	public AttributeModel()
	{
		
	}
	
	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);
		
		SerializeFrom(response, "value", ref mValue);
		
		string unitStr = string.Empty;
		// The unit changes only when a unit entry is read. Any text other than percent, including
		// point or an unknown word, becomes Point, and a new model starts at Point, the zero enum
		// value.
		if(SerializeFrom(response, "unit", ref unitStr))
		{
			if(unitStr == "percent")
			{
				mUnit = UnitType.Percent;
			}
			else
			{
				mUnit = UnitType.Point;
			}
		}
		
		SerializeFrom(response, "attribute_id", ref mAttributeId);
		SerializeFrom(response, "class_id", ref mClassId);
		SerializeFrom(response, "activity_id", ref mActivityId);
		SerializeFrom(response, "purpose", ref mPurpose);
	}
	
	
	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel response = base.SerializeTo();
		
		SerializeTo(ref response, "value", mValue);
		
		string unitStr = string.Empty;
		// A unit is always written, so a model read without one serializes as point.
		if(mUnit == UnitType.Percent)
		{
			unitStr = "percent";
		}
		else
		{
			unitStr = "point";
		}
		SerializeTo(ref response, "unit", unitStr);
		
		SerializeTo(ref response, "attribute_id", mAttributeId);
		SerializeTo(ref response, "class_id", mClassId);
		SerializeTo(ref response, "activity_id", mActivityId);
		SerializeTo(ref response, "purpose", mPurpose);
		
		return response;
	}
	
	public UnitType Unit
	{
		get { return mUnit; }
	}
	
	public int Value
	{
		get { return mValue; }
	}
	
	public string AttributeId
	{
		get { return mAttributeId; }
	}

	public string ClassId
	{
		get { return mClassId; }
	}
	
	/// <summary>
	/// These Has checks become true once the id has been set from a response, since the fields
	/// start null.
	/// </summary>
	public bool HasClassId
	{
		get { return mClassId != null;}
	}

	public string ActivityId
	{
		get { return mActivityId; }
	}
	
	public bool HasActivityId
	{
		get { return mActivityId != null; }
	}

	public string Purpose
	{
		get { return mPurpose; }
	}
	
	public bool HasPurpose
	{
		get { return mPurpose != null; }
	}
}
