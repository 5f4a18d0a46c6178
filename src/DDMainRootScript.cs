/*
 * Prepares the main scene: it reacts to session start, holds back file loading and hides the chat
 * tab during the tutorial, applies the saved sound setting, and tells MissionManager it is ready
 * for script.
 */
using UnityEngine;

public class DDMainRootScript : MonoBehaviour {
	public UIPanel avatarSelectionPanel;
	public UIPanel newsPanel;
	
	public int userId = 10001;
	public void Start()
	{
		SingletonMonoBehaviour<SessionManager>.Instance.OnStartSession += OnStartSession;
		if (SingletonMonoBehaviour<SessionManager>.Instance.CurrentSession != null)
		{
			// The handler runs at once when a session already exists, as well as on any later
			// session start.
			OnStartSession(SingletonMonoBehaviour<SessionManager>.Instance.CurrentSession);
		}
		
		if (SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial)
		{
			DDWidgetController.HideChatTab ();
			DelayedReadyForScript();
		}
		
		if (!SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial)
		{
			// Outside the tutorial all files load here and again on each resume from pause.
			SingletonMonoBehaviour<ResourceManager>.Instance.LoadAllFiles();
		}
		
		// A missing settings_sound key reads as 0.
		SingletonMonoBehaviour<PlayerManager>.Instance.EnableSound(PlayerPrefs.GetInt("settings_sound"));
	}
	
	void OnApplicationPause(bool paused) 
	{
		if(!paused && !SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial) {
			SingletonMonoBehaviour<ResourceManager>.Instance.LoadAllFiles();
		}
	}
	
	void OnDestroy()
	{
		SingletonMonoBehaviour<SessionManager>.Instance.OnStartSession -= OnStartSession;
	}

	void OnStartSession(SessionModel session)
	{
		// A player with an empty ModelId gets no news and is reported with the GAM-001 funnel
		// event.
		if (SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.ModelId == string.Empty) 
		{
			SingletonMonoBehaviour<SessionManager>.Instance.ShowNews = false;
			SingletonMonoBehaviour<PlayerManager>.Instance.SendFunnel("GAM-001");
		}
		
		DelayedReadyForScript();

		// Both idle reminders are scheduled on every session start.
		SingletonMonoBehaviour<NotificationManager>.Instance.ScheduleNotification(NotificationManager.NotificationType.ThreeDayIdle);
		SingletonMonoBehaviour<NotificationManager>.Instance.ScheduleNotification(NotificationManager.NotificationType.SevenDayIdle);
	}
	
	void DelayedReadyForScript() {
		SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript ("System", true);
	}
}
