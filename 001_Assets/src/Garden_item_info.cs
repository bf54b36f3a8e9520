/*
 * Runs a garden item's info popup. ShowWindow loads the item's row from the garden item table,
 * fills in the name, the descriptions and one action button, and starts the cooldown display that
 * Update refreshes every frame. The popup offers one of two paid actions: upgrading to the row
 * named in the upgrade column, or shortening the item's cooldown when that column is "0". Both
 * actions go through a confirm dialog, a balance check, a server request and a result handler,
 * which updates currency and cooldown data, tells the garden object to reload and closes the
 * window.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex.CodeExtensions;

public class Garden_item_info : MonoBehaviour 
{	
	/// <summary>
	/// Garden object that opened the popup. It is set by ShowWindow and receives the reload message
	/// once an action succeeds.
	/// </summary>
	GameObject get_garden_item_obj;
	public GameObject btn_upgrade;	
	public GameObject btn_use_eru;	
	public GameObject btn_upgrade_price_icon;
	public GameObject btn_upgrade_price_value;	
	public GameObject btn_use_eru_price_icon;
	public GameObject btn_use_eru_price_value;	
	public GameObject Object_info_win;
	public GameObject Object_complete;
	public GameObject Object_name;
	public GameObject Object_discript;
	public GameObject Object_discript_prev;
	public GameObject Object_discript_next;	
	public GameObject Object_timeText;
	public GameObject Object_timebar;
		
	/// <summary>
	/// Start and end of the item's cooldown, parsed from the saved cooldown entry. Their difference
	/// is the full cooldown length, which the bar uses for scaling.
	/// </summary>
	System.DateTime coolTimeStart;
	System.DateTime coolTime;
	System.TimeSpan cTime;	
	int totalTime;
	tk2dSlicedSprite _timebar;
	
	/// <summary>
	/// Whole-second remaining time from the last refresh. ShowTimeValue redraws only when this
	/// value changes.
	/// </summary>
	int now_totalTime;	
	Dictionary<int, Dictionary<string, string>> getIniItemDB = new Dictionary<int, Dictionary<string, string>>();
	Dictionary<int, Dictionary<string, string>> nextIniItem = new Dictionary<int, Dictionary<string, string>>();
	/// <summary>
	/// Currency type and amount for whichever action ShowWindow chose. Both purchase paths read
	/// them, so ShowWindow must run before either touch handler. The type also indexes the saved
	/// user data array, where 1 is money and 2 is star.
	/// </summary>
	int reduce_price_type;
	int reduce_price;
	
	int prev_totalTime;
	public void CloseWin(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);	
		// The PlayMaker state machine on this object handles the close animation through the
		// "close_win" event.
		gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");		
	}

	void ResetBackbutton(){
		Memory.Instance.BackButton = false;			
	}

	//부모요청시 호출
	public void ShowWindow(GameObject get_obj, int ini_id)
	{
		// Kept so ShowCompleteFx can tell the calling garden object to reload.
		get_garden_item_obj = get_obj;
		// Both buttons are hidden first, and the branch below turns on exactly one of them.
		btn_upgrade.SetActive(false);
		btn_use_eru.SetActive(false);
		
		
		// The lookup returns rows keyed from 0, and every later read uses row 0, so the id is
		// expected to match a row.
		getIniItemDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_garden_items", "id", ini_id.ToString());

		_timebar = Object_timebar.GetComponent<tk2dSlicedSprite>();
		// This must come after the row lookup because it reads the row's cooltimeid.
		LoadCoolTimeData();
		
		Object_name.GetComponent<SysFontText>().Text = getIniItemDB[0]["name"];
		// The table stores line breaks as the literal text "/n", which is swapped for real
		// newlines here.
		Object_discript.GetComponent<SysFontText>().Text = getIniItemDB[0]["discript"].Replace("/n", System.Environment.NewLine);
		Object_discript_prev.GetComponent<SysFontText>().Text = getIniItemDB[0]["discript"].Replace("/n", System.Environment.NewLine);
		// An upgrade value of "0" means there is no next level, so the popup offers the paid
		// cooldown reduction instead of an upgrade.
		if(getIniItemDB[0]["upgrade"] == "0"){	
			// Object_complete is hidden only for item id 1; for any other item it keeps whatever
			// state it already had.
			if(getIniItemDB[0]["id"] == "1"){
				Object_complete.SetActive(false);
			}
			Object_info_win.SetActive(false);													
			btn_use_eru.SetActive(true);			
			reduce_price_type = getIniItemDB[0]["reduce_price_type"].ToInt();
			reduce_price = getIniItemDB[0]["reduce_price"].ToInt();			
			btn_use_eru_price_value.GetComponent<tk2dTextMesh>().text = getIniItemDB[0]["reduce_price"];	
	
			tk2dBaseSprite sprite = btn_use_eru_price_icon.GetComponent<tk2dBaseSprite>();
			sprite.SetSprite(msystem.GetIconFromPriceType(getIniItemDB[0]["reduce_price_type"]));

		}else{
			Object_discript.gameObject.SetActive(false);
			Object_complete.SetActive(false);			
			btn_upgrade.SetActive(true);	
			// The upgrade column holds the next level's id, and that row's description is shown as
			// a preview of the next level.
			string ref_discript = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_garden_items", "discript", getIniItemDB[0]["upgrade"]);
			Object_discript_next.GetComponent<SysFontText>().Text =  ref_discript.Replace("/n", System.Environment.NewLine);
			reduce_price_type = getIniItemDB[0]["up_price_type"].ToInt();
			reduce_price = getIniItemDB[0]["up_price"].ToInt();			

			btn_upgrade_price_value.GetComponent<tk2dTextMesh>().text = getIniItemDB[0]["up_price"];
			tk2dBaseSprite sprite = btn_upgrade_price_icon.GetComponent<tk2dBaseSprite>();
			sprite.SetSprite(msystem.GetIconFromPriceType(getIniItemDB[0]["up_price_type"]));
		}
		
		// Whether the complete marker is visible decides whether the skin list can be used.
		GetComponent<Garden_item_skin>().ShowSkinList(Object_complete.activeSelf);
		gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	void LoadCoolTimeData()
	{	
		string[] cool_time_array = msystem.LoadCoolTime(getIniItemDB[0]["cooltimeid"].ToInt());
		// When no saved cooldown is returned, the cooldown fields keep their previous values.
		if(cool_time_array != null){
			// Index 0 of the saved entry is not used here; index 1 holds the start time and index
			// 2 the end time.
			coolTimeStart = System.DateTime.Parse(cool_time_array[1]);
			coolTime = System.DateTime.Parse(cool_time_array[2]);		
			ShowTimeValue();		
		}	
	}
	
	void Update()
	{
		ShowTimeValue();
	}
	
	void ShowTimeValue()
	{
		// The remaining time is negative once the end time has passed.
		cTime = coolTime - System.DateTime.Now;
		
		// The cast truncates toward zero, so the text and bar are redrawn at most once per whole
		// second of change.
		if(prev_totalTime != (int)cTime.TotalSeconds){
			if(cTime.TotalSeconds <= 0){
				// The popup closes itself once the cooldown has run out.
				CloseWin();	
			}else{			
				System.TimeSpan eTime = coolTime - coolTimeStart;
				now_totalTime = System.Convert.ToInt32(eTime.TotalSeconds);
				
				
				Object_timeText.GetComponent<SysFontText>().Text  = string.Format("{0:D2}:{1:D2}:{2:D2}", cTime.Hours, cTime.Minutes, cTime.Seconds);

				// The bar width is 24 plus the elapsed fraction times 426. For example, with a 100
				// s cooldown and 25 s left: 75/100 × 426 = 319.5, floored to 319, plus 24 gives
				// 343. A full bar is 450.
				totalTime = Mathf.FloorToInt(System.Convert.ToSingle(eTime.TotalSeconds - cTime.TotalSeconds)/System.Convert.ToSingle(eTime.TotalSeconds) * 426) + 24;
				if(totalTime > 450){
					totalTime = 450;
				}	
				_timebar.dimensions = new Vector2(totalTime, 24);
			}
			prev_totalTime = (int)cTime.TotalSeconds;
		}	
	}
	
	/////// 업그레이드 /////////
	void TouchedUpgradeBtn(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm( msystem.TextLoad(53), msystem.TextLoad(546), this.gameObject, "UseUpgrade", "CancelItem");					
	}
	
	void UseUpgrade () {	
		int[] user_data = msystem.LoadUserData();
		// The balance is read at the index given by the price type.
		int my_have = user_data[reduce_price_type];
		if(my_have >= reduce_price){
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(5);		
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			SetUpgradeSaveUser();		
		}else{
			// When the balance is too low, the shop is opened for that currency. The message text
			// id is the price type plus 30.
			GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(reduce_price_type+30),msystem.TextLoad(3), reduce_price_type);
		}
	}
	
	void SetUpgradeSaveUser()
	{
		// Keeps the next level's row, because SetUpgradeItem also needs its id after the reply
		// comes back.
		nextIniItem = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_garden_items", "id", getIniItemDB[0]["upgrade"]);	

		string send_url = Memory.Instance.serverUrl + "/ajax_ChangeCoolTimeInfo_v2.aspx";

		Dictionary<string,string> param = new Dictionary<string , string>();
		param.Add("user_key",Memory.Instance.userkey);
		param.Add("uuid",Memory.Instance.uuid);		
		param.Add("id",nextIniItem[0]["cooltimeid"]);			//업그레이드할 아이템 쿨타임 아이디
		param.Add("item_id",nextIniItem[0]["id"]);			//업그레이드할 DB상의 아이템 아이디
		param.Add("key_category",1.ToString());	
		
		// The price goes into the money or star field depending on its type. A type other than "1"
		// or "2" sends neither field.
		if(getIniItemDB[0]["up_price_type"] == "1"){
			param.Add("money",getIniItemDB[0]["up_price"]);
			param.Add("star","0");				
		}	else if(getIniItemDB[0]["up_price_type"] == "2"){		
			param.Add("money","0");
			param.Add("star",getIniItemDB[0]["up_price"]);						
		}
		
		param.Add("endtime",0.ToString());	
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ChangeCoolTimeInfoResult>( send_url, param, (ChangeCoolTimeInfoResult result) =>
		{
			SetUpgradeItem(result);
		},( int a_status , string a_result ) =>{
			Fail_Connect(a_status , a_result);
		});
	}

	void SetUpgradeItem(ChangeCoolTimeInfoResult result)
	{
		if(result.is_success){
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();			
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money, false);		
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star, false);	
			// The cooldown is stored with start and end "0" under the new item id, which makes the
			// upgraded item's cooldown empty.
			msystem.SaveCoolTimeFromServer(result.id, 0.ToString(),0.ToString(),nextIniItem[0]["id"]);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);					
			ShowCompleteFx();
		}else{
			Fail_Connect(0, "error");
		}
	}
	/////// 쿨타임감소 /////////
	void TouchedReduceCooltimeBtn(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm( msystem.TextLoad(54), msystem.TextLoad(50), this.gameObject, "UseReduceCoolTime", "CancelItem");					
	}
	
	void UseReduceCoolTime () {	
		int[] user_data = msystem.LoadUserData();
		int my_have = user_data[reduce_price_type];
		if(my_have >= reduce_price){
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(5);		
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			ChangeCoolTimeData();		
		}else{
			GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(reduce_price_type+30),msystem.TextLoad(3), reduce_price_type);
		}
	}
	
	void ChangeCoolTimeData()
	{
		string send_url = Memory.Instance.serverUrl + "/ajax_ReduceCoolTime.aspx";

		Dictionary<string,string> param = new Dictionary<string , string>();
		param.Add("user_key",Memory.Instance.userkey);
		param.Add("uuid",Memory.Instance.uuid);
		param.Add("id",getIniItemDB[0]["cooltimeid"]);
		param.Add("item_id",getIniItemDB[0]["id"]);	//items id
		// Here any type other than 1 is charged as star.
		if(reduce_price_type == 1){
			param.Add("money",reduce_price.ToString());	
			param.Add("star","0");			
		}else{
			param.Add("money","0");	
			param.Add("star",reduce_price.ToString());						
		}
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ReduceCoolTimeResult>( send_url, param, (ReduceCoolTimeResult result) =>
		{
			ChangeCoolTimeDataComplete(result);
		},( int a_status , string a_result ) =>{
			Fail_Connect(a_status , a_result);
		});
	}
	
	void ChangeCoolTimeDataComplete(ReduceCoolTimeResult result)
	{
		if(result.is_success){
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();			
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money, false);			
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star, false);				
			// The server's returned cooldown id and item id replace the local cooldown entry.
			msystem.SetCoolTime(result.id, result.item_id.ToString());	
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);					
			ShowCompleteFx();
		}else{
			Fail_Connect(0, "error");
		}
	}
	
	void ShowCompleteFx(){
		// The garden object reloads itself through its LoadGardenItem method, and then the popup
		// closes.
		get_garden_item_obj.SendMessage("LoadGardenItem");					
		CloseWin();
	}
	
	
	public void CancelItem(){
		
	}

	
	/// <summary>
	/// The status and message are ignored; the user always gets the same generic alert.
	/// </summary>
	void Fail_Connect(int result , string msg)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();		
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3));	
	}
	
}
