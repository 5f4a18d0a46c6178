/*
 * Shows a general news message with its background, its timestamp and its text unchanged.
 */
using UnityEngine;

public class DDNewsCellGeneral : DDNewsCell {

	public GameObject _cellBG;
	public UILabel _timestamp;	
	public UILabel _message;
	
	protected override void UpdateDisplay ()
	{
		SetBackground( _cellBG );
		_timestamp.text = Message.Timestamp.ToString ("MM-dd   hh:mm:ss");	
		_message.text = Message.Text;
		
	}
}
