/*
 * Describes a piece of equipment with id, name and image strings and a link to a shared attribute
 * entry held by the game data manager, converting to and from a web service response.
 */
using System;

public class EquipmentModel : BaseModelResponse<EquipmentModel>
{
	private string mId;
	private string mName;
	private string mImage;
	private EquipmentAttributeModel mAttribute;

	public EquipmentModel()
	{
	}


	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);
		
		SerializeFrom(response, "equipment_id", ref mId);
		SerializeFrom(response, "name", ref mName);
		SerializeFrom(response, "image", ref mImage);
		
		if(response.HasKey("attribute"))
		{
			// Only the integer id is read, and the model stores the matching entry from
			// EquipmentAttributeDict. SerializeTo writes back just that entry's Id.
			mAttribute = GameDataManager.Instance.EquipmentAttributeDict[response.GetInt("attribute")];
		}
	}


	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel response = base.SerializeTo();
		
		SerializeTo(ref response, "equipment_id", mId);
		SerializeTo(ref response, "name", mName);
		SerializeTo(ref response, "image", mImage);
		
		if(mAttribute != null)
		{
			response.SetInt("attribute", mAttribute.Id);
		}
		
		return response;
	}


	public string Id
	{
		get { return mId; }
	}
	
	public string Name
	{
		get { return mName; }
	}
	
	public string Image
	{
		get { return mImage; }
	}
	
	public EquipmentAttributeModel Attribute
	{
		get { return mAttribute; }
	}
}
