/*
 * Keeps the client's list of agents in step with the server. ListAgents sends the "Agent"/"List"
 * call, and the handler registered in Init rebuilds the cached list from the reply and then raises
 * OnListAgents. CurrentAgents and GetAgentByLocation read that cache, which stays null until the
 * first successful reply. AssignAgent and Collect only send requests, and no reply handler for
 * them is registered here.
 */
using System;
using UnityEngine;

public class AgentsManager : SingletonMonoBehaviour<AgentsManager> 
{
    private BetterList<AgentsModel> mAgents;

    public delegate void ListAgentsDelegate(BetterList<AgentsModel> agents);
    public event ListAgentsDelegate OnListAgents;

    protected override void Init()
    {
        // Routes replies to the "Agent"/"List" call to ListAgentsHandler.
        WebServiceManager.Instance.AddResponseHandler(ListAgentsHandler, "Agent", "List");
    }

    //PUBLIC FUNCTIONS
    public BetterList<AgentsModel> CurrentAgents
    {
        get
        {
            return mAgents;
        }
    }

    /// <summary>
    /// Returns the first agent whose Location id matches and skips agents with no location. Null
    /// comes back both when nothing matches and when the list has not been loaded yet.
    /// </summary>
    public AgentsModel GetAgentByLocation(int locationId)
    {
        if(mAgents == null)
        {
            return null;
        }

        for(int i = 0; i < mAgents.size; ++i)
        {
            if(mAgents[i].Location != null)
            {
                if(mAgents[i].Location.Id == locationId)
                {
                    return mAgents[i];
                }
            }
        }

        return null;
    }

    public void ListAgents()
    {
        WebServiceManager.Instance.CallWebService("Agent", "List");
    }

    public void AssignAgent(AgentsModel agent)
    {
        // An agent with no location is sent with location_id "0".
        WebServiceManager.Instance.CallWebService("Agent", "Assign", "agent_id", agent.Player.AgentUserId.ToString(), "location_id", (agent.Location == null ? "0" : agent.Location.Id.ToString()), "type", agent.AgentType);
    }

    public void Collect(AgentsModel agent)
    {
        WebServiceManager.Instance.CallWebService("Agent", "Collect", "agent_id", agent.Player.AgentUserId.ToString(), "on_map", "0");
    }

    //INTERNAL FUNCTIONS
    private void ListAgentsHandler(bool success, WebServiceResponseModel response, DateTime timestamp)
    {
        if(success)
        {
            // A new list replaces the old one on each success, so a caller holding the earlier
            // list keeps the earlier contents. A failed reply leaves the cache as it was.
            mAgents = new BetterList<AgentsModel>();

            BetterList<WebServiceResponseModel> responseAgents = response.GetArray<WebServiceResponseModel>("agents");

            for(int i = 0; i < responseAgents.size; ++i)
            {
                int id = responseAgents[i].GetInt("agent_user_id");

                // Gets the model for this agent_user_id from BaseModelResponse, and SerializeFrom
                // then overwrites its fields with this entry.
                AgentsModel model = BaseModelResponse<AgentsModel>.Get(id);

                model.SerializeFrom(responseAgents[i], timestamp);

                mAgents.Add(model);
            }

            if(OnListAgents != null)
            {
                OnListAgents(mAgents);
            }
        }
    }
}
