// Stand-in for the NGUI UI library (IgnoreTimeScale): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// Base of behaviours that measure time in real seconds, not scaled game time.
/// </summary>
public class IgnoreTimeScale : MonoBehaviour
{
	float mTimeLast;
	bool mTimeStarted = false;
	float mRealTimeDelta = 0f;

	/// <summary>
	/// Real seconds since the previous call (0 on the first call); call once per frame.
	/// </summary>
	protected float UpdateRealTimeDelta()
	{
		float now = Time.realtimeSinceStartup;
		mRealTimeDelta = mTimeStarted ? Mathf.Max(0f, now - mTimeLast) : 0f;
		mTimeLast = now;
		mTimeStarted = true;
		return mRealTimeDelta;
	}
}
