/*
 * Shows the detail window for one mandrake composition recipe and runs the composition.
 * ShowCombineInfo reads the recipe row, looks up its ingredient mandrake, and either loads that
 * mandrake's icon bundle or, for mandType "2", uses the preloaded mix collection.
 * GetAssetBundleMandrakeIcon fills the titles, icon, description and up to three material slots,
 * and hides the combine button if any material is short. CombineMandrake checks the recipe's
 * currency, CombineMandrakeProcess sends the request, and CombineMandrakeResult applies the
 * server's money, star and material changes and reopens the combine main screen. The loaded bundle
 * is kept in LoadIconAsset and unloaded before the next show and in ResetBackbutton.
 */
using UnityEngine;
using System;
using System.Collections.Generic; 
using Syderex.CodeExtensions;

public class combine_info : MonoBehaviour {

	public GameObject Button_Combine;
	public tk2dBaseSprite Price_Icon;
	public tk2dTextMesh Price_Value;
	
	public SysFontText Result_Mand_title, Result_Mand_name;
	public tk2dBaseSprite Condition_Mand_icon;
	public SysFontText Result_text;
	/// <summary>
	/// Index 0 to 2 maps to the recipe's mate1 to mate3 columns.
	/// </summary>
	public GameObject[] Slot_Mate = new GameObject[3];

	/// <summary>
	/// Recipe row from db_combine_mand_list, set in ShowCombineInfo and read by every later step,
	/// including the server request.
	/// </summary>
	private Dictionary<string,string> getDB;
	/// <summary>
	/// Starts true in GetAssetBundleMandrakeIcon and turns false once any material slot is short.
	/// </summary>
	private bool process_ok;
	
	// 마련재료 구성 정보 전역변수
	private int set_price_type;
	/// <summary>
	/// set_price_type is used as an index into LoadUserData's array and as an offset to the shop
	/// text id.
	/// </summary>
	private int set_price_value;

	private Dictionary<string,string> SetMand; // 재료 멘드라고라 정보
	/// <summary>
	/// Kept so the bundle can be unloaded before another is loaded; null when the preloaded
	/// collection was used.
	/// </summary>
	private AssetBundle LoadIconAsset;

	private void UnloadAssets()
	{
		if(LoadIconAsset != null)
		{
			// Unload(true) also unloads every object loaded from the bundle, including the atlas
			// behind the current icon.
			LoadIconAsset.Unload(true);
		}
	}
	
	public void ShowCombineInfo(string item_id) // DB에서 합성에 필요한 정보를 불러 온다.
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		
		// Releases the previous recipe's bundle before a new one is loaded.
		UnloadAssets();

		getDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_combine_mand_list", "id", item_id)[0];
		SetMand = msystem.GetMandrakeData(getDB["mand_type"],getDB["mand_id"]);
		
