using UnityEngine;

using HTTP;

/// <summary>
/// Model storing data about the download of a single resource (e.g. a Texture2D)
/// </summary>
public class ResourceDownloadModel
{
	/// <summary>
	/// final tells the callback whether this is the last call for the download.
	/// </summary>
	public delegate void ResourceDownloadCallbackDelegate(Texture2D responce, object storedData, bool final);
	public struct DownloadResponce
	{
		public ResourceDownloadCallbackDelegate OnComplete;
		public object StoredData;
	};

	public string Name
	{
		set
		{
			mName = value;
		}
		get
		{
			return mName;
		}
	}
	public string Location
	{
		set
		{
			mLocation = value;
		}
		get
		{
			return mLocation;
		}
	}

	/// <summary>
	/// All callers waiting on the same resource are queued here and answered when it arrives.
	/// </summary>
	public BetterList<DownloadResponce> ResponceRequests
	{
		set
		{
			mResponceRequests = value;
		}
		get
		{
			return mResponceRequests;
		}
	}
	/// <summary>
	/// Starts at zero; the downloader decides when to stop retrying.
	/// </summary>
	public int RetryCount
	{
		set
		{
			mRetryCount = value;
		}
		get
		{
			return mRetryCount;
		}
	}
	public Request Request
	{
		set
		{
			mRequest = value;
		}
		get
		{
			return mRequest;
		}
	}
	/// <summary>
	/// Set while a request is in flight so a second request for the resource joins the queue
	/// instead.
	/// </summary>
	public bool Sending
	{
		set
		{
			mSending = value;
		}
		get
		{
			return mSending;
		}
	}
	public bool Preloading
	{
		set
		{
			mPreloading = value;
		}
		get
		{
			return mPreloading;
		}
	}


	private string mName;
	private string mLocation;
	private int mRetryCount = 0;
	private Request mRequest = null;
	private bool mSending = false;
	private bool mPreloading = false;
	/// <summary>
	/// A list of requests for this object, all of which will be called when the object is downloaded
	/// </summary>
	private BetterList<DownloadResponce> mResponceRequests = new BetterList<DownloadResponce>();
}
