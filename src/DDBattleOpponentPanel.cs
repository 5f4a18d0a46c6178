/*
 * Adds opponent labels to the shared battle panel, plus a spy toggle that swaps fixed hint text.
 */
using UnityEngine;

public class DDBattleOpponentPanel : DDBattlePanel {

    
    public UILabel playerCash;
    public UILabel playerAethyr;
    public UILabel spyInfo;
    public UILabel spyAttempt;
    public UILabel spyCost;
    public GameObject spyButton;

	// Use this for initialization
	void Start () {
        
	}
	

    public void ShowSpyInfo(bool show)
    {
        spyInfo.text = show ? "48-68% chance to win" : "Spy to determine your chances of winning";
        // The spy attempt label and button are hidden while the result is shown.
        spyAttempt.gameObject.active = !show;
        spyButton.SetActiveRecursively(!show);


    }
}