		set_price_type =  getDB["price_type"].ToInt();
		set_price_value =  getDB["price_value"].ToInt();
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		// For mandType "2" no bundle is loaded; the callback is called directly with null, which
		// selects the preloaded mix collection.
		if(SetMand["mandType"] == "2")
		{
            GetAssetBundleMandrakeIcon(null);
		}
		else
		{
			// The bundle name comes from the mandrake group; for example, group "4" gives
			// "icon_mand_group4.unity3d".
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("icon_mand_group{0}.unity3d",SetMand["group"]), this.GetAssetBundleMandrakeIcon);
		}
	}
	
	private void GetAssetBundleMandrakeIcon(AssetBundle tmp_AssetBundle)
	{
        // The result mandrake's row in db_mand_list_mix supplies the title and name texts.
        Dictionary<string, string> tmp_db_info_mix = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_mand_list_mix", "id", getDB["result_id"])[0];

		Result_Mand_title.Text = tmp_db_info_mix["category_name"];
		Result_Mand_name.Text = tmp_db_info_mix["character_title"] + " " + tmp_db_info_mix["character_name"];
		
		// Bundle의 Atlas값을 불러오고 적용할 sprite를 불러온다
		if(tmp_AssetBundle != null)
		{
			object tmpObject = tmp_AssetBundle.Load(string.Format("atlas_icon_mand_group{0}",SetMand["group"]),typeof(tk2dSpriteCollectionData));

			tk2dSpriteCollectionData newCollectionData_mand = tmpObject as tk2dSpriteCollectionData;

			List<object> new_atlas_mand = new List<object>();
			List<object> new_atlasMtr_mand = new List<object>();
			
			// Loads one texture "atlasN" and one "atlasN material" for each texture in the
			// collection.
			for(int i = 0 ; i< newCollectionData_mand.textures.Length ; ++i)
			{
				new_atlas_mand.Add(tmp_AssetBundle.Load (string.Format("atlas{0}",i)));
				new_atlasMtr_mand.Add( tmp_AssetBundle.Load (string.Format("atlas{0} material",i)));
			}
			
			Condition_Mand_icon.SetSprite(newCollectionData_mand, SetMand["sprite"]);
		}
		else
		{

            Condition_Mand_icon.SetSprite(Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData, SetMand["sprite"]);
		}
		
		// Stored even when null, so UnloadAssets skips the unload for the preloaded case.
		LoadIconAsset =tmp_AssetBundle;
		
		// The literal "/n" in the database text is turned into a real line break.
		Result_text.Text = getDB["dis"].Replace("/n", Environment.NewLine);
		
		process_ok = true;
		
		for(int i = 0; i<3; ++i)
		{
			// A "-" id means the recipe does not use this slot, so the slot is hidden.
			if(getDB[string.Format("mate{0}_id",i+1)] == "-")
			{
				Slot_Mate[i].SetActive(false);
			}
			else
			{
				int mate_have = Memory.Instance.MaterialData.Get(getDB[string.Format("mate{0}_id",i+1)].ToInt()); // 재료 물품 보유수량

				int mate_need = getDB[string.Format("mate{0}_cnt",i+1)].ToInt();	// 재료에 필요한 요구수량
				
				Slot_Mate[i].transform.FindChild("need_cnt").GetComponent<tk2dTextMesh>().text = mate_have.ToString() + " / " + mate_need.ToString();
				
				Slot_Mate[i].transform.FindChild("need_item_name").GetComponent<SysFontText>().Text = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_combine_mate_list", "name", getDB[string.Format("mate{0}_id",i+1)]);
				
				Slot_Mate[i].GetComponent<tk2dBaseSprite>().SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_combine_mate_list", "icon", getDB[string.Format("mate{0}_id",i+1)]));
				
				// The loop does not stop at the first shortfall, so every slot still shows its
				// held and needed counts.
				if(mate_have < mate_need)
				{
					Slot_Mate[i].transform.FindChild("need_cnt").GetComponent<tk2dTextMesh>().color = msystem.SetColor( 255, 30, 35);
					process_ok = false;
				}
			}
			
		}
		// When a material is short, the combine button is hidden and the price display is left
		// unset.
		if(process_ok == false)
		{
			Button_Combine.SetActive(false);
		}
		else
		{
			Price_Icon.SetSprite(msystem.GetIconFromPriceType(getDB["price_type"]));
			Price_Value.text = getDB["price_value"];
		}
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	private void CloseWin()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	private void ResetBackbutton()
	{
		UnloadAssets();
		Memory.Instance.BackButton = false;
	}
	
	/// <summary>
	/// If the currency is short, the shop opens with text 30 plus the price type; for example, type
	/// 1 uses text 31.
	/// </summary>
	private void CombineMandrake() // 합성버튼을 누르면 이 함수가 실행됌
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		
		int[] tmp_userData =msystem.LoadUserData();
		
		// 마련에 필요한 재화 체크 
		if(tmp_userData[set_price_type] >= set_price_value)
		{	
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			CombineMandrakeProcess();
		}
		else // 재화 부족
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(set_price_type + 30), msystem.TextLoad(3),  set_price_type);
		}
	}
	
	private void CombineMandrakeProcess()
	{
		string url = Memory.Instance.serverUrl + "/ajax_CompositeMandrake.aspx";
		Dictionary<string, string> param = new Dictionary<string, string>();
		
		param.Add("user_key",Memory.Instance.userkey);
		param.Add("uuid",Memory.Instance.uuid);

		// Uses the same mate1 to mate3 layout as the display; unused slots send four zeros so
		// every field is present.
		for(int i = 1 ; i <= 3 ; ++i)
		{
			if(getDB[string.Format("mate{0}_id", i)] != "-")
			{
				param.Add(string.Format("use{0}_material_table_key", i), Memory.Instance.MaterialData.GetTableKey(getDB[string.Format("mate{0}_id", i)].ToInt()).ToString());				
				
				param.Add(string.Format("use{0}_material_id", i), getDB[string.Format("mate{0}_id", i)]);
				param.Add(string.Format("use{0}_material_count", i), getDB[string.Format("mate{0}_cnt", i)]);
				param.Add(string.Format("current_use{0}_material_count", i), Memory.Instance.MaterialData.Get(getDB[string.Format("mate{0}_id", i)].ToInt()).ToString());
			}
			else
			{
				param.Add(string.Format("use{0}_material_table_key", i), "0");
				param.Add(string.Format("use{0}_material_id", i), "0");
				param.Add(string.Format("use{0}_material_count", i), "0");
				param.Add(string.Format("current_use{0}_material_count", i), "0");
			}
		}			
		
		// The player's current star and money totals are sent along with the charge.
		param.Add("current_star",msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Star].ToString());
		param.Add("current_money",msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Money].ToString());
		
		// A price_type of "1" charges money; any other value charges star.
		if(getDB["price_type"] == "1")
		{
			param.Add("star", "0");
			param.Add("money", getDB["price_value"]);
		}
		else
		{
			param.Add("star", getDB["price_value"]);
			param.Add("money", "0");
		}
		
		param.Add("mandrake_composite_id", getDB["result_id"]);
		
		// The response goes to CombineMandrakeResult and a connection failure goes to
		// Fail_Connect.
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<CompositeMandrakeResult>(url, param, this.CombineMandrakeResult, this.Fail_Connect);
	}
	
	void Fail_Connect(int result, string message)
	{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0,"");
	}
	
	void CombineMandrakeResult(CompositeMandrakeResult result) 
	{
		if(result.result == (int)GlobalConsts.ErrorNumber.Success)
		{
			msystem.SaveMandrake3(result.mandrake_composite_id, 1);
			
			// Money and star are set from the server's values with the false flag, while materials
			// are changed locally below.
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money, false);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star, false);
			
			if(result.use1_material_id >0)
			{
				// Deducts the used count; for example, a count of 3 calls Inc(id, -3). Ids of 0 or
				// less mark unused slots and are skipped.
				Memory.Instance.MaterialData.Inc(result.use1_material_id, result.use1_material_count*(-1));
			}
			
			if(result.use2_material_id >0)
			{
				Memory.Instance.MaterialData.Inc(result.use2_material_id, result.use2_material_count*(-1));
			}
				
			if(result.use3_material_id >0)
			{
				Memory.Instance.MaterialData.Inc(result.use3_material_id, result.use3_material_count*(-1));
			
			}
			
			//재료 보유 수량 변경하여 저장
			
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
					
			
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFind(2, result.mandrake_composite_id, 0);
			
			// Removes any open combine panel before Open_Combine_Main so the list is rebuilt with
			// the new counts.
			GameObject tmpComb = GameObject.Find("Combine_Panel(Clone)");
			if(tmpComb != null)
			{
				Destroy(tmpComb);
			}
			
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Combine_Main();
			
			CloseWin();
			
		}
		else
		{
			// Server errors show the same alert as connection failures.
			Fail_Connect(0,"error");
		}
	}
}
