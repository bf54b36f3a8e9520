/*
 * Forwards a log string to the Android activity's Flurry_WriteLogEvent method through the Unity
 * player class.
 */
using UnityEngine;

public class scr_Flurry : MonoBehaviour {
	
	/* Call Android Flurry Plugin */
	public static void WriteLogEvent(string arg_Log){
		using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer") )
		{
			using (AndroidJavaObject act = player.GetStatic<AndroidJavaObject>("currentActivity") )
			{
				act.Call("Flurry_WriteLogEvent",arg_Log);
			}
		}
	}
}
