/*
 * Handles the rift abort panel. Aborting dismisses the panel and asks the rift game for results.
 * Closing or dismissing resumes play.
 */
using UnityEngine;

public class DDRiftAbort : MonoBehaviour {

	public DDRiftGameRoot RiftGame;
	
	void OnAbort(GameObject sender)
	{
		NavigationPanel.Navigate(GetComponent<UIPanel>(), NavigationButton.NavigationType.DismissPanel, true);
		RiftGame.GetResults();
	}
	
	void OnClose(GameObject sender)
	{
		RiftGame.OnResume();	
	}
	
	void PreDismiss()
	{
		RiftGame.OnResume();
	}
}
