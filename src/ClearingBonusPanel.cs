/*
 * Shows the player's clearing bonus on a panel. It marks the "ClearingBonus" script as not ready
 * before the panel opens and ready after it is dismissed. Rescan refreshes the map board without a
 * confirmation step.
 */
using UnityEngine;

public class ClearingBonusPanel : MonoBehaviour {
	[SerializeField] private UILabel _cashLabel;
	[SerializeField] private UILabel _aethyrLabel;
	[SerializeField] private DDMapBoard mapBoard;
	[SerializeField] private GameObject leftArrow;
	[SerializeField] private GameObject rightArrow;
	[SerializeField] private GameObject ItemIconPrefab;
	[SerializeField] private UIPanel _scrollPanel;
	[SerializeField] private UIGrid _scrollGrid;
	
	private BetterList<GameObject> mGridChildren = new BetterList<GameObject>();
	
	private void PreNavigate() {
		SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("ClearingBonus", false);
	}
	
	/// <summary>
	/// Reads the bonus that the player manager holds at show time and adds a "+ " prefix, so a
	/// bonus of 50 cash shows as "+ 50".
	/// </summary>
	private void OnNavigate() {
		var bonus = SingletonMonoBehaviour<PlayerManager>.Instance.ClearBonus;
		_cashLabel.text = "+ " + bonus.Cash.ToString();
		_aethyrLabel.text = "+ " + bonus.Aethyr.ToString();
	}
	
	private void OnDismiss() {
		SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("ClearingBonus", true);
	}
	
	private void Rescan() {
		mapBoard.RefreshMapNoConfirm();
	}
	
}
