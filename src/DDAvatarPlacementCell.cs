/*
 * A placement list cell that reports clicks by index and shows either its selected or its
 * unselected texture.
 */
using UnityEngine;

public class DDAvatarPlacementCell : MonoBehaviour
{
	public int index;
	public AvatarPlacementModel placement;
	
	public UIDragPanelContents panelContents;
	
	private bool mSelected;
	public UITexture selectedTexture;
	public UITexture unselectedTexture;
	
	public event DDAvatar.OnCellClickDelegate OnCellClick;
	
	private void OnPlacementClick(GameObject sender)
	{
		OnCellClick(index);
	}
	
	public bool Selected
	{
		get {
			return mSelected;
		}
		// Setting Selected toggles both textures so exactly one of them is active.
		set {
			mSelected = value;
			NGUITools.SetActive(selectedTexture.gameObject, mSelected);
			NGUITools.SetActive(unselectedTexture.gameObject, !mSelected);
		}
	}
}
