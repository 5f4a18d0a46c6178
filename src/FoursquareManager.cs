/*
 * Fetches venues near the device from the Foursquare venue search API and keeps a reduced JSON
 * copy for other code to read. GetFoursquareVenues starts a coroutine that sets State to
 * Initializing, waits for LocationManager, then sends a GET request and polls it once per frame. A
 * missing location, a request exception, a non-200 HTTP status or a non-200 meta code each set
 * State to Failed and end the search. On success, FSVenueData holds only each venue's id, name,
 * some location fields and its primary category ids, and State becomes Ready. No event is raised,
 * so callers read State to learn the outcome.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using HTTP;

public class FoursquareManager : SingletonMonoBehaviour<FoursquareManager> 
{
	public enum FSDataState
	{
		/// <summary>
		/// The default value, kept until the first search starts.
		/// </summary>
		NotReady,
		Initializing,
		Ready,
		Failed
	}

	private string mFSUrl = "https://api.foursquare.com/v2/";
	private string mFSCommandVenueSearch = "venues/search";

	private string mClientId = "YOUR_FOURSQUARE_CLIENT_ID";
	private string mClientSecret = "YOUR_FOURSQUARE_CLIENT_SECRET";
	private string mVersion = "20111001";

    private string mAuthToken;

	/// <summary>
	/// Sent as the limit parameter of the search.
	/// </summary>
	private int mSearchLimit = 50;

    /// <summary>
    /// Null while a search runs or after it fails, because each search resets it at the start.
    /// </summary>
    private JSONObject mFSCompactVenueData;

    private FSDataState mState;

    protected override void Init()
    {
        
    }

    //PUBLIC FUNCTIONS
    public FSDataState State
    {
        get
        {
            return mState;
        }
    }
    public JSONObject FSVenueData
    {
        get
        {
            return mFSCompactVenueData;
        }
    }

    public void GetFoursquareVenues()
    {
        StartCoroutine(SendVenueSearchCommand());
    }

    public void RetryGetFoursquareVenues()
    {
        GetFoursquareVenues();
    }

    IEnumerator SendVenueSearchCommand()
    {
        mState = FSDataState.Initializing;
        mFSCompactVenueData = null;

        // wait until location has been acquired
        while (!LocationManager.Instance.LocationReady)
        {
            yield return new WaitForEndOfFrame();
        }

        // Make sure we can access a valid location
        if ((LocationManager.Instance.Latitude == 0.0f) && (LocationManager.Instance.Longitude == 0.0f))
        {
            mState = FSDataState.Failed;
            yield break;
        }

        // Coordinates are formatted with the invariant culture, so the decimal separator is a dot
        // whatever the device locale.
        string url = mFSUrl + mFSCommandVenueSearch + "?" +
                     "v=" + mVersion + "&" +
                     "ll=" + LocationManager.Instance.Latitude.ToString(CultureInfo.InvariantCulture) + "," + LocationManager.Instance.Longitude.ToString(CultureInfo.InvariantCulture) + "&" +
                     "client_id=" + mClientId + "&" +
                     "client_secret=" + mClientSecret + "&" +
					 "intent=checkin" + "&" +
					 "limit=" + mSearchLimit.ToString() + "";
		
        if(mAuthToken != null)
        {
            url += "&oauth_token=" + mAuthToken;
        }

        // Only the logged copy has the client secret and token replaced with "***"; the request
        // itself keeps them.
        string logUrl = url;
        if (!string.IsNullOrEmpty(mClientSecret))
        {
            logUrl = logUrl.Replace(mClientSecret, "***");
        }
        if (!string.IsNullOrEmpty(mAuthToken))
        {
            logUrl = logUrl.Replace(mAuthToken, "***");
        }
        Debug.Log("4sq Request: Url=\"" + logUrl + "\"");

        HTTP.Request theReq = new HTTP.Request("GET", url);

        theReq.Send();

        // Polls the request once per frame until it completes.
        while (!theReq.isDone)
        {
            // Wait
            yield return new WaitForEndOfFrame();
        }

        if (theReq.exception != null)
        {
            // Request ended on an exception (can be either a connection or timeout exception)
            Debug.Log("4sq Error: " + theReq.exception.Message);
            mState = FSDataState.Failed;
            yield break;
        }

        if (theReq.response.status != 200)
        {
            // Foursquare server returned non-200 response code
            string errorText = theReq.response.Text;
            Debug.Log("4sq Error: [" + theReq.response.status + "] " + errorText);
            mState = FSDataState.Failed;
            yield break;
        }

        // success process request results
        string responseText = theReq.response.Text;
        Debug.Log("4sq Response: " + responseText);

        JSONObject json = new JSONObject(responseText);

        // The body's meta.code can report an error even when the HTTP status is 200.
        if (json["meta"]["code"].n != 200)
        {
            // 4square request error
            Debug.Log("4sq Error: " + json["meta"]["errorDetail"].str);
            mState = FSDataState.Failed;
            yield break;
        }

        // success!

        // Parse data from 4square json response to a compacted format
        mFSCompactVenueData = JSONObject.obj;
        mFSCompactVenueData.AddField("response", JSONObject.obj);
        mFSCompactVenueData["response"].AddField("venues", JSONObject.arr);

        System.Collections.ArrayList venueData = json["response"]["venues"].list;
        for (int v = 0; v < venueData.Count; v++)
        {
            JSONObject origVenue = venueData[v] as JSONObject;
            JSONObject compactVenue = JSONObject.obj;

            compactVenue.AddField("id", origVenue["id"]);
            compactVenue.AddField("name", origVenue["name"]);

            compactVenue.AddField("location", JSONObject.obj);
            compactVenue["location"].AddField("address", origVenue["location"]["address"]);
            compactVenue["location"].AddField("lat", origVenue["location"]["lat"]);
            compactVenue["location"].AddField("lng", origVenue["location"]["lng"]);
            compactVenue["location"].AddField("postalCode", origVenue["location"]["postalCode"]);
            compactVenue["location"].AddField("city", origVenue["location"]["city"]);
            compactVenue["location"].AddField("state", origVenue["location"]["state"]);
            compactVenue["location"].AddField("country", origVenue["location"]["country"]);

            compactVenue.AddField("categories", JSONObject.arr);

            System.Collections.ArrayList categories = origVenue["categories"].list;
            for (int c = 0; c < categories.Count; c++)
            {
                JSONObject origCategory = categories[c] as JSONObject;
                // Keeps only categories flagged primary, and only their id. A venue with no
                // primary category gets an empty categories array.
                if (origCategory["primary"] != null && origCategory["primary"].b == true)
                {
                    JSONObject compactCategory = JSONObject.obj;

                    compactCategory.AddField("id", origCategory["id"]);

                    compactVenue["categories"].Add(compactCategory);
                }
            }

            mFSCompactVenueData["response"]["venues"].Add(compactVenue);
        }

        Debug.Log("4sq Compact Venue Data: " + mFSCompactVenueData.ToString());

        mState = FSDataState.Ready;
    }

}
