/*
 * Queues growl models in a static list and shows them in turn from Update, using unscaled time.
 * Each entry fades in, holds for about three seconds, fades out and advances the index. Once the
 * index passes the end, the panel hides and the queue is cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Game/UI/Growl")]
public class UIGrowl : IgnoreTimeScale
{
	
	static UIGrowl mInst;
	
	public GameObject[] prefabs;
	
	public TweenPosition tween;
	
	UIWidget[] mWidgets;
	float[] mAlphas;
	float mAlpha = 0f;
	float mTimestamp = -10f;
	int mCurrentIndex = -1;
	int mIndex = -1;
	
	public delegate void OnDisplay ();
	
	static List<GrowlModel> mList = new List<GrowlModel>();

	/// <summary>
	/// Needs an instance whose Awake has set mInst; the first queued item starts the cycle by
	/// moving mIndex from -1 to 0.
	/// </summary>
	public static GrowlModel growl
	{
		set
		{
			mList.Add(value);
			if (mInst.mIndex == -1) mInst.mIndex = 0;
		}
	}

	void Awake () { mInst = this; }

	/// <summary>
	/// Resetting the timestamp lets the three-second wait elapse on the next frame, cutting the
	/// current growl short.
	/// </summary>
	void OnClick () { mTimestamp = 0f; }

	void Show ()
	{
		if (tween != null) tween.Play(true);
	}

	void Hide ()
	{
		if (tween != null) tween.Play(false);
		mList.Clear();
		mIndex = -1;
	}

	void Update ()
	{
		float time = Time.realtimeSinceStartup;
		float delta = UpdateRealTimeDelta();

		// Nothing changes until three seconds after mTimestamp. The first item sets the timestamp
		// to time + 3, so it holds for about six seconds.
		if (mTimestamp + 3f < time)
		{
			if (mIndex < 0 || mIndex >= mList.Count)
			{
				delta = 0f;
				Hide();
				mCurrentIndex = mIndex;
			}
			else if (mIndex != mCurrentIndex)
			{
				mCurrentIndex = mIndex;

				if (mCurrentIndex >= 0 && mCurrentIndex < mList.Count)
				{
					UpdateGrowl(mList[mCurrentIndex]);
					mTimestamp = time;
				}
				if (mCurrentIndex == 0)
				{
					Show();
					mTimestamp = time + 3f;
				}
			}
			else
			{
				// When the index is unchanged after its hold, the growl fades out. Alpha falls 3.5
				// per second, so from 1 it passes 0.01 in about 0.28 s and mIndex advances.
				delta *= -1f;
			}
		}

		// Fading in from 0 likewise takes about 0.29 s.
		mAlpha = Mathf.Clamp01(mAlpha + delta * 3.5f);
		if (delta < 0f && mAlpha < 0.01f) mIndex++;

		// Update the widget colors
		if (mWidgets != null)
		{
			for (int i = 0, imax = mWidgets.Length; i < imax; ++i)
			{
				mWidgets[i].alpha = mAlphas[i] * mAlpha;
			}
		}
	}
	
	public void UpdateGrowl(GrowlModel growlModel)
	{
		switch(growlModel.type)
		{
		case GrowlModel.GrowlType.Chat:
			Growl(growlModel as ChatGrowlModel);
			break;
		case GrowlModel.GrowlType.Skill:
			Growl(growlModel as SkillGrowlModel);
			break;	
		}
	}
		
	
	public void Growl(ChatGrowlModel chatGrowl)
	{
		Debug.Log("chat growl");
	}
	
	public void Growl(SkillGrowlModel skillGrowl)
	{
		Debug.Log("Hunt growl");
	}
	
}
