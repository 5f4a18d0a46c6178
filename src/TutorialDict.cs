/*
 * Indexes canned tutorial responses by service name, then by method name, with each pair holding a
 * list of candidates in the order they were read. SerializeFrom rebuilds the whole index from
 * entries that each carry service_name and method_name. SerializeTo flattens the index back out,
 * keying each entry by its Index. GetTutorialResponse picks a candidate for a call by comparing
 * the caller's parameters with each candidate's Parameters, falling back to the first candidate
 * that has none.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class TutorialDict : BaseResponse
{
    // primary key is in model
    private Dictionary<string, Dictionary<string, BetterList<TutorialResponseModel>>> mTutorialDict 
        = new Dictionary<string, Dictionary<string, BetterList<TutorialResponseModel>>>();

    public TutorialDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        // Cleared first, so each read replaces the index instead of merging with the previous one.
        mTutorialDict.Clear();

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            // The outer keys only reach each entry. The grouping comes from the service_name and
            // method_name fields inside it.
            WebServiceResponseModel tutorial = response.GetSubResponse((string)keys[i]);

            string serviceName = tutorial.GetString("service_name");
            // The inner dictionary and list are created the first time a service or method
            // appears, so several entries for the same pair collect in one list in read order.
            if (!mTutorialDict.ContainsKey(serviceName))
                mTutorialDict.Add(serviceName, new Dictionary<string, BetterList<TutorialResponseModel>>());
            string methodName = tutorial.GetString("method_name");
            if (!mTutorialDict[serviceName].ContainsKey(methodName))
                mTutorialDict[serviceName].Add(methodName, new BetterList<TutorialResponseModel>());

            TutorialResponseModel tutorialModel = new TutorialResponseModel();
            tutorialModel.SerializeFrom(tutorial, timestamp);
            mTutorialDict[serviceName][methodName].Add(tutorialModel);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        WebServiceResponseModel response = base.SerializeTo();

        foreach (string serviceName in mTutorialDict.Keys)
        {
            foreach (string methodName in mTutorialDict[serviceName].Keys)
            {
                BetterList<TutorialResponseModel> tutorials = mTutorialDict[serviceName][methodName];
                for (int i = 0; i < tutorials.size; i++)
                {
                    WebServiceResponseModel serializedTutorial = tutorials[i].SerializeTo();
                    if (serializedTutorial != null)
                    {
                        // Both names are written back from the index keys, so each entry carries
                        // the fields SerializeFrom groups by.
                        serializedTutorial.SetString("service_name", serviceName);
                        serializedTutorial.SetString("method_name", methodName);
                        // Entries are keyed by the model's Index, not by the outer key they were
                        // read from.
                        response.SetSubResponse(tutorials[i].Index.ToString(), serializedTutorial);
                    }
                }
            }
        }

        return response;
    }

    public bool GetTutorialResponse(string serviceName, string methodName, Dictionary<string, string> parameters, out TutorialResponseModel response)
    {
        // Starts null so the parameterless fallback below can tell whether a default has already
        // been taken.
        response = null;

        // check for tutorial dictionary service or method name key existence
        if (!mTutorialDict.ContainsKey(serviceName))
            return false;
        if (!mTutorialDict[serviceName].ContainsKey(methodName))
            return false;

        // find tutorials that match all the service name and method name
        // for the given parameters
        BetterList<TutorialResponseModel> tutorials = mTutorialDict[serviceName][methodName];
        for (int i = 0; i < tutorials.size; i++)
        {
            // the first tutorial response with no parameter will be the default response
            // if no other tutorial response is found
            if (tutorials[i].Parameters == null)
            {
                if (response == null)
                    response = tutorials[i];
            }
            else
            {
                bool parametersMatch = true;
                // A candidate is rejected only on a key it defines with a different value. Caller
                // keys it does not mention are ignored. For example, a caller passing a=1 and b=2
                // matches a candidate with a=1 but not one with a=3.
                foreach (string param in parameters.Keys)
                {
                    if (tutorials[i].Parameters.HasKey(param) &&
                        tutorials[i].Parameters.GetString(param) != parameters[param])
                    {
                        parametersMatch = false;
                        break;
                    }
                }

                // The first parameterised match ends the search and replaces any parameterless
                // default chosen earlier.
                if (parametersMatch)
                {
                    response = tutorials[i];
                    break;
                }
            }
        }

        // True when either a parameter match or a parameterless default was found. Otherwise
        // response stays null.
        if (response != null)
            return true;

        return false;
    }
}
