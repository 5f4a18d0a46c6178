using UnityEngine;

/// <summary>
/// Data structure for displaying the status of the current player
/// </summary>
public class DDBattlePlayerPanel : DDBattlePanel {

    // Health penalty a player suffers prior to a battle
    public UILabel healthPenalty;
    // The status of the players haven defenses
    public UILabel havenBonus;
    // Indicates if the player has retaliation
    public UILabel retaliationBonus;

    // Status icon for the health penalty
    public UISprite healthPenaltyIcon;
    // Defense status icon for the haven status
    public UISprite havenIcon;
    // Defense status icon for the retaliation status
    public UISprite retaliationIcon;
    
    // Displays info about the Item die bonus
    public UILabel itemTitle;
    // Displays info about the Item die bonus
    public UILabel itemBonus;
    // Displays extra info about the Item
    public UILabel itemMessage;
    // Image border for the item bonus
    public UISprite itemFrame;
    // Button text that switches between 'change' and 'equip'
    public UILabel itemButtonText;
    // Icon for the Battle Item
    public UITexture itemIcon;

    /// <summary>
    /// Function called after 'OnAwake'
    /// </summary>
	private void Start ()
	{
		// The panel starts in the "Equip" state until a battle item is chosen.
		ShowItem(false);
	}

    /// <summary>
    /// Toggle visibility of the item bonus data
    /// </summary>
    public void ShowItem(bool show)
    {
        itemTitle.gameObject.active = show;
        itemBonus.gameObject.active = show;
        if (show)
        {
            // Requires CurrentBattle.BattleItem to be set and its item to carry duel_initiative,
            // as the items menu ensures. A value of 3 shows "+3".
            itemBonus.text = "+"+SingletonMonoBehaviour<PlayerManager>.Instance.CurrentBattle.BattleItem.Item.Attributes.GetAttributeModel("duel_initiative").Value;
        }

        // The message and frame are shown exactly when the bonus is hidden.
        itemMessage.gameObject.active = !show;
        itemFrame.gameObject.active = !show;
        itemButtonText.text = show ? "Change" : "Equip";
        itemIcon.gameObject.active = show;
    }
}
