// Stand-in for the FingerGestures input library: finger events that the host raises (taps, drags) and the finger state.
using UnityEngine;

/// <summary>
/// Static finger events and state. No touch screen is read: the host raises a tap with <see cref="Tap"/> (or
/// <see cref="DoubleTap"/>, <see cref="TwoFingerTap"/>) and a drag with <see cref="Drag"/>.
/// </summary>
public class FingerGestures : MonoBehaviour
{
	public delegate void FingerDownDelegate(int fingerIndex, Vector2 fingerPos);

	public delegate void FingerUpDelegate(int fingerIndex, Vector2 fingerPos, float timeHeldDown);

	public delegate void GestureDelegate(Vector2 fingerPos);

	public static event FingerDownDelegate OnFingerDown;

	public static event FingerUpDelegate OnFingerUp;

	public static event GestureDelegate OnTap;

	public static event GestureDelegate OnDoubleTap;

	public static event GestureDelegate OnTwoFingerTap;

	/// <summary>One finger; the same object for an index all along. DeltaPosition is the move of this frame.</summary>
	public class Finger
	{
		public Vector2 Position { get; internal set; }

		public Vector2 StartPosition { get; internal set; }

		public Vector2 DeltaPosition { get; internal set; }
	}

	static Finger[] mFingers = new Finger[10];

	/// <summary>The object whose Update moves the finger of a drag, one step a frame.</summary>
	static FingerGestures mDriver;

	Vector2 mDragFrom;
	Vector2 mDragTo;
	int mDragSteps;
	int mDragStep = -1;
	float mDragStartTime;

	public static Finger GetFinger(int index)
	{
		if (mFingers[index] == null)
		{
			mFingers[index] = new Finger();
		}
		return mFingers[index];
	}

	#region Host input

	/// <summary>A tap of finger 0 at a screen point: finger down, finger up, tap.</summary>
	public static void Tap(Vector2 position)
	{
		Down(0, position);
		Up(0, position, 0.1f);
		if (OnTap != null)
		{
			OnTap(position);
		}
	}

	/// <summary>A double tap of finger 0 at a screen point: two taps' finger downs and ups, then the double tap.</summary>
	public static void DoubleTap(Vector2 position)
	{
		for (int i = 0; i < 2; i++)
		{
			Down(0, position);
			Up(0, position, 0.1f);
		}
		if (OnDoubleTap != null)
		{
			OnDoubleTap(position);
		}
	}

	/// <summary>A tap of fingers 0 and 1 together at a screen point: both down, both up, then the two-finger tap.</summary>
	public static void TwoFingerTap(Vector2 position)
	{
		Down(0, position);
		Down(1, position);
		Up(0, position, 0.1f);
		Up(1, position, 0.1f);
		if (OnTwoFingerTap != null)
		{
			OnTwoFingerTap(position);
		}
	}

	/// <summary>
	/// A drag of finger 0: finger down at <paramref name="from"/> now, then over the next
	/// <paramref name="frames"/> frames the finger moves in equal steps to <paramref name="to"/>
	/// (DeltaPosition is each frame's step), and on the frame after that it is lifted.
	/// </summary>
	public static void Drag(Vector2 from, Vector2 to, int frames)
	{
		if (mDriver == null)
		{
			mDriver = new GameObject("FingerGestures").AddComponent<FingerGestures>();
		}
		mDriver.mDragFrom = from;
		mDriver.mDragTo = to;
		mDriver.mDragSteps = Mathf.Max(frames, 1);
		mDriver.mDragStep = 0;
		mDriver.mDragStartTime = Time.time;
		Down(0, from);
	}

	void Update()
	{
		if (this != mDriver || mDragStep < 0)
		{
			return;
		}
		Finger finger = GetFinger(0);
		if (mDragStep < mDragSteps)
		{
			mDragStep++;
			Vector2 position = mDragFrom + (mDragTo - mDragFrom) * ((float)mDragStep / mDragSteps);
			finger.DeltaPosition = position - finger.Position;
			finger.Position = position;
		}
		else
		{
			mDragStep = -1;
			Up(0, mDragTo, Time.time - mDragStartTime);
		}
	}

	static void Down(int index, Vector2 position)
	{
		Finger finger = GetFinger(index);
		finger.StartPosition = position;
		finger.Position = position;
		finger.DeltaPosition = Vector2.zero;
		if (OnFingerDown != null)
		{
			OnFingerDown(index, position);
		}
	}

	static void Up(int index, Vector2 position, float timeHeldDown)
	{
		Finger finger = GetFinger(index);
		finger.Position = position;
		finger.DeltaPosition = Vector2.zero;
		if (OnFingerUp != null)
		{
			OnFingerUp(index, position, timeHeldDown);
		}
	}

	#endregion
}
