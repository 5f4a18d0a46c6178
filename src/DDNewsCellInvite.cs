/*
 * Shows an invite. ButtonClicked asks LocationManager for the haven by HavenId, and the reply
 * reaches OnHavenInfo, which fills the haven panel and switches to it.
 */
using UnityEngine;

public class DDNewsCellInvite : DDNewsCell {

	public GameObject _cellBG;
	public UILabel _timestamp;	
	public UILabel _message;
	
	/// <summary>
	/// The handler is subscribed only while the cell is enabled. Each enabled invite cell handles
	/// every haven reply, not only the cell that was clicked.
	/// </summary>
	void OnEnable()
	{
		LocationManager.Instance.OnGetHavenInfo += OnHavenInfo;
	}

	void OnDisable()
	{
		LocationManager.Instance.OnGetHavenInfo -= OnHavenInfo;
	}
	
	protected override void UpdateDisplay ()
	{
		SetBackground( _cellBG );
		_timestamp.text = Message.Timestamp.ToString ("MM-dd   hh:mm:ss");	
		_message.text = Message.Text;
		
	}
	
	public void ButtonClicked()
	{
		LocationManager.Instance.HavenGetInfoById(Message.HavenId);
	}

	void OnHavenInfo(HavenModel haven)
	{
		if (newsRoot != null) {
			newsRoot.havenPanel.GetComponent<DDHavenViewPanel>().UpdateHavenInfo(haven);
			NavigationPanel.Navigate(newsRoot.havenPanel, NavigationButton.NavigationType.SwitchToPanel, true);
		}
	}
}
