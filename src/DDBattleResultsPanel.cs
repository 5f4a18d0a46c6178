using UnityEngine;

/// <summary>
/// Data structure to display all the status / rewards received after a battle
/// </summary>
public class DDBattleResultsPanel : MonoBehaviour
{
    public UISprite backgroundFrame;
    // Displays victory or defeat message
    public UILabel resultsHeader;
    // Skill points earned
    public UILabel resultsSkill;
    // Aethyr points earned
    public UILabel resultsAethyr;
    // Cash points earned
    public UILabel resultsCash;
    // Health points lost
    public UILabel resultsHealth;
    // Name of the opponent
    public UILabel opponentName;
    // Message describing if the opponent was covered by an item, or if they were vulnerable
    public UILabel opponentItem;
    // Opponent avatar picture
    public UITexture opponentAvatar;
    // Icon displaying their last state, either defended or vulnerable
    public UITexture defenseIcon;

    // Root battle class
    public DDBattle battleRoot;

    /// <summary>
    /// The getter reads only this object's own active flag. The setter uses NGUITools.SetActive,
    /// which also changes the children.
    /// </summary>
    public bool Visible
	{
		get
		{
            return gameObject.active;
		}
		set
		{
            NGUITools.SetActive(gameObject, value);
        }
    }

    public void SetVictory(bool victory)
    {
        if (victory)
        {
            resultsHeader.text = "Victory!";
        }
        else
        {
            resultsHeader.text = "Defeat!";
        }
    }

    /// <summary>
    /// The call is dispatched by method name, so renaming OnFinishClick on DDBattle is not caught
    /// at compile time. This panel is passed as the argument.
    /// </summary>
    private void PreDismiss()
    {
        battleRoot.SendMessage("OnFinishClick", gameObject);
    }
}
