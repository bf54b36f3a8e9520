/*
 * Runs the daily login reward window. StartWindow stores the reward rows, closes at once if there
 * are none, and fills one grid child per row with day, count and an icon chosen by item_type and
 * item_id. Days before Memory.Instance.DDayCount are marked as already taken. GetRewardItem checks
 * the material limit and plays the get event on today's slot. SetDailyReward posts today's row,
 * and DailyResultComplete applies the reward by type, builds the message and closes the window.
 * Today's row is DRewardList[DDayCount - 1], so DDayCount counts from 1.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using Syderex.CodeExtensions;

public class daily_reward_main : MonoBehaviour {

	public GameObject grid, msg, ok_btn;
	/// <summary>
	/// Rows keyed from 0 in day order, where index DDayCount - 1 is today's reward.
	/// </summary>
	Dictionary<int, Dictionary<string, string>> DRewardList = new Dictionary<int, Dictionary<string, string>>();
	
	public void StartWindow(Dictionary<int, Dictionary<string, string>> getList)
	{
		if (getList.Count <= 0)
		{
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Close_DailyReward();
			return;
		}
		
		DRewardList = getList;
		
		// The /d in text 84 is replaced by the day count.
		msg.GetComponent<SysFontText>().Text = msystem.TextLoad(84).Replace("/d", Memory.Instance.DDayCount.ToString());
		GameObject obj = null;
		for(int i = 0 ; i < grid.transform.childCount ; i++)
		{
			obj = grid.transform.GetChild(i).gameObject;
			// Children beyond the row count are hidden, not destroyed.
			if(i < getList.Count){
				obj.SetActive(true);
				obj.transform.FindChild("day").GetComponent<SysFontText>().Text = (i+1).ToString()+" Day";
				obj.transform.FindChild("item_count").GetComponent<tk2dTextMesh>().text = DRewardList[i]["item_count"];
				tk2dBaseSprite iconSprite = obj.transform.FindChild("item_icon").GetComponent<tk2dBaseSprite>();
				
				// Types 1 and 2 use fixed sprite names for known ids, type 6 uses the material's
				// icon from db_combine_mate_list, and other types use the generic present icon. An
				// unknown id under type 1 or 2 leaves the sprite unchanged.
				switch(DRewardList[i]["item_type"]){
				case "1":
					switch(DRewardList[i]["item_id"]){
					case "1": iconSprite.SetSprite("icon_coin_04");break;
					case "2": iconSprite.SetSprite("icon_star_04");break;
					}break;
				case "2":
					switch(DRewardList[i]["item_id"]){
					case "140": iconSprite.SetSprite("icon_water_01");break;
					case "141": iconSprite.SetSprite("icon_ticket_141");break;
					case "142": iconSprite.SetSprite("icon_ticket_142");break;
					}break;
				case "6":
					iconSprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData,
						OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_combine_mate_list", "id",
						DRewardList[i]["item_id"])[0]["icon"]);break;
				default:
					iconSprite.SetSprite("UI_present_icon");break;
				}
				
				// With DDayCount 3, slots 0 and 1 get the aready event and slot 2 stays unmarked.
				if(i < Memory.Instance.DDayCount - 1){
					obj.transform.FindChild("check").GetComponent<PlayMakerFSM>().Fsm.Event("aready");
				}
			}else{
				obj.SetActive(false);
			}
		}
	}
	
	void GetRewardItem(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		
		// A material reward is refused when the owned count already reaches combine_getmate_limit:
		// an alert shows and the window closes without claiming.
		if(DRewardList[Memory.Instance.DDayCount - 1]["item_type"] == "6" &&
			Memory.Instance.MaterialData.Get(DRewardList[Memory.Instance.DDayCount - 1]["item_id"].ToInt()) >=
			msystem.SettingLoad("combine_getmate_limit").ToInt()){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(
				msystem.TextLoad(508), msystem.TextLoad(3), 0 , string.Empty);
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Close_DailyReward();
			return;
		}
		
		GameObject obj = grid.transform.GetChild(Memory.Instance.DDayCount - 1).gameObject;
		obj.transform.FindChild("check").GetComponent<PlayMakerFSM>().Fsm.Event("get");
		// Hiding ok_btn stops a second press on the same day.
		ok_btn.SetActive(false);
	}
	
	void SetDailyReward(){
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		
		string baseUrl = Memory.Instance.serverUrl + "/ajax_AcquireLoginReward.aspx";
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("user_key", Memory.Instance.userkey);
		data.Add("uuid", Memory.Instance.uuid);
		// Sends the day number and today's row as stored, but DailyResultComplete applies the
		// reply's values rather than these.
		data.Add("rewardLoginDay", Memory.Instance.DDayCount.ToString());
		data.Add("rewardItemID", DRewardList[Memory.Instance.DDayCount - 1]["item_id"]);
		data.Add("rewardItemType", DRewardList[Memory.Instance.DDayCount - 1]["item_type"]);
		data.Add("rewardItemCount", DRewardList[Memory.Instance.DDayCount - 1]["item_count"]);
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<LoginRewardAcquireResponse>(baseUrl, data,
			new HttpRequester_ForStructure.Response_Success_Function<LoginRewardAcquireResponse>(DailyResultComplete),
			new HttpRequester_ForStructure.Response_Error_Function(Fail_connect));
	}
	
	void Fail_connect(int result, string message){
		Debug.Log(result + " / " + message);
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, "");
		// Every failure closes the window after the alert.
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Close_DailyReward();
	}
	
	void DailyResultComplete(LoginRewardAcquireResponse result){
		if(result.result == (int)GlobalConsts.ErrorNumber.Success)
		{
			// Text 85 holds /d, /t and /c, which are replaced by the day, the prize name and the
			// count.
			string successMsg = msystem.TextLoad(85).Replace("/d", result.rewardLoginDay.ToString());		
			string prize_text = string.Empty;
			
			// Each type updates a different store: 1 user data, 2 item counts, 3 to 5 mandrake
			// counts at grade 0, 1 or 2, and 6 material counts. An unknown type changes nothing
			// and leaves prize_text empty.
			switch(result.rewardItemType.ToString()){
				case "1":
					switch(result.rewardItemID.ToString()){
						case "1" : prize_text = msystem.TextLoad(87); break;
						case "2" : prize_text = msystem.TextLoad(88); break;
					}
					msystem.ChangeUserData(result.rewardItemID, result.rewardItemCount, true);
					break;
				case "2":
					switch(result.rewardItemID.ToString()){
						case "140":prize_text = msystem.TextLoad(90); break;
						case "141":prize_text = msystem.TextLoad(345); break;
						case "142":prize_text = msystem.TextLoad(346); break;
					}
					msystem.ChangeItemCount(result.rewardItemID, true, result.rewardItemCount);
					break;
				case "3":
					msystem.SaveMandrakeCount( 0 , result.rewardItemID, result.rewardItemCount );
					Dictionary<string,string> normalMand = msystem.GetMandrakeData( "0" , result.rewardItemID.ToString() );					
					prize_text = normalMand["character_title"] + " " + normalMand["character_name"];
					break;
				case "4":
					msystem.SaveMandrakeCount( 1 , result.rewardItemID, result.rewardItemCount );
					Dictionary<string,string> rareMand = msystem.GetMandrakeData( "1" , result.rewardItemID.ToString() );					
					prize_text = rareMand["character_title"] + " " + rareMand["character_name"];
					break;
				case "5":
					msystem.SaveMandrakeCount( 2 , result.rewardItemID, result.rewardItemCount );					
					Dictionary<string,string> mixMand = msystem.GetMandrakeData( "2" , result.rewardItemID.ToString() );					
					prize_text = mixMand["character_title"] + " " + mixMand["character_name"];
					break;
				case "6":
					Memory.Instance.MaterialData.Inc(result.rewardItemID, result.rewardItemCount);
					prize_text = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_combine_mate_list", 
						"id", result.rewardItemID.ToString())[0]["name"];
					break;					
			}
			
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
			successMsg = successMsg.Replace("/t", prize_text);
			successMsg = successMsg.Replace("/c", result.rewardItemCount.ToString());
			
			// Marks today's reward as received before the message shows and the window closes.
			Memory.Instance.DRewardRecv = 1;
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();	
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(successMsg, msystem.TextLoad(3), 0, "");
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Close_DailyReward();
		}else{
			Fail_connect(result.result ,"Result.Failed!");
		}
	}	
}
