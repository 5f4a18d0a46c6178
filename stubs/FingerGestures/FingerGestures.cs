// Stand-in for the FingerGestures input library: finger events that the host raises (Tap, Drag) and the finger state.
using UnityEngine;

/// <summary>
/// Static finger events and state. No touch screen is read: the host raises a tap with <see cref="Tap"/> and a
/// drag with <see cref="Drag"/>.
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
		Down(position);
		Up(position, 0.1f);
		if (OnTap != null)
		{
			OnTap(position);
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
		Down(from);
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
			Up(mDragTo, Time.time - mDragStartTime);
		}
	}

	static void Down(Vector2 position)
	{
		Finger finger = GetFinger(0);
		finger.StartPosition = position;
		finger.Position = position;
		finger.DeltaPosition = Vector2.zero;
		if (OnFingerDown != null)
		{
			OnFingerDown(0, position);
		}
	}

	static void Up(Vector2 position, float timeHeldDown)
	{
		Finger finger = GetFinger(0);
		finger.Position = position;
		finger.DeltaPosition = Vector2.zero;
		if (OnFingerUp != null)
		{
			OnFingerUp(0, position, timeHeldDown);
		}
	}

	#endregion
}
