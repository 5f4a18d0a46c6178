using System;

/// <summary>
/// Model storing data about a Resource (e.g. a Texture2D)
/// </summary>
public class ResourceModel
{

    /// <summary>
    /// Plain record of a resource; LastModified defaults to DateTime.MinValue until set.
    /// </summary>
    public ResourceModel()
	{
	}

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
	/// Compare this against a server time to decide whether the local copy is stale.
	/// </summary>
	public DateTime LastModified {
		set
		{
			mLastModified = value;
		}
		get
		{
			return mLastModified;
		}
	}


	private string mName;
	private string mLocation;
	private DateTime mLastModified;
}
