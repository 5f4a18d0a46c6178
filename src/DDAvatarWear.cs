/*
 * Clicking sets the target sprite to the atlas entry at index itemID.
 */
using UnityEngine;

public class DDAvatarWear : MonoBehaviour
{
	public int itemID;
	public UISprite AvatarItem;
		
	private void OnClick()
	{
		AvatarItem.sprite  = AvatarItem.atlas.spriteList[itemID];
	}
}
