/*
 * Shows a countdown for a running exploration. ShowWindow asks the server for its state. On
 * success, TamhumState turns the remaining seconds into a local finish time and starts the
 * countdown that Update runs. If no exploration is running, or the request fails, the window is
 * closed.
 */
using UnityEngine;
using System.Collections.Generic;

public class main_tamhum_check: MonoBehaviour {

	public tk2dTextMesh label_time;
	private System.DateTime Finish_Time;
	private System.TimeSpan Check_Time;
	private bool ShowTamhumTime;
	private int PrevTamhumTime;
	
	private void Start(){
		ShowWindow();
	}
		
	public void ShowWindow(){
		ShowTamhumTime = false;
		
		string url = Memory.Instance.serverUrl + "/ajax_GetRunningExploreState.aspx";
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("uuid", Memory.Instance.uuid);
		param.Add("user_key", Memory.Instance.userkey);
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetRunningExploreResult>(url, param, TamhumState, Fail_LoadState);
	}
	
	private void Fail_LoadState(int result, string message)
	{
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	void TamhumState(GetRunningExploreResult result){
		if(result.result == (int)GlobalConsts.ErrorNumber.Success){
			// The finish time is fixed once here, so the countdown then follows the device clock.
			Finish_Time = System.DateTime.Now.AddSeconds(result.left_complete_in_second);
			
			GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
			
			ShowTamhumTime = true;
		}
		else if(result.result == (int)GlobalConsts.ErrorNumber.NotExistRunningExpore)
		{
			GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
		}
		else 
		{
			Fail_LoadState(0, "error");
		}
	}


	void Update(){		
		if(ShowTamhumTime){
			Check_Time = Finish_Time - System.DateTime.Now;
			
			// Once the finish time has passed, sends "complete" once, shows zeros and stops the
			// countdown.
			if(Check_Time.TotalSeconds < 0){
				GetComponent<PlayMakerFSM>().Fsm.Event("complete");
				label_time.text = "00:00:00";
				ShowTamhumTime = false;
			}
			else{
				// Redraws the label only when the seconds field changes, which is about once per
				// second rather than every frame.
				if(PrevTamhumTime != Check_Time.Seconds){
					label_time.text = string.Format("{0:D2}:{1:D2}:{2:D2}", Check_Time.Hours, Check_Time.Minutes, Check_Time.Seconds);
					PrevTamhumTime = Check_Time.Seconds;
				}
			}
		}
	}
	
}
