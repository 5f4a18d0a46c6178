using System;
using System.Collections.Generic;

/// <summary>
/// A hired agent: another player working for this one, either placed at a location gathering cash
/// or aethyr (AgentType "cash" or "aethyr") or idle ("NONE"). The gathered amount fills up from
/// LastCollected to FullAmount at FullTime.
/// </summary>
public class AgentsModel : BaseModelResponse<AgentsModel>
{
	#region fields

	private PlayerModel mPlayer;
	private string mAgentType = "NONE";
	private LocationModel mLocation;
	private Dictionary<string, PlayerSkillModel> mAgentSkills = new Dictionary<string, PlayerSkillModel>();
	private DateTime mFullTime;
	private DateTime mLastCollected;
	private int mFullAmount;

	#endregion

	#region constructors

	public AgentsModel()
	{
	}

	#endregion

	#region methods

	/// <summary>
	/// The agent's player is the shared model of agent_user_id, refreshed from the same row; the
	/// location is the shared model of its id, refreshed from its own object.
	/// </summary>
	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		int agentUserId = 0;
		if (BaseResponse.SerializeFrom(response, "agent_user_id", ref agentUserId))
		{
			mPlayer = BaseModelResponse<PlayerModel>.Get(agentUserId);
			mPlayer.SerializeFrom(response, timestamp);
		}

		BaseResponse.SerializeFrom(response, "type", ref mAgentType);

		// The location comes as a "location" object (location_id and name); without one, or with
		// location_id 0, the agent is not placed.
		WebServiceResponseModel locationResponse = response.GetSubResponse("location");
		if (locationResponse != null && locationResponse.GetInt("location_id") > 0)
		{
			mLocation = BaseModelResponse<LocationModel>.Get(locationResponse.GetInt("location_id"));
			mLocation.SerializeFrom(locationResponse, timestamp);
		}
		else
		{
			mLocation = null;
		}

		WebServiceResponseModel skillsResponse = response.GetSubResponse("agent_skills");
		if (skillsResponse != null)
		{
			mAgentSkills.Clear();
			foreach (string skill in skillsResponse.Keys)
			{
				PlayerSkillModel skillModel = new PlayerSkillModel();
				skillModel.SerializeFrom(skillsResponse.GetSubResponse(skill), timestamp);
				mAgentSkills.Add(skill, skillModel);
			}
		}

		BaseResponse.SerializeFrom(response, "full_time", ref mFullTime);
		BaseResponse.SerializeFrom(response, "last_collected", ref mLastCollected);
		BaseResponse.SerializeFrom(response, "full_amount", ref mFullAmount);
	}

	public override WebServiceResponseModel SerializeTo()
	{
		return null;
	}

	#endregion

	#region properties

	public PlayerModel Player { get { return mPlayer; } }

	/// <summary>
	/// Set by the agent screens before AgentsManager.AssignAgent sends it.
	/// </summary>
	public string AgentType
	{
		get { return mAgentType; }
		set { mAgentType = value; }
	}

	/// <summary>
	/// Set by the hire screen to the location the agent is hired at, before AgentsManager.AssignAgent sends it.
	/// </summary>
	public LocationModel Location
	{
		get { return mLocation; }
		set { mLocation = value; }
	}

	/// <summary>
	/// Keyed by agent type: "cash" and "aethyr".
	/// </summary>
	public Dictionary<string, PlayerSkillModel> AgentSkills { get { return mAgentSkills; } }

	/// <summary>
	/// The level of the skill of the current type; 0 for an idle agent or an unknown skill.
	/// </summary>
	public int ActiveSkillLevel
	{
		get { return mAgentSkills.ContainsKey(mAgentType) ? mAgentSkills[mAgentType].Level : 0; }
	}

	public DateTime FullTime { get { return mFullTime; } }
	public DateTime LastCollected { get { return mLastCollected; } }
	public int FullAmount { get { return mFullAmount; } }

	/// <summary>
	/// True once FullTime has passed on the local clock, as the agent screens measure it.
	/// </summary>
	public bool IsFull { get { return DateTime.Now >= mFullTime; } }

	#endregion
}
