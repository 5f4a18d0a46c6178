/*
 * Parses one tank taking part in a hunt: the player it refers to, plus damage, proc chance and hit
 * count.
 */
using UnityEngine;
using System;
using Ionic.Zlib;
using System.Xml.Serialization;

public class HuntTankModel : BaseResponse
{
	private PlayerModel mPlayer;
	private int mDamage;
	private int mProcChance;
	private int mNumHits;
	
	public HuntTankModel () 
	{
	}
	
	public override void SerializeFrom( WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		// The same response object is used to find the PlayerModel by user_id and to fill it, so
		// the player fields sit at the same level as damage and num_hits.
		mPlayer = BaseModelResponse<PlayerModel>.Get (response.GetInt ("user_id"));
		mPlayer.SerializeFrom (response, timestamp);
		
		SerializeFrom(response, "damage", ref mDamage);
		SerializeFrom(response, "proc_chance", ref mProcChance);
		SerializeFrom(response, "num_hits", ref mNumHits);
	}
	
	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	#region Accessors

	public PlayerModel Player
	{
		get { return mPlayer; }
	}

	public int Damage
	{
		get { return mDamage; }
	}

	public int ProcChance
	{
		get { return mProcChance; }
	}

	public int NumHits
	{
		get { return mNumHits; }
		// NumHits is the only field here with a setter, so callers can change it after parsing.
		set { mNumHits = value; }
	}

	#endregion
}
