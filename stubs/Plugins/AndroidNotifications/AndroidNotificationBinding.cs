// Stand-in for the Android local-notification plug-in binding (AndroidNotificationBinding, AndroidNotification):
// nothing reaches the OS. Every call is recorded in AndroidNotificationBinding.Calls ("PurgeNotifications",
// "AddNotification|<id>|<notifyTime ms>|<title>|<alertBody>", "CommitNotifications"); Scheduled holds the
// notifications added since the last purge, for a test to read.
using System.Collections.Generic;

public static class AndroidNotificationBinding
{
	public static readonly List<string> Calls = new List<string>();
	public static readonly List<AndroidNotification> Scheduled = new List<AndroidNotification>();

	public static void PurgeNotifications()
	{
		Calls.Add("PurgeNotifications");
		Scheduled.Clear();
	}

	public static void AddNotification(AndroidNotification notification)
	{
		Calls.Add("AddNotification|" + notification.notificationId + "|" + notification.notifyTime + "|" + notification.title + "|" + notification.alertBody);
		Scheduled.Add(notification);
	}

	public static void CommitNotifications()
	{
		Calls.Add("CommitNotifications");
	}
}

public class AndroidNotification
{
	public long notifyTime;
	public int notificationId;
	public string title;
	public string alertBody;
	public string tickerText;
}
