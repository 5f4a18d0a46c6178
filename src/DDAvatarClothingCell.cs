/*
 * Represents one clothing entry in a list. SetCellType shows the one state object that matches its
 * type and hides the others. A click raises OnCellClick with this cell's index and plays the click
 * sound.
 */
using UnityEngine;

public class DDAvatarClothingCell : MonoBehaviour
{
	public enum ClothingCellType
	{
		TryOn,
		ConfirmBuy,
		Wear,
		Remove,
		
		/// <summary>
		/// Max is a count, not a state: SetCellType loops up to it, so cellObjects needs one entry
		/// per state in declaration order.
		/// </summary>
		Max
	}
	
	public int index;
	public AvatarClothingModel clothing;
	
	public UILabel nameLabel;
	public UILabel price1;
	public UILabel price2;	
	public UIDragPanelContents panelContents;
	public GameObject[] cellObjects;
	public AudioSource clickSound;
	
	public ClothingCellType type;
	
	public event DDAvatar.OnCellClickDelegate OnCellClick;
	
	public void SetCellType(ClothingCellType cellType)
	{
		// Exactly one object stays active. For example, ConfirmBuy (1) activates cellObjects[1]
		// and deactivates entries 0, 2 and 3.
		for(int i=0; i<(int)ClothingCellType.Max; i++)
		{
			NGUITools.SetActive(cellObjects[i], i == (int)cellType);
		}
		
		type = cellType;
	}
	
	private void OnClothingClick(GameObject sender)
	{							
		// A handler must be attached to OnCellClick before clicks arrive, since the event is
		// invoked directly.
		OnCellClick(index);
		clickSound.Play();
	}
}
