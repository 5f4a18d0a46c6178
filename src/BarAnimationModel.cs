/*
 * Holds the values used to animate an experience or level gauge: the start and end fill
 * percentages, the start and end levels, a level-up flag, and the experience and its maximum from
 * before the change. It has no logic of its own, and every field starts at zero or false until a
 * caller sets it.
 */
using UnityEngine;

/*
解説
 経験値、ゲージ、レベル系のアニメーションに必要な情報をまとめたモデル
 */
 
public class BarAnimationModel
{
	private	float mStartPercentage = 0;
	public float	StartPercentage{
		set{ mStartPercentage = value; }
		get{ return mStartPercentage; }
	}
	
	private	float mEndPercentage = 0;
	public float	EndPercentage{
		set{ mEndPercentage = value; }
		get{ return mEndPercentage; }
	}
	
	private	int mStartLevel = 0;
	public int		StartLevel{
		set{ mStartLevel = value; }
		get{ return mStartLevel; }
	}
	
	private	int mEndLevel = 0;
	public int		EndLevel{
		set{ mEndLevel = value; }
		get{ return mEndLevel; }
	}
	
	private	bool mLevelUp = false;
	public bool		LevelUp{
		set{ mLevelUp = value; }
		get{ return mLevelUp; }
	}

	private	int mPrevExp = 0;
	public int PrevExp{
		set{ mPrevExp = value; }
		get{ return mPrevExp; }
	}
	
	private	int mPrevMaxExp = 0;
	public int PrevMaxExp{
		set{ mPrevMaxExp = value; }
		get{ return mPrevMaxExp; }
	}
}
