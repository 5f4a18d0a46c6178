/*
 * Shows a private chat message's background, timestamp and text. Its ButtonClicked handler takes
 * no action.
 */
using UnityEngine;

public class DDNewsCellPrivateChat : DDNewsCell {

	public GameObject _cellBG;
	public UILabel _timestamp;	
	public UILabel _message;
	
	void ButtonClicked()
	{
	}
	
	protected override void UpdateDisplay ()
	{
		SetBackground( _cellBG );
		_timestamp.text = Message.Timestamp.ToString ("MM-dd   hh:mm:ss");	
		_message.text = Message.Text;
		
	}
}
