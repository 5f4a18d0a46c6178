using UnityEngine;

/// <summary>
/// Base for the player and opponent panels, which both show these identity fields.
/// </summary>
public class DDBattlePanel : MonoBehaviour {


    // Name of player
    public UILabel playerName;
    // Title of the player
    public UILabel playerTitle;
    // Rating of the player
    public UILabel playerRating;
    // Number of friendkeys the player is holding
    public UILabel playerFriends;
    // Icon for the players title
    public UITexture titleIcon;
    // Avatar of this player
    public UITexture avatarTexture;

   

}
