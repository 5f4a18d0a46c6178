/*
 * Attaches a SlotModel to a map slot object.
 */
using UnityEngine;

public class DDMapSlot : MonoBehaviour
{
	public SlotModel slot;
}
