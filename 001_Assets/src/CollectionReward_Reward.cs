/*
 * Lets the player claim the reward for one collection quest. GetReward checks the two flags, looks
 * up the quest's row in db_collection_reward and starts the request. GetCollectionReward then
 * sends the player's identity, up to three conditions and the reward fields to the server. On
 * success, GetCollectionRewardResult applies the reward to local data by item type, shows a popup
 * and rebuilds the reward panel. Transport failures and server error codes both end in
 * Fail_Connect, which closes the loading indicator, alerts and closes the panel. getDB is shared
 * state that GetReward must fill before the request is built.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex.CodeExtensions;

public class CollectionReward_Reward : MonoBehaviour {
	/// <summary>
	/// When true, GetReward only shows an alert; this flag is tested before collectionTake.
	/// </summary>
	public bool collectionComplete;
	/// <summary>
	/// Must be true, with collectionComplete false, for GetReward to go on to the server request.
	/// </summary>
	public bool collectionTake;
	/// <summary>
	/// Matched against the "save_slot" column of db_collection_reward; only the first matching row
	/// is used.
	/// </summary>
	public string collectionRewardId;
	
	/// <summary>
	/// Reward row filled by GetReward and read by GetCollectionReward, so the request cannot be
	/// built before GetReward has run.
	/// </summary>
	private Dictionary<string, string> getDB;

	private void GetReward()
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		if(collectionComplete == true)
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(503), msystem.TextLoad(3), 0, "");
		}
		else if( collectionTake == false )
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(505), msystem.TextLoad(3), 0, "");
		}
		else 
		{
			// FindData returns rows keyed by index; [0] takes the first match and ignores any
			// others.
			getDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_collection_reward", "save_slot", collectionRewardId)[0];
			// The loading indicator shown here is closed by either GetCollectionRewardResult or
			// Fail_Connect.
			GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().ShowLoading();
			GetCollectionReward();
		}
	}
	
	
	/// <summary>
	/// Maps a condition's check_type to the server's type code: "0", "1" and "2" become "3", "4"
	/// and "5", and any other value, such as "7", becomes "0".
	/// </summary>
	string TransformMandType(string a_mand_type)
	{
		switch(a_mand_type)
		{
		case "0":
			return "3";
		case "1":
			return "4";
		case "2":
			return "5";
		default:
			return "0";
		}
	}
	public void GetCollectionReward()
	{
		string url = Memory.Instance.serverUrl + "/ajax_CompleteCollectQuest.aspx";
		Dictionary<string, string> param = new Dictionary<string, string>();
		
		param.Add("uuid", Memory.Instance.uuid);
		param.Add("user_key",Memory.Instance.userkey);
		
		param.Add("collect_quest_id", getDB["save_slot"]);

		// Always sends all nine condition fields. A check_type of "-" sends zeros, while for
		// example check_type2 "1" becomes condition_2_type "4", with check_id2 and check_cnt2 sent
		// unchanged.
		for(int i = 1 ; i <= 3 ; ++i)
		{
			if(getDB[string.Format("check_type{0}",i)] == "-")
			{
				param.Add(string.Format("condition_{0}_type", i), "0");
				param.Add(string.Format("condition_{0}_id",i), "0");
				param.Add(string.Format("condition_{0}_count",i), "0");
			}
			else
			{
				param.Add(string.Format("condition_{0}_type", i), TransformMandType(getDB[string.Format("check_type{0}",i)]));
				param.Add(string.Format("condition_{0}_id",i), getDB[string.Format("check_id{0}",i)]);
				param.Add(string.Format("condition_{0}_count",i), getDB[string.Format("check_cnt{0}",i)]);
			}
		}
		
		
		param.Add("reward_item_type", getDB["reward_type"]);
		param.Add("reward_item_id",getDB["reward_id"]);
		param.Add("reward_item_count",getDB["reward_value"]);

		// A parsed response goes to GetCollectionRewardResult and a connection failure goes to
		// Fail_Connect.
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<RequestCompleteCollectQuestResponse>(url, param, this.GetCollectionRewardResult, this.Fail_Connect);

	}
	
	/// <summary>
	/// Also used for server error codes, so both failure paths share the same cleanup and close the
	/// reward panel through its CloseWin.
	/// </summary>
	void Fail_Connect(int result, string message)
	{
		Debug.Log(result);
		Debug.Log(message);
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, "");
		
		
		GameObject.Find("CollectionReward_Panel(Clone)").GetComponent<CollectionReward_Panel>().CloseWin();
	}
	
	void GetCollectionRewardResult(RequestCompleteCollectQuestResponse result)
	{
		// Only the Success code applies the reward; any other code is passed on to Fail_Connect.
		if(result.result ==(int)GlobalConsts.ErrorNumber.Success)
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			// An item type not listed here changes no local data, but the panel below is still
			// rebuilt.
			switch(result.rewardItemType)
			{
				// 획득한 아이템이 없음
			case (int)GlobalConsts.ItemType.None:
				GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(397), msystem.TextLoad(3), 0);
				break;
				// 재화
			case (int)GlobalConsts.ItemType.UserData:
				msystem.ChangeUserData(result.rewardItemID, result.rewardItemCount, true);
				GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("1", result.rewardItemID.ToString(),result.rewardItemCount.ToString());
				break;
				// 아이템
			case (int)GlobalConsts.ItemType.Inventory:
				msystem.ChangeItemCount(result.rewardItemID, true, result.rewardItemCount);
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("2", result.rewardItemID.ToString(),result.rewardItemCount.ToString());
				break;
				// 멘드라고라
			case (int)GlobalConsts.ItemType.Mandrake_Normal:
				// The first argument 0, 1 or 2 matches Normal, Rare or Composite, and the popup
				// receives that kind instead of a count.
				msystem.SaveMandrakeCount(0, result.rewardItemID, result.rewardItemCount);
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("mail_mandrake", result.rewardItemID.ToString(), "0");
				break;
			case (int)GlobalConsts.ItemType.Mandrake_Rare:
				msystem.SaveMandrakeCount(1, result.rewardItemID, result.rewardItemCount);
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("mail_mandrake", result.rewardItemID.ToString(), "1");
				break;
			case (int)GlobalConsts.ItemType.Mandrake_Composite:
				msystem.SaveMandrakeCount(2, result.rewardItemID, result.rewardItemCount);
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("mail_mandrake", result.rewardItemID.ToString(), "2");
				break;
				// 재료
			case (int)GlobalConsts.ItemType.Material:
				Memory.Instance.MaterialData.Inc(result.rewardItemID, result.rewardItemCount);
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("material", result.rewardItemID.ToString(), result.rewardItemCount.ToString());
				break;

				// 테마
			case (int)GlobalConsts.ItemType.Explore:
				msystem.SaveTamhumData(result.rewardItemID);
				GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(106), msystem.TextLoad(3), 0);
				break;
				
				// 뱃지
			case (int)GlobalConsts.ItemType.BADGE:
				Memory.Instance.user_badge_id = result.rewardItemID.ToString();
				GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(106), msystem.TextLoad(3), 0);
				break;
				
				// 상점 구매권
			case (int)GlobalConsts.ItemType.Illust:
				msystem.SaveSeedShopData(result.rewardItemID);
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("9", result.rewardItemID.ToString(), result.rewardItemCount.ToString());
				break;
			}
			// DestroyImmediate removes the old panel at once, so it is gone before the same call
			// path opens a new reward panel with "1".
			DestroyImmediate(GameObject.Find("CollectionReward_Panel(Clone)"));
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionReward_Panel("1");
		}
		else
		{
			// The server's result code is passed through, so Fail_Connect logs it.
			Fail_Connect(result.result, "isSuccess Fail");
		}
	}

}
