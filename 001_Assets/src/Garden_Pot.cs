/*
 * Drives one garden pot in the scene. Start caches the scene controllers and applies the pot's
 * saved sprite. StartCheck loads the pot's cooldown record, and Update then compares its end time
 * with the local clock to set pot_cooltime_end on the sibling Garden_Harvest_All. TouchedPot sends
 * a tap to the harvest FSM event, the pot info window or the shop pot list. Buying runs
 * TouchedPotBuy, then BuyNewPot, then SetPotCoolTime. The server reply comes back in
 * SetPotCoolTimeAccept, which saves the new cooldown and balances and refreshes the UI.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Syderex.CodeExtensions;
public class Garden_Pot : MonoBehaviour {
	/// <summary>
	/// Indexes Memory.Instance.pot_id and builds the saved image key "KEY-PotImage-{id}". Other
	/// windows also find this pot by the GameObject name "Pot{id}".
	/// </summary>
	public int Pot_id;			//해당 팟 아이디
	
    public string FxCollectionAssetName;

	/// <summary>
	/// Cooldown record from msystem.LoadCoolTime. Index 2 is parsed as the end time and index 4 is
	/// compared as a flag string.
	/// </summary>
	private string[] get_potdata;
	private TimeSpan calcTime;
	private Garden_Harvest_All _garden_harvest_all;
	/// <summary>
	/// Stays false until StartCheck finds a cooldown record, so Update does nothing before then. It
	/// turns false again once the cooldown ends.
	/// </summary>
	private bool check_start;
	
	private Main_Control _mainControl;
	private sceneControl _sceneControl;
	private System_Sound _soundControl;
	private effectControl _effectControl;
	private Menu_Top _main_top;
	
	//아이디에 맞는 Pot 찾기
	public static Garden_Pot GetPot(int id)
	{
		// Every object tagged "Pot" must carry a Garden_Pot, or GetComponent returns null and the
		// lambda throws. If several pots share an id, Array.Find returns the first; if none
		// matches, it returns null.
		GameObject[] pot_objs = GameObject.FindGameObjectsWithTag("Pot");
		GameObject pot_obj = Array.Find(pot_objs,delegate(GameObject elem) {
			if(elem.GetComponent<Garden_Pot>().Pot_id == id)
				return true;
			else
				return false;
		});
		
		if(pot_obj != null)
			return pot_obj.GetComponent<Garden_Pot>();
		else
			return null;
	}
	//모든 꽃이 다 자랐는지
	public bool IsAllFlowerGrown
	{
		get
		{
			// Looks at children Flower1 to Flower4 and uses harvest_check[i - 1]. Missing or
			// inactive flowers are skipped. Example: Flower2 active with harvest_check[1] false
			// gives false.
			for (int i = 1; i <= 4; i++)
			{
				Transform flower = transform.FindChild("Flower" + i);
				if (flower != null && flower.gameObject.activeSelf && !GetComponent<Garden_Harvest_All>().harvest_check[i - 1])
					return false;
			}
			return true;
		}
	}
	void Start()
	{
		// Each controller is found by its GameObject name. All five must exist in the scene when
		// Start runs.
		_mainControl = GameObject.Find("mainControl").GetComponent<Main_Control>();
		_sceneControl = GameObject.Find("sceneControl").GetComponent<sceneControl>();
		_soundControl = GameObject.Find("soundControl").GetComponent<System_Sound>();
		_effectControl = GameObject.Find("effectControl").GetComponent<effectControl>();
		_main_top = GameObject.Find("main_top").GetComponent<Menu_Top>();
		PotImageInit();
	}	
	//관리할 쿨타임 체크 시작함.
	public void StartCheck()
	{
		// Update reads this cached reference, so StartCheck must run before check_start can become
		// true.
		_garden_harvest_all = GetComponent<Garden_Harvest_All>();
		//해당 팟 쿨타임 조회
		if (msystem.LoadCoolTime(Memory.Instance.pot_id[Pot_id]) != null) 
		{
			get_potdata = msystem.LoadCoolTime(Memory.Instance.pot_id[Pot_id]);
			_garden_harvest_all.changed = true;
			check_start = true;
		}
		else
			check_start = false;
	}	
	//팟의 쿨타임 진행 텍스트 표시 화면
	void Update()
	{
		if(check_start)
		{
			if(get_potdata[4] == "1")
			{
				// Example: an end time 30 seconds ahead gives TotalSeconds 30, so the flag stays
				// false. At or past the end time, the flag is set and checking stops until
				// StartCheck runs again.
				calcTime = DateTime.Parse(get_potdata[2]) - System.DateTime.Now;
				if(calcTime.TotalSeconds <= 0)
				{
					_garden_harvest_all.pot_cooltime_end = true;		//시간종료
					check_start = false;
				}
				else
					_garden_harvest_all.pot_cooltime_end = false;
			}
			else
				_garden_harvest_all.pot_cooltime_end = false;
		}
	}
	//팟을 건드렸을때
	public void TouchedPot()
	{
		_sceneControl.CloseAllWin();		//모든 윈도우 닫기
		// Assumes a record exists. Flag "0" leads to harvest or info. Otherwise an elapsed end
		// time opens the shop pot list, and an unfinished one falls back to harvest or info.
		string[] cooltimedata = msystem.LoadCoolTime(Memory.Instance.pot_id[Pot_id]);
		
		//정상적으로 열린 팟이라면
		if(cooltimedata[4] == "0")
		{
			//만약 수확할것이 있다면?
			if(this.GetComponent<Garden_Harvest_All>().CheckHarvest())
			{
				_soundControl.PlaySE_ID(2);
				//모두 수확
				this.GetComponent<PlayMakerFSM>().Fsm.Event("harvest_all");
			}
			else
			{
				_mainControl.ShowEventFocus(this.gameObject, this.transform.position, 0, 0, -50);
				_sceneControl.Open_Garden_PotInfo(Pot_id);
			}
		}			
		else
		{
			//시간이 다 되었다면
			if((DateTime.Parse(cooltimedata[2]) - System.DateTime.Now).TotalSeconds <= 0 )
				_sceneControl.Open_Shop_PotList(Pot_id);
			else
			{
				//만약 수확할것이 있다면?
				if(this.GetComponent<Garden_Harvest_All>().CheckHarvest())
				{
					//모두 수확
					_soundControl.PlaySE_ID(2);
					this.GetComponent<PlayMakerFSM>().Fsm.Event("harvest_all");
				}
				else
				{
					_mainControl.ShowEventFocus(this.gameObject, this.transform.position, 0, 0, -50);
					_sceneControl.Open_Garden_PotInfo(Pot_id);
				}
			}
		}			
	}
	
	public void TouchedPotBuy()
	{
		_soundControl.PlaySE_ID(2);
		// The string "BuyNewPot" must keep matching the method below.
		// Garden_Pot_Open.ConfirmedItem sends that message name with its "type"/"price"
		// dictionary.
		_mainControl.OpenPot(Pot_id.ToString(), this.gameObject, "BuyNewPot");
	}
	
	public void BuyNewPot(Dictionary<string, string> Set_Price)
	{
		// "type" is used as an index into the user data array and compared with "price". Example:
		// type "2", price "50" needs LoadUserData()[2] >= 50. If the balance is short, GoShop gets
		// text id type + 30.
		if(msystem.LoadUserData()[Set_Price["type"].ToInt()] >= Set_Price["price"].ToInt())
		{
			_mainControl.ShowLoading();
			SetPotCoolTime(Set_Price);
		}
		else
			_mainControl.GoShop(msystem.TextLoad(Set_Price["type"].ToInt() + 30), msystem.TextLoad(3), Set_Price["type"].ToInt());	
	}
		
	void SetPotCoolTime(Dictionary<string, string> Get_Price)
    {
		string req_url = Memory.Instance.serverUrl + "/ajax_AddNewCoolTime.aspx";
		Dictionary<string, string> _param = new Dictionary<string, string>();
		_param.Add("user_key", Memory.Instance.userkey);
		_param.Add("uuid", Memory.Instance.uuid);
		_param.Add("id", Memory.Instance.pot_id[Pot_id].ToString());
		_param.Add("item_id", "1001");
		// The setting is multiplied by 60; for example, 30 becomes "1800".
		_param.Add("endtime", (msystem.SettingLoad("shop_seed_cooltime").ToInt() * 60).ToString());
		
		// Type "1" puts the price into money and star is "0". Any other type puts the price into
		// star.
		if(Get_Price["type"] == "1")
		{
			_param.Add("star", "0");
			_param.Add("money", Get_Price["price"]);
		}
		else
		{
			_param.Add("star", Get_Price["price"]);
			_param.Add("money", "0");
		}
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AddNewCoolTimeResult>(
			req_url, 				
			_param,
			SetPotCoolTimeAccept,
			Fail_SetCoolTime
			);				
    }
	
	void Fail_SetCoolTime(int result, string msg)
	{
		_mainControl.Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0);
	}

	void SetPotCoolTimeAccept(AddNewCoolTimeResult result)
	{
		if(result.is_success == true) 
		{
			_mainControl.CloseLoading();
			_soundControl.PlaySE_ID(11);		
			// result.endtime is passed for two arguments. The local money and star are then
			// replaced with the server's values, not adjusted.
			msystem.SaveCoolTimeFromServer(result.id, result.endtime.ToString(), result.endtime.ToString(), result.item_id.ToString());
			//잔액 변경
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money, false);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star, false);							
			_sceneControl.Show_PotInfo();			
			_main_top.ShowUserInfo(false); 			
			_effectControl.Fx_OpenNewPot();
		}
		else
			Fail_SetCoolTime(0,"error");
	}
	
	//팟 초기에 이미지 설정되어있는지 체크
	public void PotImageInit()
	{
         // The key is encrypted before lookup, so it only matches if Encrypt gives the same text
         // for the same input each time. Garden_Pot_List.ConfirmTouchedItem saves under this key.
         // A null or empty result falls back to "pot_01_1".
         string Get_image_str = Load.LoadString(new SimpleAES().Encrypt(string.Format("KEY-PotImage-{0}", Pot_id)));
        if (!string.IsNullOrEmpty(Get_image_str))
        {
            Get_image_str = new SimpleAES().Decrypt(Get_image_str);
        }
        else
        {
            Get_image_str = "pot_01_1";
        }
        GetComponent<tk2dBaseSprite>().SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, Get_image_str);
    
	}

}
