/*
 * Shows a lost duel's time and text. ButtonClicked passes the message's player id, as a string, to
 * PlayerManager.EvaluateOpponentId.
 */
using UnityEngine;

public class DDNewsCellDuelLoss : DDNewsCell {

	public GameObject _cellBG;
	public UILabel _timestamp;	
	public UILabel _message;
	public UILabel _cash;
	public UILabel _aethyr;
	
	PlayerModel mOpponent;
	
	protected override void UpdateDisplay ()
	{
		SetBackground( _cellBG );
		_timestamp.text = Message.Timestamp.ToString ("MM-dd   hh:mm:ss");	
		_message.text = Message.Text;
		
	}
	
	void ButtonClicked()
	{
		PlayerManager.Instance.EvaluateOpponentId(Message.DetailsPlayerId.ToString());
	}
}
