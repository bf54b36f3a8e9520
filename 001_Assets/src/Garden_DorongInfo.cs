/*
 * Runs the rewarded-video window. Opening it asks the server for today's ad play state, and
 * UpdateInfoWindow turns that state into the button, the cooldown timer and the character's
 * speech. Watching an ad leads to a reward request whose returned item is then applied. Both
 * server replies overwrite the same play-count and cooldown fields before the window is redrawn,
 * and any failed request closes both the loading overlay and the window. The cooldown in the timer
 * label is counted down locally, once a second, in Update.
 */
using UnityEngine;
using LitJson;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using IgaworksUnityAOS;

public class Garden_DorongInfo : MonoBehaviour {
	public SysFontText m_lbl_DorongTalk;
	public GameObject m_btn_ShowAds;
	public SysFontText m_lbl_Timer;
	public GameObject m_freeShop;
	
	private int UnityAds_PlayCount_Today;
	private int UnityAds_PlayCount_Left;
	private int UnityAds_PlayCount_Total;
	private int UnityAds_CoolTime_Left;
	private int UnityAds_TodayTime_Left;
	
	private string Reward_Item_Type;
	private string Reward_Item_ID;
	
	private string Dorong_Talk;
	
	private float wait_time = 1f;
	
	private bool m_isReady = false;
	private bool m_showTimer = false;
	
	public void OpenAdPopcorn()
	{
		Debug.Log("OpenAdPopcorn");
		// The offerwall opens only when the adpopcorn_view setting is "1"; otherwise text 309
		// appears as an alert.
		if (msystem.SettingLoad("adpopcorn_view") == "1")
		{
			IgaworksUnityPluginAOS.Adpopcorn.openOfferwall();
		}
		else {
			GameObject.Find ("mainControl").gameObject.GetComponent<Main_Control> ().Alert (msystem.TextLoad (309), msystem.TextLoad (3), 0, "");
		}
	}

	////////////Show
	public void ShowDorongInfo()
	{
		GameObject.Find ("mainControl").GetComponent<Main_Control>().ShowLoading();
		
		// Only an explicit "0" hides the free shop entry.
		if(msystem.SettingLoad("adpopcorn_menu_view_android") == "0")
		{
			m_freeShop.SetActive(false);
		}
		
		CheckUnityAdsState();
	}
	
	void Update()
	{
		if(m_showTimer)
		{
			wait_time -= Time.deltaTime;
			if(wait_time <= 0)
			{
				// Each tick writes the current value before decrementing it. A cooldown of 2 shows
				// 00:02, 00:01 and 00:00 on the next three ticks, then drops to -1, which hides
				// the label and redraws the window so the button is no longer held back by the
				// cooldown.
				m_lbl_Timer.Text = string.Format("{0:D2}:{1:D2}", UnityAds_CoolTime_Left / 60, UnityAds_CoolTime_Left % 60);
				--UnityAds_CoolTime_Left;
				wait_time = 1f;
				
				if(UnityAds_CoolTime_Left < 0)
				{
					m_lbl_Timer.gameObject.SetActive(false);
					UpdateInfoWindow();
					m_showTimer = false;
				}
			}	
		}
	}
	/// <summary>
	/// Shared failure path for both requests and for non-success result codes. It closes the
	/// loading overlay opened before the request, then closes the window itself.
	/// </summary>
	private void Fail_Connect (int result, string error)
	{
		Debug.Log(result + " / " + error);
		GameObject.Find ("mainControl").GetComponent<Main_Control>().CloseLoading();
		CloseWin();
	}

	public void CheckUnityAdsState(){
		// The reply is parsed as UnityAdsStateResponse and handled by ResultUnityAdsState, or by
		// Fail_Connect on error.
		string URI = Memory.Instance.serverUrl + "/ajax_GetUnityAdsRewardSystemState.aspx";
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("uuid", Memory.Instance.uuid);
		args.Add ("user_key", Memory.Instance.userkey);
		// Httpの要求を行う
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<UnityAdsStateResponse> (
			URI, args, ResultUnityAdsState, Fail_Connect);
	}
	
