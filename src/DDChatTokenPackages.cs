/*
 * Lists the chat-token packages from the game data as grid rows, shows the player's coin balance,
 * and passes a row's buy request to ChatManager. OnNavigate subscribes to the purchase answer and
 * builds the view, and OnDismiss drops that subscription, so the two must come in pairs. When the
 * answer arrives, the coin label is refreshed and the parent panel is dismissed.
 */
using UnityEngine;
using System.Collections;

public class DDChatTokenPackages : MonoBehaviour {
	private UIDraggablePanel tokenScrollPanel;
	public UILabel _currentElderCoins;
	public UIGrid _tokensGrid;
	public GameObject _tokenCellPrefab;
	
	private Vector4 mResetVector;
	
	private BetterList<GameObject> mGridChildren = new BetterList<GameObject>();
	
	void OnNavigate() {
		tokenScrollPanel = gameObject.GetComponent<UIDraggablePanel>();
		mResetVector = tokenScrollPanel.GetComponent<UIPanel>().clipRange;
		
		SingletonMonoBehaviour<ChatManager>.Instance.OnBuyChatTokens += BuyChatTokensResponse;
		
		UpdateCoins();
		UpdateGrid();
	}
	
	void OnDismiss() {
		SingletonMonoBehaviour<ChatManager>.Instance.OnBuyChatTokens -= BuyChatTokensResponse;
	}
	
	private void UpdateCoins() {
		_currentElderCoins.text = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Credits.ToString();
	}
	
	private void UpdateGrid() {
		for (int i = 0; i < mGridChildren.size; i++) {
			// Old rows are destroyed at once, not at frame end, so they are gone before the grid
			// is repositioned and refilled.
			NGUITools.DestroyImmediate(mGridChildren[i]);
		}
		mGridChildren.Clear();
		
		_tokensGrid.Reposition();
		int index = 0;
		foreach (ChatTokenPackageModel token in SingletonMonoBehaviour<GameDataManager>.Instance.ChatTokenPackageDict.Values) {
			GameObject go = NGUITools.AddChild(_tokensGrid.gameObject, _tokenCellPrefab) as GameObject;
			mGridChildren.Add(go);
			
			go.name = token.PackageId.ToString();
			
			if(go != null) {
				DDChatTokenCell goScript = go.GetComponent<DDChatTokenCell>();
				
				if(goScript != null) {
					// index counts rows in the dictionary's order and picks each row's alternating
					// background.
					goScript.SetData(token, index);
				}
			}
			index++;
		}
		
		StartCoroutine(Reset());
	}
	
	/// <summary>
	/// Reached by name from DDChatTokenCell.OnBuy through SendMessageUpwards, which also finds
	/// private methods.
	/// </summary>
	private void BuyChatTokens(int packageID) {
		SingletonMonoBehaviour<ChatManager>.Instance.BuyChatTokens(packageID);
	}
	
	private void BuyChatTokensResponse() {
		UpdateCoins();
		NavigationPanel.Navigate(gameObject.transform.parent.GetComponent<UIPanel>(), NavigationButton.NavigationType.DismissPanel, true);
	}
	
	private IEnumerator Reset() {
		yield return new WaitForEndOfFrame();
		_tokensGrid.Reposition();;
	}
}
