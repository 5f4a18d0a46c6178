/*
 * Shows a won duel's time and text. ButtonClicked hands the message's player id, converted to a
 * string, to PlayerManager.EvaluateOpponentId.
 */
using UnityEngine;

public class DDNewsCellDuelWon : DDNewsCell {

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
