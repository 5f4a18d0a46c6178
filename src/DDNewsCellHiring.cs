/*
 * Shows a hiring message with its background, its timestamp and its text as given by the model.
 */
using UnityEngine;

public class DDNewsCellHiring : DDNewsCell {

	public GameObject _cellBG;
	public UILabel _timestamp;	
	public UILabel _message;
	public UILabel _cash;
	
	PlayerModel mOpponent;
	
	protected override void UpdateDisplay ()
	{
		SetBackground( _cellBG );
		_timestamp.text = Message.Timestamp.ToString ("MM-dd   hh:mm:ss");	
		_message.text = Message.Text;
		
	}
	
}
