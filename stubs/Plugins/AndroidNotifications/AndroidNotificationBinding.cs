// Stand-in for the Android local-notification plug-in binding (AndroidNotificationBinding, AndroidNotification):
// nothing reaches the OS. Scheduled holds the notifications added since the last purge, for the host to print
// and a test to read.
using System.Collections.Generic;

public static class AndroidNotificationBinding
{
	public static readonly List<AndroidNotification> Scheduled = new List<AndroidNotification>();

	public static void PurgeNotifications()
	{
		Scheduled.Clear();
	}

	public static void AddNotification(AndroidNotification notification)
	{
		Scheduled.Add(notification);
	}

	public static void CommitNotifications()
	{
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
