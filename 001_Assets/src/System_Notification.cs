/*
 * SendNotification shows an in-game alert through Main_Control and schedules an Android local
 * notification for ten seconds later through EtceteraAndroid, keeping the returned id.
 */
using UnityEngine;

public class System_Notification : MonoBehaviour {
	
	int	_tenSecondNotificationId;
	
	void SendNotification()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert("PushNotification after 10 sec.", "OK", 0, string.Empty);
		_tenSecondNotificationId = EtceteraAndroid.scheduleNotification(10, "Notiifcation Title - 10 Seconds", "The subtitle of the notification", "Ticker text gets ticked", "ten-second-note", -1);
	}
}
