/*
 * Builds the healing line from the healer's name and the heal amount. ButtonClicked requests that
 * healer's player info by HealerId.
 */
using UnityEngine;

public class DDNewsCellHealing : DDNewsCell {

	public GameObject _cellBG;
	public UILabel _timestamp;	
	public UILabel _message;
	
	protected override void UpdateDisplay ()
	{
		SetBackground( _cellBG );
		_timestamp.text = Message.Timestamp.ToString ("MM-dd   hh:mm:ss");	
		
		// NGUI colour tags set off the name and the amount, and [FFFFFF] returns the rest of the
		// text to the plain colour.
		_message.text = "[45F8FF]" + Message.HealerName + "[FFFFFF] healed you for [45F8FF]" + Message.HealAmount + "[FFFFFF] Health. Add them as a Friend to Heal them back!";
		
	}
	
	void ButtonClicked()
	{
        PlayerManager.Instance.GetOtherPlayerInfo(mMessage.HealerId, true);
	}
}
