/*
 * Fills the background and the timestamp of a kicking message from its model.
 */
using UnityEngine;

public class DDNewsCellKicking : DDNewsCell {

	public GameObject _cellBG;
	public UILabel _timestamp;	
	public UILabel _message;
	
	PlayerModel mOpponent;
	
	protected override void UpdateDisplay ()
	{
		SetBackground( _cellBG );
		_timestamp.text = Message.Timestamp.ToString ("MM-dd   hh:mm:ss");	
		
	}
}
