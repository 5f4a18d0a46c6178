using UnityEngine;
using System;

/// <summary>
/// A weapon adds to ItemModel the sound of its attack, whose file name also picks the hit effect
/// in a hunt, and the text shown with the damage of a normal hit.
/// </summary>
public class WeaponModel : ItemModel
{
	private string mSound;
	private string mDefaultDamageText;

	public WeaponModel()
	{
	}


	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		SerializeFrom(response, "sound", ref mSound);
		SerializeFrom(response, "default_damage_text", ref mDefaultDamageText);
	}


	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel response = base.SerializeTo();

		SerializeTo(ref response, "sound", mSound);
		SerializeTo(ref response, "default_damage_text", mDefaultDamageText);

		return response;
	}

	public string Sound
	{
		get { return mSound; }
	}

	public string DefaultDamageText
	{
		get { return mDefaultDamageText; }
	}
}
