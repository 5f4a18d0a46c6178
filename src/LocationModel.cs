/*
 * Parses a location from either a slot entry or a plain location entry.
 */
using System;

public class LocationModel : BaseModelResponse<LocationModel>
{	
	private int mId;
	private string mName;
	
	public LocationModel() {}
	
	public override void SerializeFrom( WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		// A slot whose slot_type_id is Locn carries the location in reference_id and description.
		// Any other response, including a slot of another type, is read through location_id and
		// name.
		if (response.HasKey("slot_type_id") && response.GetString("slot_type_id") == "Locn")
		{
			SerializeFrom(response, "reference_id", ref mId);
			SerializeFrom(response, "description", ref mName);
		}
		else
		{		
			SerializeFrom(response, "location_id", ref mId);
			SerializeFrom(response, "name", ref mName);
		}
	}
	
	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	#region Accessors
	
	public int Id
	{
		get { return mId; }
	}
	
	public string Name
	{
		get { return mName; }
		set { mName = value; }
	}

	#endregion
}
