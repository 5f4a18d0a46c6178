/*
 * When this fail panel is dismissed, it sends "OnFailOk" to the rift game root.
 */
using UnityEngine;

public class DDRiftFail : MonoBehaviour {
	
	public DDRiftGameRoot riftRoot;
	
	
	
	void PreDismiss()
	{
		riftRoot.SendMessage("OnFailOk");
	}
}
