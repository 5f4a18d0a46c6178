/*
 * Parses one gameboard activity together with its type-specific description. The activity_type_id
 * string is matched against the SlotActivityType names. Hunt and rift details go into small holder
 * objects and register this activity with LocationManager, and button activities keep only a
 * label. The gameboard id, reference id and an optional gate price are read after the description.
 */
using System;

/// <summary>
/// Holds a hunt description: the hunt type, the monster count and the id of the toughest monster.
/// </summary>
public class HuntActivity
{
	public string type;
	public int numMonsters;
	public string toughestMonsterId;
}

/// <summary>
/// Holds a rift description: the rift type and its counts of tears and spirits.
/// </summary>
public class RiftActivity
{
	public string type;
	public int numTears;
	public int numSpirits;
}

public class ButtonActivity
{
	public string label;
}

public class SlotActivityModel : BaseModelResponse<SlotActivityModel>
{
	public enum SlotActivityType
	{
		Hunt = 0,
		Rift,
		Butn,
		Trig,
		/// <summary>
		/// Max marks the end of the real types and is also the result for a type string that
		/// matches no name.
		/// </summary>
		Max
	}

	private int mId;
	private SlotActivityType mType;
	private HuntActivity mHunt;
	private RiftActivity mRift;
	private ButtonActivity mButton;
	private int mGameboardId;
	private int mReferenceId;
	private PriceModel mGatePrice;

	public SlotActivityModel () 
	{
	}
	
	public override void SerializeFrom( WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		SerializeFrom (response, "gameboard_activity_id", ref mId);

		string strType = mType.ToString ();
		SerializeFrom (response, "activity_type_id", ref strType);
		// The match is case-sensitive against the enum names: Butn matches, but butn gives Max.
		mType = GetActivityTypeFromString (strType);
		
		WebServiceResponseModel descriptionRes = response.GetSubResponse ("description");
		
		if (descriptionRes != null)
		{
			switch (mType)
			{
			case SlotActivityType.Hunt:
			{
				mHunt = new HuntActivity ();
				mHunt.type = descriptionRes.GetString ("type");
				mHunt.numMonsters = descriptionRes.GetInt ("monsters");
				mHunt.toughestMonsterId = descriptionRes.GetString ("tough");
				
				// AddMapHunt is called on every parse that has a description, so parsing the same
				// activity again calls it again. The rift branch works the same way.
				SingletonMonoBehaviour<LocationManager>.Instance.AddMapHunt(this);
			}
				break;
			case SlotActivityType.Rift:
			{
				mRift = new RiftActivity ();
				mRift.type = descriptionRes.GetString("type");
				mRift.numTears = descriptionRes.GetInt ("tears");
				mRift.numSpirits = descriptionRes.GetInt ("spirits");
				
				SingletonMonoBehaviour<LocationManager>.Instance.AddMapRift(this);
			}
				break;
			case SlotActivityType.Butn:
			{
				mButton = new ButtonActivity ();
				mButton.label = descriptionRes.GetString ("label");
			}
				break;
			// Trig, Max and any unknown type read no description fields.
			default:
			{
			}
				break;
			}
		}
		
		SerializeFrom(response, "gameboard_id", ref mGameboardId);
		SerializeFrom(response, "reference_id", ref mReferenceId);

		// descriptionRes may be null here, and it is passed on unchanged. HasGatePrice reports
		// whether a price was stored.
		PriceModel.SerializePriceFrom(descriptionRes, timestamp, "gates", ref mGatePrice);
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
	
	public SlotActivityType Type
	{
		get { return mType; }
	}
	
	public HuntActivity Hunt
	{
		get { return mHunt; }
	}
	
	public RiftActivity Rift
	{
		get { return mRift; }
	}
	
	public ButtonActivity Button
	{
		get { return mButton; }
	}
	
	public int GameboardId
	{
		get { return mGameboardId; }
	}

	public int ReferenceId
	{
		get { return mReferenceId; }
	}

	public PriceModel GatePrice
	{
		get { return mGatePrice; }
	}

	public bool HasGatePrice
	{
		// False until a gates price has been stored.
		get { return (mGatePrice != null); }
	}

	#endregion
	
	#region Utility
	
	private SlotActivityType GetActivityTypeFromString( string strType)
	{
		// Example: Rift has index 1, so the loop returns on its second pass. A string that matches
		// no name falls through to Max.
		for (int i=0; i<(int)SlotActivityType.Max; i++)
		{
			SlotActivityType type = (SlotActivityType)i;
			if (strType == type.ToString())
			{
				return type;
			}
		}
		
		return SlotActivityType.Max;
	}

	#endregion
}
