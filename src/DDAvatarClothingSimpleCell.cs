/*
 * A clothing list entry that, when clicked, sends its model upward as an OnSelectItem message.
 */
using UnityEngine;

public class DDAvatarClothingSimpleCell : MonoBehaviour
{
	[SerializeField] private UILabel itemNameLabel;
	public GameObject newIcon;
	public AvatarClothingModel thisModel;
	
	private void OnClothingClick (GameObject sender)
	{
		SendMessageUpwards ("OnSelectItem", thisModel);
	}
}
