/*
 * Runs the material-gathering screen of the combine feature. It loads the mix-icon asset bundle,
 * then shows either a locked panel or the main panel, depending on whether a cooldown record
 * exists. The main panel shows ticket counts and draw prices, and Update counts down the free
 * draw's cooldown. A draw can be free after the cooldown, paid with currency, or paid by spending
 * a ticket item. Each kind rolls a material locally into set_result_mate_id and
 * set_result_mate_count and sets fx_type before its server request, and the success callback reads
 * that shared state. The success callback credits the material and plays an effect, and
 * FX_Gacha_End then rebuilds the whole panel.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Syderex.CodeExtensions;
using UnityEngine;

public class combine_main : MonoBehaviour {

	public GameObject Panel_Main;
	public GameObject Panel_Unlock;
	
	public SysFontText	Label_gacha1_time;
	public tk2dBaseSprite Gacha1_Price_Icon;
	public tk2dTextMesh Gacha1_Price_Text;
	public tk2dBaseSprite Gacha2_Price_Icon;
	public tk2dTextMesh Gacha2_Price_Text;
	public GameObject Ticket_B_Icon;
	public tk2dTextMesh Ticket_B_Count;
	public GameObject Ticket_S_Icon;
	public tk2dTextMesh Ticket_S_Count;
    
	private bool update_cooltime = false;
	DateTime coolTime;
	TimeSpan cTime;
	private float check_time = 0f;
	private string get_check_time_text;
	
	private int set_result_mate_id;
	private int set_result_mate_count;
	private string fx_type;

    /// <summary>
    /// Returns false as soon as any material in the gettable list (rows of db_combine_mate_list
    /// with get = 1) is already held at or above the combine_getmate_limit setting. An empty list
    /// returns true. The loop indexes tmp_db by 0..Count-1, so it relies on the row keys running
    /// consecutively from 0.
    /// </summary>
    private bool Check_MateInven()
    {
        Dictionary<int, Dictionary<string, string>> tmp_db = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_combine_mate_list", "get", "1");
        for (int i = 0; i < tmp_db.Count; i++)
        {
            if (Memory.Instance.MaterialData.Get(tmp_db[i]["id"].ToInt()) >= msystem.SettingLoad("combine_getmate_limit").ToInt())
                return false;
        }
        return true;
    }

	/// <summary>
	/// Unloads any previously loaded mix-icon bundle, including its loaded objects, before
	/// requesting it again. The screen setup continues in GetAssetBundleIconMix once the loader
	/// calls back.
	/// </summary>
	public void ShowCombineMain()
	{
		if(Memory.Instance.get_AssetBundle_MixIcon != null)
			Memory.Instance.get_AssetBundle_MixIcon.Unload(true);
		GetComponent<AssetBundleLoader> ().GetSingleAssetBundle("icon_mix.unity3d", GetAssetBundleIconMix );
	}

	
	void GetAssetBundleIconMix(AssetBundle tmp_AssetBundle)
	{
		// Loads one atlas texture and one material per texture of the sprite collection, by index,
		// so a collection with two textures loads "atlas0", "atlas1", "atlas0 material" and
		// "atlas1 material".
		Memory.Instance.Asset_icon_mix_asset_col = tmp_AssetBundle.Load("atlas_icon_mix", typeof(tk2dSpriteCollectionData));
		tk2dSpriteCollectionData tmp_spritedata = Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData;
		Memory.Instance.Asset_icon_mix_asset_atlas = new List<object>();
		Memory.Instance.Asset_icon_mix_asset_mat = new List<object>();
		
		for(int i = 0; i < tmp_spritedata.textures.Length;i++)
		{
			Memory.Instance.Asset_icon_mix_asset_atlas.Add(tmp_AssetBundle.Load(string.Format("atlas{0}",i)));
			Memory.Instance.Asset_icon_mix_asset_mat.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material",i)));
		}
		
		Memory.Instance.get_AssetBundle_MixIcon = tmp_AssetBundle;
		
		// A missing cooldown record for composite materials is treated as the feature still being
		// locked. The unlock panel is shown, and combine_open checks the open conditions.
		if(msystem.LoadCoolTime((int)GlobalConsts.CoolDownType.CompositeMeterial) == null)
		{
			// Each tutorial runs only while its stored flag is 0; GetTutorialEnd sets the flag to
			// 1 when Main_Control reports the tutorial finished.
			if((int)Storage.Load("TUTO_ID_20",0) == 0)
			{
				GameObject.Find ("mainControl").GetComponent<Main_Control>().Tutorial(20,gameObject,"GetTutorialEnd",30);
			}
			Panel_Main.SetActive(false);
			Panel_Unlock.SetActive(true);
			GetComponent<combine_open>().CheckOpenCondition();
		}
		else
		{
			if((int)Storage.Load("TUTO_ID_21",0) == 0)
			{
				GameObject.Find ("mainControl").GetComponent<Main_Control>().Tutorial(21,gameObject,"GetTutorialEnd",30);
			}
			// Format string that Update fills with the remaining hours, minutes and seconds.
			get_check_time_text = msystem.TextLoad(359);
			Panel_Unlock.SetActive(false);
			Panel_Main.SetActive(true);
			// Ticket item 141 is the one Confirm_Ticket_B spends. With none held, the icon is
			// hidden and its count text is left as it was.
			int mateticket_B = msystem.GetItemHaveCount(141);
			if(mateticket_B > 0)
			{
				Ticket_B_Icon.SetActive(true);
				Ticket_B_Count.text = mateticket_B.ToString();	
			}
			else
			{
				Ticket_B_Icon.SetActive(false);
			}
			
			int mateticket_S = msystem.GetItemHaveCount(142);
			if(mateticket_S > 0)
			{
				Ticket_S_Icon.SetActive(true);
				Ticket_S_Count.text = mateticket_S.ToString();	
			}
			else
			{
				Ticket_S_Icon.SetActive(false);
			}
			// ShowCombineCooltime runs last so the cooldown label, prices and Update countdown
			// match the record just checked.
			GetComponent<combine_list>().SetListCombineMand();
			ShowCombineCooltime();
		}
        
	}

    /// <summary>
    /// Called back by name from Main_Control; for tuto_id 21 it stores 1 under "TUTO_ID_21".
    /// </summary>
    void GetTutorialEnd(int tuto_id)
    {
        Storage.Save(string.Format("TUTO_ID_{0}", tuto_id), 1);
    }

	
	/// <summary>
	/// Posts UUID and user_key. On success LoadCooltimeData stores the cooldowns and opens the
	/// screen; on failure an alert is shown.
	/// </summary>
	public void CheckCoolTime()
	{
		string url = Memory.Instance.serverUrl + "/ajax_GetCooltimeData_v2.aspx";
		
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("UUID",Memory.Instance.uuid);
		param.Add("user_key",Memory.Instance.userkey);
		
		gameObject.GetComponent<HttpRequester>().Request_Form(url, param, LoadCooltimeData, Fail_CooltimeData);
	}
	
	void Fail_CooltimeData()
    {
        Fail_Connect(0, string.Empty);
    }
    
    /// <summary>
    /// Saves every returned cooldown row before calling ShowCombineMain, so the locked or open
    /// decision uses fresh server data.
    /// </summary>
    void LoadCooltimeData(XmlDocument xmldata)
    {
        XmlNodeList nodes = xmldata.SelectNodes("//row");
        for(int i = 0; i < nodes.Count;i++)
        {
            string id = nodes.Item(i).Attributes.GetNamedItem("id").Value;
            string endtime = nodes.Item(i).Attributes.GetNamedItem("endtime_scalar_origin").Value;
            string resttime = nodes.Item(i).Attributes.GetNamedItem("resttime_scalar").Value;
            string item_id = nodes.Item(i).Attributes.GetNamedItem("item_id").Value;
            
            msystem.SaveCoolTimeFromServer(id.ToInt(), resttime, endtime, item_id);
        }
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		ShowCombineMain();
    }

    /// <summary>
    /// Recomputes the remaining time every frame, but redraws the label only after at least one
    /// second of frame time has accumulated, then resets the counter. TimeSpan.Hours excludes whole
    /// days, so 25 hours left shows as 1 hour.
    /// </summary>
    void Update()
    {
        if (update_cooltime)
        {
			check_time += Time.deltaTime;
			cTime = coolTime - System.DateTime.Now;
			if(cTime.TotalSeconds > 0)
			{
				// every scond
				if(check_time >= 1.0f)
				{
					Label_gacha1_time.Text = string.Format(get_check_time_text, cTime.Hours, cTime.Minutes, cTime.Seconds );
					
					check_time = 0f;
				}
			}
			//gacha1 cooltime ended
			else
			{
				// Once the time has run out, ShowCombineCooltime switches the label to the ended
				// text and the price to 0, and the countdown stops.
				ShowCombineCooltime();
				update_cooltime = false;
			}
        }
    }
    
    /// <summary>
    /// Element 2 of the stored cooldown record is parsed as the end time. With no record, only the
    /// label is cleared and the prices are left untouched.
    /// </summary>
    private void ShowCombineCooltime()
	{
		string [] time = msystem.LoadCoolTime((int)GlobalConsts.CoolDownType.CompositeMeterial);
		
		if(time == null)
		{
			Label_gacha1_time.Text = string.Empty;
		}
		else
		{
			coolTime = System.DateTime.Parse(time[2]);
			cTime = coolTime - System.DateTime.Now;
			// Expired cooldown means the first draw is free, so its price shows "0".
			if(cTime.TotalSeconds <= 0)
			{
				// cooltime ended
				Label_gacha1_time.Text = msystem.TextLoad(358);
				Gacha1_Price_Text.text = "0";
				update_cooltime = false;
			}
			else
			{
				// during cooltime
				Gacha1_Price_Text.text = msystem.SettingLoad("combine_gacha1_price");
				// Starts the Update countdown toward coolTime.
				update_cooltime = true;
			}
        
        
			Gacha1_Price_Icon.SetSprite(msystem.GetIconFromPriceType(msystem.SettingLoad("combine_gacha1_type")));
			Gacha2_Price_Icon.SetSprite(msystem.GetIconFromPriceType(msystem.SettingLoad("combine_gacha2_type")));
			Gacha2_Price_Text.text = msystem.SettingLoad("combine_gacha2_price");
		}
		
	}
    
	private void OpenMaterialInven()
	{

        GameObject.Find ("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
        GameObject.Find ("sceneControl").GetComponent<sceneControl>().Open_Combine_Inven();
	}
	/// <summary>
	/// The button's name selects the ticket type. A full material inventory stops the draw with
	/// alert text 395.
	/// </summary>
	private void GetMaterialItemTicket(GameObject arg_Btn)
	{
		GameObject.Find ("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		if(!Check_MateInven())
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(395), msystem.TextLoad(3), 0, string.Empty);
		else
			GetMaterialItemRunFromTicket(arg_Btn.name);
	}
	
	
	/// <summary>
	/// fx_type is set before confirming so the result callback can play the matching effect. Names
	/// other than "Ticket_B" and "Ticket_S" do nothing. The confirm callbacks are named methods on
	/// this gameObject.
	/// </summary>
	private void GetMaterialItemRunFromTicket(string menu)
	{
		switch(menu)
		{
			case "Ticket_B":
			fx_type = "1";
				
				if(msystem.GetItemHaveCount(141) > 0)
					GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(390), msystem.TextLoad(3),gameObject,"Confirm_Ticket_B","CancelCombineGacha", true, 0f, null);
				else
					GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(389), msystem.TextLoad(3), 0,string.Empty);
				
				break;
			case"Ticket_S":
			fx_type = "2";
				if(msystem.GetItemHaveCount(142) > 0)
					GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(391), msystem.TextLoad(3),gameObject,"Confirm_Ticket_S","CancelCombineGacha", true, 0f, null);
				else
					GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(389), msystem.TextLoad(3), 0,string.Empty);
				break;
		}
	}
	
	
	
	/// <summary>
	/// Rolls from pool "1" first, because ConfirmGachaItem sends the rolled material id and count.
	/// </summary>
	void Confirm_Ticket_B()
	{
		PPOPKI_Material("1");
		ConfirmGachaItem("141");		
	}
	
	/// <summary>
	/// Rolls from pool "2", then spends ticket item 142.
	/// </summary>
	void Confirm_Ticket_S()
	{
		PPOPKI_Material("2");
		ConfirmGachaItem("142");		
	}
//free cooltime************************************************************	
	private void GetMaterialItem(GameObject arg_Btn)
	{
        GameObject.Find ("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		if(!Check_MateInven())
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(395), msystem.TextLoad(3), 0, string.Empty);
		else
			GetMaterialItemRun(arg_Btn.name);
	}
	
	
	/// <summary>
	/// Builds costlist as [price type, price, pool], which ConfirmMoney passes back to
	/// ConfirmGachaPrice as setPriceList.
	/// </summary>
	private void GetMaterialItemRun(string menu)
	{
		List<string> costlist = new List<string>();
		
		switch(menu)
		{
			case "Gacha_1":
				fx_type = "1";
				cTime = coolTime - System.DateTime.Now;
				// While the cooldown is still running, Gacha_1 is a paid draw. The balance at
				// LoadUserData index price type must cover the price; otherwise GoShop opens with
				// text id type + 30, so type 2 uses text 32.
				if(cTime.TotalSeconds > 0)
				{
					if(msystem.LoadUserData()[msystem.SettingLoad("combine_gacha1_type").ToInt()] >= msystem.SettingLoad("combine_gacha1_price").ToInt())
					{
						costlist.Add(msystem.SettingLoad("combine_gacha1_type"));    
						costlist.Add(msystem.SettingLoad("combine_gacha1_price"));
						costlist.Add("1");
						GameObject.Find("mainControl").GetComponent<Main_Control>().ConfirmMoney(costlist,msystem.TextLoad(361),msystem.TextLoad(3),gameObject,"ConfirmGachaPrice","CancelCombineGacha");
					}
					else
					{
						GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(msystem.SettingLoad("combine_gacha1_type").ToInt() + 30),msystem.TextLoad(3),msystem.SettingLoad("combine_gacha1_type").ToInt());
					}
				
					
				}
				else
				{
					// Cooldown over: the confirmation shows a zero cost and leads to
					// ConfirmGachaFree.
					costlist.Add(msystem.SettingLoad("combine_gacha1_type"));    
					costlist.Add("0");
					GameObject.Find("mainControl").GetComponent<Main_Control>().ConfirmMoney(costlist,msystem.TextLoad(360),msystem.TextLoad(3),gameObject,"ConfirmGachaFree","CancelCombineGacha");
				
				}
				
				break;
			case "Gacha_2":
				
				
				// fx_type is set only when the second draw is affordable; otherwise it keeps its
				// previous value.
				if(msystem.LoadUserData()[msystem.SettingLoad("combine_gacha2_type").ToInt()] >= msystem.SettingLoad("combine_gacha2_price").ToInt())
				{
					fx_type = "2";
					
					costlist.Add(msystem.SettingLoad("combine_gacha2_type"));    
					costlist.Add(msystem.SettingLoad("combine_gacha2_price"));
					costlist.Add("2");
					GameObject.Find("mainControl").GetComponent<Main_Control>().ConfirmMoney(costlist,msystem.TextLoad(362),msystem.TextLoad(3),gameObject,"ConfirmGachaPrice","CancelCombineGacha");
					
				}
				else
				{
					GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(msystem.SettingLoad("combine_gacha2_type").ToInt() + 30),msystem.TextLoad(3),msystem.SettingLoad("combine_gacha2_type").ToInt());
				}
				
				break;
		}
	}
	

    void CancelCombineGacha()
    {
    }

	/// <summary>
	/// Builds parallel arrays of row ids and mate_prob values, and returns the id that
	/// ProbCalc2.GetNext picks from them. Like Check_MateInven, it assumes row keys 0..Count-1.
	/// </summary>
	private string GetProbId(Dictionary<int, Dictionary<string, string>> getGachaDB)
    {
		
        string[] ids = new string[getGachaDB.Count];
        int[] probs = new int[getGachaDB.Count];
		
        for (int i = 0; i < getGachaDB.Count; i++)
        {
            ids[i] = getGachaDB[i]["id"];
            probs[i] = getGachaDB[i]["mate_prob"].ToInt();
        }
        
        
        ProbCalc2 prob = new ProbCalc2(ids, probs);
        return prob.GetNext();
    }
   
    /// <summary>
    /// Filters db_combine_mate_ppopki by type, picks one row, and stores its mate_id and mate_cnt
    /// in the shared result fields that every request method sends.
    /// </summary>
    private void PPOPKI_Material(string a_type)
    {
		string tmpid = GetProbId(OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_combine_mate_ppopki", "type",a_type));
		
		set_result_mate_id = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_combine_mate_ppopki","mate_id",tmpid).ToInt();
		set_result_mate_count = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_combine_mate_ppopki","mate_cnt",tmpid).ToInt();
    }

    /// <summary>
    /// Ignores both parameters: it closes the loading overlay and shows alert text 38. It serves
    /// both network failures and non-success results.
    /// </summary>
    void Fail_Connect(int result, string message)
    {
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38),msystem.TextLoad(3),0,string.Empty);
    }
	/// <summary>
	/// Always rolls from pool "1", whatever the list holds. endtime is combine_gacha_cooltime
	/// multiplied by 60, so a setting of 30 is sent as "1800".
	/// </summary>
	private void ConfirmGachaFree(List<string> setPriceList)
	{
        PPOPKI_Material("1");
        
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		
		string url = Memory.Instance.serverUrl + "/ajax_GainMaterialForCooltime.aspx";
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("user_key", Memory.Instance.userkey);
		param.Add("uuid", Memory.Instance.uuid);
	    
		param.Add("material_table_key", Memory.Instance.MaterialData.GetTableKey(set_result_mate_id).ToString());
		param.Add("material_id", set_result_mate_id.ToString());
	    param.Add("material_count", set_result_mate_count.ToString());
        param.Add("endtime", (msystem.SettingLoad("combine_gacha_cooltime").ToInt()*60).ToString());

        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GainMaterialForCoolTimeResult>(url, param, ConfirmGachaFreeResult, Fail_Connect);
	}
	
	void ConfirmGachaPrice(List<string> setPriceList)
	{
		//setPrice type 1 = money, 2 = star
        //setPrice count  = price
		
		PPOPKI_Material(setPriceList[2]);
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		
		string url = Memory.Instance.serverUrl + "/ajax_AcquireMaterialForCurrency.aspx";
		
		Dictionary<string, string> param = new Dictionary<string, string>();
		
		param.Add("user_key", Memory.Instance.userkey);
		param.Add("uuid", Memory.Instance.uuid);
	    
	    param.Add("current_star", msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Star].ToString());
		param.Add("current_money", msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Money].ToString());
	    // Price type "1" charges money and "2" charges stars; any other type sends neither
	    // parameter.
	    if(setPriceList[0] == "1")
	    {
	    	param.Add("star", "0");
	    	param.Add("money", setPriceList[1]);
	    }
	    else if(setPriceList[0] == "2")
	    {
	    	param.Add("star", setPriceList[1]);
	    	param.Add("money", "0");
	    }
	    
		param.Add("material_table_key", Memory.Instance.MaterialData.GetTableKey(set_result_mate_id).ToString());
		param.Add("material_id", set_result_mate_id.ToString());
	    param.Add("material_count", set_result_mate_count.ToString());
        param.Add("endtime", (msystem.SettingLoad("combine_gacha_cooltime").ToInt()*60).ToString());
        
		
        
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AcquireMaterialForCurrencyResult>(url, param, ConfirmGachaPaidResult, Fail_Connect);
	}
   	void ConfirmGachaItem(string USE_ITEM_ID)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		
		string url = Memory.Instance.serverUrl + "/ajax_AcquireMaterialForItem.aspx";
		
		Dictionary<string, string> param = new Dictionary<string, string>();
		
		param.Add("user_key", Memory.Instance.userkey);
		param.Add("uuid", Memory.Instance.uuid);
	    
	    // Sends the current held count and table key of the ticket, with one item consumed per
	    // draw.
	    param.Add("current_item_count", msystem.GetItemHaveCount(USE_ITEM_ID.ToInt()).ToString());
		param.Add("item_table_key", msystem.GetItemKey(USE_ITEM_ID.ToInt()).ToString());
	    param.Add("item_id", USE_ITEM_ID);
	    param.Add("item_count", "1");
        
		param.Add("material_table_key", Memory.Instance.MaterialData.GetTableKey(set_result_mate_id).ToString());
		param.Add("material_id", set_result_mate_id.ToString());
	    param.Add("material_count", set_result_mate_count.ToString());
        
        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AcquireMaterialForItemResult>(url, param, ConfirmGachaItemResult, Fail_Connect);
	}
	
	void ConfirmGachaFreeResult(GainMaterialForCoolTimeResult result)
	{
		// Convert.ToUInt16 throws OverflowException for counts outside 0..65535.
		if(result.result == (int)GlobalConsts.ErrorNumber.Success)
		{
			//Successful response processing
			Memory.Instance.MaterialData.Inc(result.material_id, Convert.ToUInt16(result.material_count));
			// The returned endtime is stored as both the rest time and the end time, with item id
			// "0", so reopening the screen restarts the countdown from it.
			msystem.SaveCoolTimeFromServer((int)GlobalConsts.CoolDownType.CompositeMeterial, result.endtime.ToString(), result.endtime.ToString(), "0");
			List<string> args = new List<string>();
            args.Add(result.material_id.ToString());
            args.Add(result.material_count.ToString());

			// The effect calls FX_Gacha_End on this gameObject with [material id, material count].
			GameObject.Find("effectControl").GetComponent<effectControl>().Fx_GachaWaitShow(fx_type, gameObject, args, "FX_Gacha_End");
			
			
			
		}
		else
		{
			Fail_Connect(0,"0");
		}		
	}
	
	void ConfirmGachaPaidResult(AcquireMaterialForCurrencyResult result)
	{
		if(result.result == (int)GlobalConsts.ErrorNumber.Success)
		{
			//Successful response processing
			Memory.Instance.MaterialData.Inc(result.material_id, Convert.ToUInt16(result.material_count));
			// Balances are set from the server's money and star values, with false passed as the
			// third argument.
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money,false);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star,false);
			
			List<string> args = new List<string>();
            args.Add(result.material_id.ToString());
            args.Add(result.material_count.ToString());
			
			GameObject.Find("effectControl").GetComponent<effectControl>().Fx_GachaWaitShow(fx_type, gameObject, args, "FX_Gacha_End");
			
		}
		else
		{
			Fail_Connect(0,"0");
		}		
	}

	void ConfirmGachaItemResult(AcquireMaterialForItemResult result)
	{
		if(result.result == (int)GlobalConsts.ErrorNumber.Success)
		{
			//Successful response processing
			Memory.Instance.MaterialData.Inc(result.material_id, Convert.ToUInt16(result.material_count));
            // Applies the server's item id and count to the ticket stock, with false as the second
            // argument.
            msystem.ChangeItemCount(result.item_id, false, result.item_count);
			
			List<string> args = new List<string>();
            args.Add(result.material_id.ToString());
            args.Add(result.material_count.ToString());
			
			GameObject.Find("effectControl").GetComponent<effectControl>().Fx_GachaWaitShow(fx_type, gameObject, args, "FX_Gacha_End");
		}
		else
		{
			Fail_Connect(0,"0");
		}		
	}

    /// <summary>
    /// Closes the loading overlay that the request methods opened, and shows the new material using
    /// a_arg[0] as id and a_arg[1] as count.
    /// </summary>
    void FX_Gacha_End(List<string> a_arg)
    {
        GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("material", a_arg[0], a_arg[1]);
        //close combine	
		GameObject comb_main = GameObject.Find("Combine_Panel(Clone)").gameObject;
		if (comb_main != null)
			Destroy(comb_main);
	
		
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Combine_Main();
		
    }
}
