/*
 * Base for news list cells. SetModel stores the message and its index before calling
 * UpdateDisplay, so subclass overrides can read Message while filling their labels.
 */
using UnityEngine;

public class DDNewsCell : MonoBehaviour {

	protected NewsMessageModel mMessage;
	protected int mCellIndex;
	protected GameObject backgroundRef;
	public DDNewsRoot newsRoot;
	
	public void SetModel(NewsMessageModel message, int index)
	{
		mCellIndex = index;
		mMessage = message;
		UpdateDisplay();
	}
	
	public NewsMessageModel Message {
		get { return mMessage; }
	}
	
	protected virtual void UpdateDisplay ()
	{
	}
	
	public void SetBackground(GameObject background)
	{
	}
}
