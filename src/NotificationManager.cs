/*
 * Schedules Android local reminders through EtceteraAndroid, at most one per NotificationType.
 * Each id returned is saved in PlayerPrefs under "Notification_" plus the type name, and
 * scheduling cancels the saved one first.
 */
using UnityEngine;

sealed public class NotificationManager : SingletonMonoBehaviour<NotificationManager>
{
	
	public enum NotificationType
	{
		FullEnergy,
		ThreeDayIdle,
		SevenDayIdle,
		MaxNotificationTypes
	}
	
#region Initialization Methods

	public NotificationManager()
	{
	}
	
	protected override void Init()
	{
	}

#endregion

#region Methods

	private string NotificationKey( NotificationType type )
	{
		return "Notification_" + type.ToString();
	}
	
	/// <summary>
	/// id is written only when a saved key exists; otherwise the caller's value is left unchanged.
	/// </summary>
	private bool HasPreviousNotification( NotificationType type, ref int id )
	{
		string key = NotificationKey( type );
		if ( PlayerPrefs.HasKey(key) ) {
			id = PlayerPrefs.GetInt(key);
			return true;
		}
		return false;
	}
	
	private void SetNotification( NotificationType type, int id )
	{
		string key = NotificationKey( type );
		PlayerPrefs.SetInt( key, id );
	}

	public void ScheduleNotification( NotificationType type )
	{
		long seconds = 0L;
		string message = string.Empty;
		switch ( type )
		{
		case NotificationType.FullEnergy:
			// The delay is the missing energy times the regeneration parameter, treated as seconds
			// per point. For example, max 100, energy 95 and a rate of 300 give 5 * 300 = 1500
			// seconds.
			seconds = ( PlayerManager.Instance.CurrentPlayer.EnergyMax - PlayerManager.Instance.CurrentPlayer.Energy )
				* GameDataManager.Instance.GameParameterDict[ "ENERGY_REGEN_RATE" ].IntValue;
			message = GameDataManager.Instance.LocalizationDict[ "ui_local_reminder_full_energy" ];
			break;
		
		case NotificationType.ThreeDayIdle:
			seconds = 60L * 60L * 24L * 3L;
			message = GameDataManager.Instance.LocalizationDict[ "ui_local_reminder_3_day" ];
			break;
		
		case NotificationType.SevenDayIdle:
			seconds = 60L * 60L * 24L * 7L;
			message = GameDataManager.Instance.LocalizationDict[ "ui_local_reminder_7_day" ];
			break;
		
		// MaxNotificationTypes is not a real reminder, so it returns here without scheduling or
		// cancelling anything.
		default:
			return;
		}
		
		// Cancelling the saved id before scheduling replaces an older reminder of the same type
		// instead of stacking a second one.
		CancelNotification( type );
		
		int id = EtceteraAndroid.scheduleNotification( seconds, "Shadow Wars", message, string.Empty, string.Empty );
		SetNotification( type, id );
	}

	public void CancelNotification( NotificationType type )
	{
		int id = 0;
		if ( HasPreviousNotification( type, ref id ) ) {
			EtceteraAndroid.cancelNotification( id );
		}
	}

#endregion

}
