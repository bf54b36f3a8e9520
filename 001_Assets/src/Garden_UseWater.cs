/*
 * Spends watering-pot items to shorten one flower's growth time through the server. UseWaterItem
 * checks the item count and either posts the request or sends the player to the shop. A successful
 * reply updates the flower time and item count locally. A failed or rejected request starts a
 * resync that fetches the flower, then the inventory count, before closing the window. Each path
 * that posts a request must end in a CloseLoading call, since the overlay is opened first.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;
using Syderex;
using Syderex.CodeExtensions;
using OwlDataAssetComponent;
public class Garden_UseWater : MonoBehaviour {
	
	public GameObject Object_flower;

	/// <summary>
	/// Both values are copied from Garden_Flower_info when the button is used and read again by the
	/// request and reply handlers.
	/// </summary>
	private int Flower_id;
	private int WaterNeedCount;
	
	//button Clicked function
	private void UseWaterItem () {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (1);
		Flower_id = GetComponent<Garden_Flower_info> ().Flower_id;
		
		WaterNeedCount = GetComponent<Garden_Flower_info> ().WaterNeedCount;
		
		// Needs at least WaterNeedCount items; otherwise no request is sent and the shop opens on
		// the watering-pot slot.
		if (msystem.GetItemHaveCount (Memory.Instance.WateringPotSlotID) >= WaterNeedCount) {
			GameObject.Find ("mainControl").GetComponent<Main_Control> ().ShowLoading ();
			UseWaterConfirm ();	
		} else {
			GameObject.Find ("mainControl").GetComponent<Main_Control> ().GoShop (msystem.TextLoad (78),msystem.TextLoad (3),Memory.Instance.WateringPotSlotID);
		}
		
	}
	
	private void UseWaterConfirm () {
		//HTTP REQUEST
		string ajax_path = Memory.Instance.serverUrl + "/ajax_ReduceTime_v2.aspx";
		
		Dictionary<string, string> vars = new Dictionary<string, string>();
		vars.Add("user_key",Memory.Instance.userkey);
		vars.Add("uuid",Memory.Instance.uuid);
		// Minutes per watering times 60 times count: a WateringTime of 30 with 2 items sends 3600
		// seconds.
		vars.Add("reduce_time",(msystem.SettingLoad("WateringTime").ToInt() * 60 * WaterNeedCount).ToString());
		vars.Add("type","3");
		vars.Add("pod_key",msystem.LoadFlowerTime(Flower_id.ToString())[0]);
		vars.Add("item_table_key",msystem.GetItemKey(Memory.Instance.WateringPotSlotID));
		vars.Add("item_id",Memory.Instance.WateringPotSlotID.ToString());
		vars.Add("item_count",WaterNeedCount.ToString());
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ReduceTimeResult>(ajax_path, vars, this.WaterTimeAccept, this.Fail_Connect);
	}
	
	private void Fail_Connect(int result, string msg) {
		SyncFlower();
	}
	
	private void WaterTimeAccept (ReduceTimeResult reduce) {
		
		// Every returned flower's time is saved, even when is_success is false.
		for (var i = 0; i < reduce.flowerDatas.Count; i++) {
			string pod_key = reduce.flowerDatas [i].pod_key.ToString ();
			string podid = reduce.flowerDatas [i].podid.ToString();
			int mandrakeid = reduce.flowerDatas [i].mandrakeid;
			int rare = reduce.flowerDatas [i].rare;;
			int seedtype = reduce.flowerDatas [i].seedtype;
			int time_scalar = reduce.flowerDatas [i].endtime_scalar;
			string time_scalar_origin = reduce.flowerDatas [i].endtime_scalar_origin.ToString();
			
			int resttimeSecond = reduce.flowerDatas [i].resttime;
			DateTime tmp_pot_end = System.DateTime.Now.AddSeconds (resttimeSecond * -1);
			
			//Save New Time
			msystem.ChangeFlowerTime (pod_key,podid, tmp_pot_end.ToString(), time_scalar, mandrakeid,rare,seedtype,time_scalar_origin);
		}
		
		// The item count is reduced locally only on success; a rejection resyncs from the server
		// instead.
		if (reduce.is_success) {
			GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (6);
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			
			
			msystem.ChangeItemCount (Memory.Instance.WateringPotSlotID, false, WaterNeedCount);

			Object_flower.GetComponent<Garden_Flower> ().LoadFlower ();
			GetComponent<Garden_Flower_info> ().CloseWin ();

			GameObject.Find ("effectControl").GetComponent<effectControl> ().Fx_WaterCanUse (Object_flower.transform, 10);
		} else {
			SyncFlower ();
		}
	}
	
	/// <summary>
	/// Starts the resync chain: the flower time here, then the watering-pot inventory in
	/// SyncItemData.
	/// </summary>
	private void SyncFlower() {
		string ajax_path = Memory.Instance.serverUrl + "/ajax_GetFlowerValue.aspx";
		Dictionary<string, string> vars = new Dictionary<string, string> ();
		vars.Add ("user_key", Memory.Instance.userkey);
		vars.Add ("uuid", Memory.Instance.uuid);
		vars.Add ("pod_key", msystem.LoadFlowerTime (Flower_id.ToString ()) [0]);
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetFlowersResult>(ajax_path, vars, this.SyncSuccesFlower, this.Fail_Connect_Sync);
	}
	
	private void SyncSuccesFlower (GetFlowersResult result) {
		
		string pod_key = result.flower.pod_key.ToString ();
		string podid = result.flower.podid.ToString();
		int mandrakeid = result.flower.mandrakeid;
		int rare = result.flower.rare;;
		int seedtype = result.flower.seedtype;
		int time_scalar = result.flower.endtime_scalar;
		string time_scalar_origin = result.flower.endtime_scalar_origin.ToString();
		
		int resttimeSecond = result.flower.resttime;
		DateTime tmp_pot_end = System.DateTime.Now.AddSeconds (resttimeSecond * -1);
		
		//Save New Time
		msystem.ChangeFlowerTime (pod_key,podid, tmp_pot_end.ToString(), time_scalar, mandrakeid,rare,seedtype,time_scalar_origin);

		Object_flower.GetComponent<Garden_Flower> ().LoadFlower ();
		SyncItemData ();
	}
	
	private void SyncItemData(){
		
		string ajax_path = Memory.Instance.serverUrl + "/ajax_GetInventoryValue.aspx";
		Dictionary<string, string> vars = new Dictionary<string, string> ();
		vars.Add ("user_key", Memory.Instance.userkey);
		vars.Add ("uuid", Memory.Instance.uuid);
		vars.Add ("item_table_key",msystem.GetItemKey(Memory.Instance.WateringPotSlotID));
		vars.Add ("item_id",Memory.Instance.WateringPotSlotID.ToString());
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetInventoryResult>(ajax_path, vars, this.GetItemDataResult, this.Fail_Connect_Sync);
		
	}
	/// <summary>
	/// Final step of a resync: it stores the server's item count, closes the overlay and closes the
	/// flower window.
	/// </summary>
	private void GetItemDataResult (GetInventoryResult result) {
		msystem.SetInventory(result.item_id,result.item_count);
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GetComponent<Garden_Flower_info> ().CloseWin ();
	}
	/// <summary>
	/// Any resync failure still reloads the flower and closes the window after the alert.
	/// </summary>
	private void Fail_Connect_Sync(int result, string msg) {
		GameObject.Find ("mainControl").GetComponent<Main_Control> ().CloseLoading ();
		GameObject.Find ("mainControl").GetComponent<Main_Control> ().Alert (msystem.TextLoad (38),msystem.TextLoad (3),0,string.Empty);
		Object_flower.GetComponent<Garden_Flower> ().LoadFlower ();
		GetComponent<Garden_Flower_info> ().CloseWin ();
	}
}
