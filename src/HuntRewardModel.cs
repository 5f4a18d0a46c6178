/*
 * Parses one hunt reward entry: a type string, an integer amount and a currency string, each read
 * from a flat key. SerializeTo returns null, so nothing is written back.
 */
using UnityEngine;
using System;
using Ionic.Zlib;
using System.Xml.Serialization;

public class HuntRewardModel : BaseResponse
{
	private int mAmount;
	private string mType;
	private string mCurrency;
	
	public HuntRewardModel () 
	{
	}
	
	public override void SerializeFrom( WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		SerializeFrom(response, "type", ref mType);
		SerializeFrom(response, "amount", ref mAmount);
		SerializeFrom(response, "currency", ref mCurrency);
	}
	
	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	#region Accessors

	public string Type
	{
		get { return mType; }
	}

	public int Amount
	{
		get { return mAmount; }
	}

	public string Currency
	{
		get { return mCurrency; }
	}
	
	#endregion
}
