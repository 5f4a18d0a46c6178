/*
 * Fills a friend news cell from the base class's mMessage, and on click asks PlayerManager for the
 * adder's player info.
 */
using UnityEngine;

public class DDNewsCellFriend : DDNewsCell
{	
	// Assets
	public GameObject 	_cellBG;
	public UILabel 		_timestamp;
	public UILabel		_message;
	
	protected override void UpdateDisplay()
	{ 
		SetBackground( _cellBG );
		// "hh" is a 12-hour clock with no AM/PM, so 14:05:09 on March 2 shows "03-02   02:05:09".
		_timestamp.text = mMessage.Timestamp.ToString( "MM-dd   hh:mm:ss" );
		_message.text = mMessage.Text;
	}
	
	void ButtonClicked()
	{ 
		SingletonMonoBehaviour<PlayerManager>.Instance.GetOtherPlayerInfo( mMessage.AdderId, true );
	}
}
