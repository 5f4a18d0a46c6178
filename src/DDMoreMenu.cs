/*
 * Runs the More menu: it greys or ungreys the haven button against a level parameter, sends avatar
 * setup either to avatar selection or to the avatar scene, and opens a leaderboard web view inside
 * _WebView.
 */
using UnityEngine;

public class DDMoreMenu : MonoBehaviour
{
	public GameObject 		havenButton;
	public UILabel			requirementLabel;
	public UIPanel			_WebView;
		
	// Internal
	private WebViewObject			wvLeaderBoard;
	
	// Events & Handlers ==========

	void PreNavigate()
	{
		// Example: at level 7 with a minimum of 10, the else branch runs, so the label reads "Req.
		// Level 10" and is shown.
		if (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Level >= 
				SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict[ "HAVEN_MEMBERSHIP_MINIMUM_PLAYER_LEVEL" ].IntValue)
		{
			UIGreyer.EnableGrey( havenButton, true );
			NGUITools.SetActive(requirementLabel.gameObject, false);
		}
		else
		{
			UIGreyer.EnableGrey( havenButton, false );

			requirementLabel.text = "Req. Level " + SingletonMonoBehaviour<GameDataManager>.Instance.GameParameterDict[ "HAVEN_MEMBERSHIP_MINIMUM_PLAYER_LEVEL" ].StringValue;

			NGUITools.SetActive(requirementLabel.gameObject, true);
		}
	}
	
	void OnAvatarConfig()
	{
		// An empty ModelId opens avatar selection. Otherwise the return panel "more" is recorded
		// before the scene load starts.
		if ( SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.ModelId == string.Empty )
		{
			SingletonMonoBehaviour<PlayerManager>.Instance.ShowAvatarSelection();
		}
		else
		{
			SingletonMonoBehaviour<PlayerManager>.Instance.SetReturnPanel( "more" );
			SingletonMonoBehaviour<SceneManager>.Instance.LoadLevel( "AvatarScene", true, 1.0F );
		}
		
	}
	
	void OnLeaderBoard(GameObject sender)
	{
		NavigationPanel.Navigate(_WebView, NavigationButton.NavigationType.ShowPanelOnTop, true);
		
		// Add wvLeaderBoard Child WebView Only at the First Time.
		if (wvLeaderBoard == null)
		{
			wvLeaderBoard = WVOFactory.getWebViewObject();
			
			// setting parent
			wvLeaderBoard.gameObject.layer = 8;
			wvLeaderBoard.gameObject.transform.parent = _WebView.gameObject.transform;
			wvLeaderBoard.gameObject.transform.localPosition = new Vector3(0,0,0);
			wvLeaderBoard.gameObject.transform.localScale = Vector3.one;
						
			wvLeaderBoard.SetOffset(0, 50, 0, 0);
		}
		
		wvLeaderBoard.SetVisibility(true);
		wvLeaderBoard.RequestURL("https://app.game.example/content/leaderboards/?username="+ SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Name);
		_WebView.GetComponent<DDWebViewRoot>()._thisWebView = wvLeaderBoard.gameObject;
	}
}
