// Stand-in for Prime31 Etcetera for Android (local notifications): calls are logged; ids count up from 1.
using UnityStub;

public static class EtceteraAndroid
{
	static int lastId;

	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode = -1)
	{
		Engine.Bridge("sdk", "EtceteraAndroid", "scheduleNotification", new object[] { secondsFromNow, title, subtitle, tickerText, extraData, requestCode });
		return ++lastId;
	}

	public static void cancelNotification(int notificationId) { Engine.Bridge("sdk", "EtceteraAndroid", "cancelNotification", new object[] { notificationId }); }
}
