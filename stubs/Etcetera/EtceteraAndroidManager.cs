// Stand-in for the Prime31 Etcetera plug-in for Android (EtceteraAndroidManager): the review prompt's answer events.
using System;

public static class EtceteraAndroidManager
{
	public static event Action askForReviewWillOpenMarketEvent;

	public static event Action askForReviewRemindMeLaterEvent;

	public static event Action askForReviewDontAskAgainEvent;
}
