/*
 * Plain data holder for a player notification: type, title, level, progress against a maximum, and
 * text. Every value is set and read through a public property, with no serialization of its own.
 */
using UnityEngine;
using System;

public class PlayerGrowlModel : BaseResponse
{
	private	string		mType = null;
	private	string		mTitle = null;
	/// <summary>
	/// The int fields start at zero and the string fields at null until they are set.
	/// </summary>
	private int			mLevel;
	private int			mProgress;
	private int			mProgressMax;
	private	string		mText;

	public PlayerGrowlModel() : base()
	{}
	
	public	string Type { get { return mType;} set {mType = value;} }
	public	string Title{ get { return mTitle;} set {mTitle = value;} }
	public	int Level	{ get { return mLevel;} set {mLevel = value;} }
	public	int Progress{ get { return mProgress;} set {mProgress = value;} }
	public	int ProgressMax { get { return mProgressMax;} set {mProgressMax = value;} }
	public	string Text { get { return mText;} set {mText = value;} }

}
