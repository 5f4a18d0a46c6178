/*
 * Carries the data for a mission-progress growl: a title, progress out of a maximum, text and a
 * completion flag, and the constructor tags the instance with the Mission growl type.
 */
using UnityEngine;

public class MissionGrowlModel : GrowlModel 
{
	private	string mTitle;
	public string Title{
		set{ mTitle = value; }
		get{ return mTitle; }
	}
	
	private	int		mProgress = 0;
	public int		Progress{
		set{ mProgress = value; }
		get{ return mProgress; }
	}
	
	private	int		mProgressMax = 0;
	public int		ProgressMax{
		set{ mProgressMax = value; }
		get{ return mProgressMax; }
	}

	private	string mText;
	public string Text{
		set{ mText = value; }
		get{ return mText; }
	}
	
	private	bool	mCompleted = false;
	public bool		Completed{
		set{ mCompleted = value; }
		get{ return mCompleted; }
	}
	
	public MissionGrowlModel()
	{
		type = GrowlType.Mission;
	}
}