	private void UpdateInfoWindow()
	{
		// The button is usable only when plays are left today and an ad is ready. Readiness starts
		// as true, and each check can only clear it.
		m_isReady = true;
		
		// 오늘 제공가능 개수 0
		if(UnityAds_PlayCount_Left <= 0)
		{
			m_isReady = false;
		}
		
		if(!UnityAdsHelper.IsReady())
		{
			m_isReady = false;
		}
		
		// 버튼
		m_btn_ShowAds.SetActive(m_isReady);
		
		// 타이머
		m_showTimer = false;
		
		// 준비는 됐는데 쿨타임이 남아있으면 타이머 표시
		if(m_isReady && UnityAds_CoolTime_Left > 0)
		{
			m_showTimer = true;
			m_btn_ShowAds.SetActive(false);
			m_lbl_Timer.gameObject.SetActive(m_showTimer);
			m_lbl_Timer.Text = string.Format("{0:D2}:{1:D2}", UnityAds_CoolTime_Left / 60, UnityAds_CoolTime_Left % 60);
		}
		else if(UnityAds_PlayCount_Left <= 0)
		{
			// 오늘 개수 다팔음
			m_btn_ShowAds.SetActive(false);
			m_lbl_Timer.gameObject.SetActive(true);
			m_lbl_Timer.Text = msystem.TextLoad(511);
		}
		
		// 준비가 안됐을경우
		if(!m_isReady)
		{
			// The data text marks line breaks with the two characters /n, which are turned into
			// real newlines here and below.
			m_lbl_DorongTalk.Text = msystem.GetUnidyAdsDB("unity_talk_not_ready0").Replace("/n", System.Environment.NewLine);
			return;
		}
		
		// OwlDataAsset 매니져
		Dictionary<int, Dictionary<string, string>>DB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_unityads", "key", "talk");
		
		// 랜덤
		if(msystem.GetUnidyAdsDB("unity_talk_type") == "1")
		{
			m_lbl_DorongTalk.Text = DB[UnityEngine. Random.Range(0, DB.Count)]["value"].Replace("/n", System.Environment.NewLine);
		}
		else
		{
			// 오늘 보이는 인덱스 순차
			m_lbl_DorongTalk.Text = DB[UnityAds_PlayCount_Today]["value"].Replace("/n", System.Environment.NewLine);
		}
	}
	private void ResultUnityAdsState(UnityAdsStateResponse result){
		if(result.result == (int)GlobalConsts.ErrorNumber.Success){
			GameObject.Find ("mainControl").GetComponent<Main_Control>().CloseLoading();
			
			UnityAds_PlayCount_Today = result.playCount;
			UnityAds_PlayCount_Left = result.leftPlayCount;
			UnityAds_PlayCount_Total = result.totalPlayCount;
			UnityAds_CoolTime_Left = result.cooldownExpireLeftTime; 
			UnityAds_TodayTime_Left = result.playCountResetLeftTime; 
			UpdateInfoWindow();
			// The window opens only after the fields are filled and redrawn, so it shows the
			// counts just received.
			GetComponent<PlayMakerFSM>().Fsm.Event ("show_win");
			
		}else{
			Fail_Connect(result.result, "error");
		}
	}
	
	private string[] SetUnityReward()
	{
		// 보상
		Dictionary<int, Dictionary<string, string>>DB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_unityads", "key", "reward");
		string[] reward = null;
		
		if(msystem.GetUnidyAdsDB("unity_ads_reward_type") == "1")
		{
			// Each reward value holds an item ID and a count joined by '=': "101=3" gives ID 101
			// and count 3, read as reward[0] and reward[1] by GetUnityAdsReward. Random mode picks
			// any entry; otherwise today's play count is the key.
			reward = DB[UnityEngine. Random.Range(0, DB.Count)]["value"].Split(new char[]{'='});
		}
		else
		{
			reward = DB[UnityAds_PlayCount_Today]["value"].Split(new char[]{'='});
		}
		
		return reward;
	}
	
	void OnClick_Ads()
	{		
		// Does nothing unless UpdateInfoWindow last judged the window ready.
		if(m_isReady)
		{
			GameObject.Find ("mainControl").GetComponent<Main_Control>().ShowLoading();
			UnityAdsHelper.ShowAd();
		}
	}
	
	/////////////win
	public void CloseWin() {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event ("close_win");
	}
	
	private void ResetBackbutton()
	{
		Memory.Instance.BackButton = false;
	}
	
	public void GetUnityAdsReward(){
		string[] reward = SetUnityReward();
		
		string URI = Memory.Instance.serverUrl + "/ajax_AcquireUnityAdsReward.aspx";
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("uuid", Memory.Instance.uuid);
		args.Add ("user_key", Memory.Instance.userkey);
		// The type is sent as 1 for every reward. The cooldown length comes from
		// unity_ads_cooltime, a different key from the one the ad character's own timer reads.
		args.Add ("rewardItemType", "1");	//1.아이템 2.씨앗 3.재료 4.인형 5.배경, 7.하트, 10.돌격대, 9.세트통토큰
		args.Add ("rewardItemID", reward[0]);
		args.Add ("rewardItemCount", reward[1]);
		args.Add ("cooldownInterval", msystem.GetUnidyAdsDB("unity_ads_cooltime"));
		args.Add ("currentTotalPlayCount", UnityAds_PlayCount_Total.ToString());

		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<UnityAdsRequestRewardResponse> (
			URI, args, ResultUnityAdsReward, Fail_Connect);
	}
	private void ResultUnityAdsReward(UnityAdsRequestRewardResponse result){
		if(result.result == (int)GlobalConsts.ErrorNumber.Success){
			GameObject.Find ("mainControl").GetComponent<Main_Control>().CloseLoading();
			
			UnityAds_PlayCount_Today = result.playCount;
			UnityAds_PlayCount_Left = result.leftPlayCount;
			UnityAds_PlayCount_Total = result.totalPlayCount;
			UnityAds_CoolTime_Left = result.cooldownExpireLeftTime; 
			UnityAds_TodayTime_Left = result.playCountResetLeftTime; 
			
			// Credits the reward locally from the server's reply, refreshes the top bar and shows
			// the item popup. UpdateInfoWindow may then start the new cooldown timer.
			msystem.ChangeUserData(result.rewardItemID, result.rewardItemCount, true);

			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
			
			GameObject.Find ("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("1",result.rewardItemID.ToString(),result.rewardItemCount.ToString());
			
			UpdateInfoWindow();
		}else{
			Fail_Connect(result.result, "error");
		}
	}
}
