/*
 * Shows the garden ad character through PlayMaker events, gated by the server's ad settings, and
 * closes it again after a cooldown counted down in Update.
 */
using UnityEngine;

public class Garden_Dorong : MonoBehaviour {
	
		private Vector3 show_pos;
		private Vector3 hide_pos;

	private bool check_Timer = false;
	private float wait_time;
	
	void Update () 
	{
		if(check_Timer)
		{
			wait_time -= Time.deltaTime;
			if(wait_time <= 0)
			{
				// When the countdown runs out, the character closes unless the type is "1". Either
				// way the timer stops until ShowDorong starts it again.
				if(msystem.GetUnidyAdsDB("unity_ads_dorong_type") != "1")
				{
					GetComponent<PlayMakerFSM>().Fsm.Event ("close_dorong");
				}
				
				check_Timer= false;
			}
		}
	}
	
	////////////Show
	public void ShowDorong()
	{
		string is_active = null;
		// check flag from server
		is_active = msystem.GetUnidyAdsDB("unity_ads_use_android");
		if (is_active == "0")
		{
			return;
		}

		// Type "0" shows the character unconditionally, and type "2" shows it only when an ad is
		// ready. Any other type leaves it hidden with the timer off.
		if(msystem.GetUnidyAdsDB("unity_ads_dorong_type") == "0")
		{
			check_Timer = true;
			wait_time = System.Convert.ToSingle(msystem.GetUnidyAdsDB("unity_dorong_cooltime"));
			GetComponent<PlayMakerFSM>().Fsm.Event ("show_dorong");
		}
		else  if(msystem.GetUnidyAdsDB("unity_ads_dorong_type") == "2" && UnityAdsHelper.IsReady())
		{
			check_Timer = true;
			wait_time = System.Convert.ToSingle(msystem.GetUnidyAdsDB("unity_dorong_cooltime"));
			GetComponent<PlayMakerFSM>().Fsm.Event ("show_dorong");
		}
	}
	
	void OnClick_Dorong()
	{
		ShowDorong();
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(18);
		GameObject.Find ("sceneControl").GetComponent<sceneControl>().Open_Garden_DorongInfo();
	}
}
