// Stand-in for the Prime31 Etcetera plug-in for Android (EtceteraAndroid): logs the review prompt and keeps and logs the notifications.
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraAndroid
{
	/// <summary>A local notification waiting to be shown.</summary>
	public class Notification
	{
		public int id;
		public long secondsFromNow;
		public string title;
		public string subtitle;
	}

	static int mNextId = 1;

	/// <summary>The scheduled notifications that are not cancelled.</summary>
	public static readonly List<Notification> ScheduledNotifications = new List<Notification>();

	/// <summary>Nobody answers the prompt here, so none of the EtceteraAndroidManager events is raised.</summary>
	public static void askForReviewNow(string title, string message, bool isAmazonAppStore)
	{
		Debug.Log("Etcetera: review prompt \"" + title + "\": " + message);
	}

	/// <summary>Returns the new notification's id.</summary>
	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData)
	{
		Notification notification = new Notification();
		notification.id = mNextId++;
		notification.secondsFromNow = secondsFromNow;
		notification.title = title;
		notification.subtitle = subtitle;
		ScheduledNotifications.Add(notification);
		Debug.Log("Etcetera: notification " + notification.id + " in " + secondsFromNow + " s: " + title + ": " + subtitle);
		return notification.id;
	}

	public static void cancelNotification(int notificationId)
	{
		ScheduledNotifications.RemoveAll(n => n.id == notificationId);
		Debug.Log("Etcetera: notification " + notificationId + " cancelled");
	}
}
