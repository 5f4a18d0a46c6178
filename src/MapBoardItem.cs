/*
 * Pairs a map object's SlotModel and position with its name label and indicator label. All four
 * values are set from outside.
 */
using UnityEngine;

public class MapBoardItem : MonoBehaviour
{
	public SlotModel SlotModel
	{
		get { return mSlotModel; }
		set { mSlotModel = value; }
	}
	
	public Vector2 Position
	{
		get { return mPosition; }
		set { mPosition = value; }
	}
	
	public DDMapLabel MapLabel
	{
		get { return mMapLabel; }
		set { mMapLabel = value; }
	}
	
	public DDMapLabel Indicator
	{
		get { return mIndicator; }
		set { mIndicator = value; }
	}

	SlotModel mSlotModel;

	Vector2 mPosition;

	DDMapLabel mMapLabel;

	DDMapLabel mIndicator;
}
