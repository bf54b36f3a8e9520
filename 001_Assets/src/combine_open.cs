/*
 * Shows the price of unlocking the combine system. The open button is shown only once
 * msystem.GetIllustHaveCount reaches the combine_open_illust setting. Pressing it leads to
 * ConfirmCombineSystemOpen, which shows loading and posts a new cool-time entry with id 4 carrying
 * the price. On success, the reply's money and star are applied, the cool time is saved and
 * ShowCombineMain opens the combine main on the same object. Any failure calls CheckCoolTime on
 * that component instead.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using Syderex.CodeExtensions;

public class combine_open : MonoBehaviour {
	
	public GameObject Btn_OpenBtn;
	public tk2dBaseSprite Open_Price_Type;
	public tk2dTextMesh Open_Price_Value;
	
	public void CheckOpenCondition(){
		Open_Price_Type.SetSprite(msystem.GetIconFromPriceType(msystem.SettingLoad("combine_open_price_type")));
		Open_Price_Value.text = msystem.SettingLoad("combine_open_price_value");
		
		// E.g. with the setting at 10, owning 10 shows the button and owning 9 hides it.
		if(msystem.GetIllustHaveCount() >= msystem.SettingLoad("combine_open_illust").ToInt()){
			Btn_OpenBtn.SetActive(true);
		}else{
			Btn_OpenBtn.SetActive(false);
		}
	}
	
	void OpenCombineSystem(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		List<string> setPriceList = new List<string>();
		setPriceList.Add(msystem.SettingLoad("combine_open_price_type"));
		setPriceList.Add(msystem.SettingLoad("combine_open_price_value"));
		ConfirmCombineSystemOpen(setPriceList);
	}
	
	void CancelCombineSystemOpen(){
		Debug.Log("Confirm Cancel...");
	}
	
	void ConfirmCombineSystemOpen(List<string> setPriceList){
		Debug.Log("ConfirmCombineSystemOpen");
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		SetCombineCooltime();
	}

	// 서버접속
	void SetCombineCooltime(){
		string baseUrl = Memory.Instance.serverUrl + "/ajax_AddNewCoolTime.aspx";
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("user_key", Memory.Instance.userkey);
		data.Add("uuid", Memory.Instance.uuid);		
		data.Add("id", "4");
		data.Add("item_id", "0");
		
		// A price type of "1" charges money and any other type charges star, the same split used
		// by the combine window.
		if (msystem.SettingLoad("combine_open_price_type") == "1")
		{
			data.Add("star", "0");
			data.Add("money", msystem.SettingLoad("combine_open_price_value"));
		}
		else
		{
			data.Add("star", msystem.SettingLoad("combine_open_price_value"));
			data.Add("money", "0");
		}

		data.Add("endtime", "0");
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AddNewCoolTimeResult>(baseUrl, data,
			new HttpRequester_ForStructure.Response_Success_Function<AddNewCoolTimeResult>(SetCombineCoolTimeAccept),
			new HttpRequester_ForStructure.Response_Error_Function(Fail_SetCoolTime));
	}
	
	// 시간저장 실패
	void Fail_SetCoolTime(int result, string msg){
		// A failed request and an is_success of false both end here and hand control to
		// combine_main.
		GetComponent<combine_main>().CheckCoolTime();
	}
	
	// 시간 저장 완료
	void SetCombineCoolTimeAccept(AddNewCoolTimeResult result)
	{
		Debug.Log(string.Format("result:{0}",result.is_success));
		if(result.is_success){
			// Stores the cool time with "0" for the two middle fields and the reply's item id.
			msystem.SaveCoolTimeFromServer(result.id, "0", "0", result.item_id.ToString());
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money, false);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star, false);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
			
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(5);
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(11);
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(354), msystem.TextLoad(3), 0, "");
			// ShowCombineMain runs only after the cool time and currencies are saved.
			GetComponent<combine_main>().ShowCombineMain();
		}else{
			Fail_SetCoolTime(0, "error");
		}
	}
}
