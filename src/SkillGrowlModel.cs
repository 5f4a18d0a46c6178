/*
 * Carries the data for a skill-gain growl: the current level, progress and text, plus the previous
 * level and progress so the change can be shown. The constructor tags the instance as a Skill
 * growl, and MergeGrowl folds a later growl for the same skill into this one.
 */
using UnityEngine;

public class SkillGrowlModel : GrowlModel 
{
	private	string	mTitle;
	public string Title{
		set{ mTitle = value; }
		get{ return mTitle; }
	}
	
	private	int mLevel = 0;
	public int Level{
		set{ mLevel = value; }
		get{ return mLevel; }
	}
	
	private	int mIncrease = 0;
	public int Increase{
		set{ mIncrease = value; }
		get{ return mIncrease; }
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

	private	bool mLevelUp = false;
	public bool LevelUp{
		set{ mLevelUp = value; }
		get{ return mLevelUp; }
	}
	
	private	int mPrevLevel = 0;
	public int PrevLevel{
		set{ mPrevLevel = value; }
		get{ return mPrevLevel; }
	}
	
	private	int		mPrevProgress = 0;
	public int		PrevProgress{
		set{ mPrevProgress = value; }
		get{ return mPrevProgress; }
	}
	
	private	int		mPrevProgressMax = 0;
	public int		PrevProgressMax{
		set{ mPrevProgressMax = value; }
		get{ return mPrevProgressMax; }
	}
	
	public SkillGrowlModel()
	{
		type = GrowlType.Skill;
	}

	/// <summary>
	/// Nothing changes unless the titles match. Increases add up, while level and progress are
	/// replaced by the incoming values and the Prev fields are kept. For example, merging increases
	/// of 3 and then 2 gives 5, still starting from the first growl's previous state.
	/// </summary>
	public void MergeGrowl(SkillGrowlModel model){
		if(model.Title != mTitle)
			return;

		mIncrease += model.Increase;
		
		mLevel = model.Level;
		
		mProgress = model.Progress;
		
		mProgressMax = model.ProgressMax;
		
		// Once the level-up flag is true, a later merge cannot clear it.
		mLevelUp = mLevelUp ? mLevelUp : model.LevelUp;
	}
}
