/*
 * Tells the rift game root to close help and unpause on dismissal.
 */
using UnityEngine;

public class DDRiftTutorial : MonoBehaviour 
{
	public DDRiftGameRoot riftRoot;
	
	void PreDismiss()
	{
		riftRoot.SendMessage("OnHelpClose", gameObject);
	}
}
