/*
 * Shows a window for combining one material into a randomly chosen reward material.
 * ShowMaterialCombine loads the material's row from db_combine_mate_list into getDB, fills the
 * labels and icons, and fires show_win on the PlayMakerFSM. UpdateContent lays out every possible
 * result for that row's result_random_key and shows the owned count against the needed count.
 * ConfirmCombineItem checks count and currency, picks one result into setRewardMate and posts the
 * combine. On success, the reply adjusts local materials and currencies, refreshes the inventory
 * window and closes this one. getDB is shared by every step, so ShowMaterialCombine must run
 * first.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex.CodeExtensions;
using LitJson;

public class combine_mate_combine : MonoBehaviour {
	
	public tk2dBaseSprite Sprite_Icon;
	public tk2dBaseSprite Sprite_Price_Type;
	public SysFontText Text_Info;
	public SysFontText Text_Info2;
	public SysFontText Text_Name;
	public tk2dTextMesh Text_Price;
	public tk2dTextMesh Text_Have_Count;
	public UIGrid Grid_Result;
	/// <summary>
	/// Row of db_combine_mate_list for the shown material, set by ShowMaterialCombine and read by
	/// every later method.
	/// </summary>
	public Dictionary<string, string> getDB;
	/// <summary>
	/// Index 0 holds the chosen result's mate_id and index 1 its mate_count, both as strings;
	/// GetRewardMaterial fills it before AcquireMaterialForMaterial sends it.
	/// </summary>
	public string[] setRewardMate = new string[2];

	public void ShowMaterialCombine(string material_id){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		// FindData returns rows keyed by index, and only the first match for the id is used.
		getDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData (
			"db_combine_mate_list", "id", material_id)[0];
		
		Text_Name.Text = getDB["name"];
		Sprite_Icon.SetSprite (Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, getDB["icon"]);
		Sprite_Price_Type.SetSprite(msystem.GetIconFromPriceType(getDB["price_type"]));
		Text_Price.text = getDB["price_value"];
		// Text 372 is used as a format string with combine_cnt as its argument.
		Text_Info.Text = string.Format(msystem.TextLoad(372), getDB["combine_cnt"]);
		
		// A result_text of "-" hides the second info line instead of filling it.
		if(getDB["result_text"] == "-"){
			Text_Info2.gameObject.SetActive(false);
		}else{
			Text_Info2.Text = getDB["result_text"];
		}
		
		UpdateContent();
		this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	void CloseWin(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	void ResetBackbutton(){
		Memory.Instance.BackButton = false;
	}
	
	/// <summary>
	/// Each grid child below the result row count gets that row's count and icon, and every child
	/// past the count is destroyed.
	/// </summary>
	void UpdateContent(){		
		// 아이템 표시
		Dictionary<int,Dictionary<string,string>> getDBList = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData (
			"db_combine_mate_result", "key", getDB["result_random_key"]);
		
		int showCount = 0;
		for(int i = 0 ; i < Grid_Result.transform.childCount ; i++){
			GameObject thisObj = Grid_Result.transform.GetChild(i).gameObject;
			if(i < getDBList.Count){
				// The icon name comes from looking up the row's mate_id in db_combine_mate_list.
				thisObj.transform.FindChild("count").GetComponent<tk2dTextMesh>().text = getDBList[i]["mate_count"];
				
					tk2dBaseSprite spr_TargetObj = thisObj.transform.FindChild("icon").
						GetComponent<tk2dBaseSprite>();
					spr_TargetObj.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, 
						OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById ("db_combine_mate_list", "icon", getDBList[i]["mate_id"]));
						
				showCount++;
			}else{
				GameObject.Destroy(thisObj);
			}
		}

		// Shifts the grid 40 units left for each shown item after the first; e.g. 3 items give x =
		// (3 - 1) * -40 = -80, and 1 item gives 0.
		float gridx = (showCount - 1) * (-40);
		Grid_Result.transform.localPosition = new Vector3(gridx, -90, -1);
		Text_Have_Count.text = string.Format("{0} / {1}", Memory.Instance.MaterialData.Get(getDB["id"].ToInt()), getDB["combine_cnt"]);	

		// An owned count below combine_cnt turns the count text red.
		if(Memory.Instance.MaterialData.Get(getDB["id"].ToInt()) < getDB["combine_cnt"].ToInt()){																				
			Text_Have_Count.color = msystem.SetColor(255, 30, 35);
		}
		
		Text_Price.text = getDB["price_value"];		
	}
	
	/// <summary>
	/// Checks run in order: too few of the material shows alert 375; enough currency at index
	/// price_type of LoadUserData starts the request; otherwise GoShop opens with text 30 +
	/// price_type, e.g. 31 for price_type 1.
	/// </summary>
	void ConfirmCombineItem(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		if(Memory.Instance.MaterialData.Get(getDB["id"].ToInt()) < getDB["combine_cnt"].ToInt()){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(375), msystem.TextLoad(3), 0, "");
		}else if(msystem.LoadUserData()[getDB["price_type"].ToInt()] >= getDB["price_value"].ToInt()){
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			// The reward is picked before the request because AcquireMaterialForMaterial sends
			// setRewardMate.
			GetRewardMaterial(getDB["result_random_key"]);
			AcquireMaterialForMaterial();
		}else{
			GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(
				msystem.TextLoad(getDB["price_type"].ToInt() + 30), msystem.TextLoad(3), getDB["price_type"].ToInt());
		}
	}
	
	/// <summary>
	/// Builds parallel arrays of result row ids and their prob values and passes them to ProbCalc2.
	/// It then looks up mate_id and mate_count of the id that GetNext returns.
	/// </summary>
	void GetRewardMaterial(string keyValue){
		Dictionary<int, Dictionary<string,string>> getDBList = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData (
			"db_combine_mate_result", "key", keyValue);
			
		string[] allInModel = new string[getDBList.Count];
		int[] allInProb = new int[getDBList.Count];
		
		for(int i = 0 ; i < getDBList.Count ; i++){
			allInModel[i] = getDBList[i]["id"];
			allInProb[i] = getDBList[i]["prob"].ToInt();
		}
		
		ProbCalc2 calc = new ProbCalc2(allInModel, allInProb);		
		string getRandomID = calc.GetNext();
		setRewardMate[0] = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_combine_mate_result", "mate_id", getRandomID);
		setRewardMate[1] = OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_combine_mate_result", "mate_count", getRandomID);
	}

	// 조합 실패
	void Fail_Connect(int result, string message){
		// Closes the loading shown by ConfirmCombineItem, then alerts with text 38.
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();	
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, "");
	}
	
	void AcquireMaterialForMaterial(){
		string baseUrl = Memory.Instance.serverUrl + "/ajax_AcquireMaterialForMaterial.aspx";
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("user_key", Memory.Instance.userkey);
		data.Add("uuid", Memory.Instance.uuid);
		// Sends the current local count and table keys of both the used material and the reward
		// material along with the amounts.
		data.Add("current_use_material_count", Memory.Instance.MaterialData.Get(getDB["id"].ToInt()).ToString());
		data.Add("use_material_table_key", Memory.Instance.MaterialData.GetTableKey(getDB["id"].ToInt()).ToString());
		data.Add("use_material_id", getDB["id"]);
		data.Add("use_material_count", getDB["combine_cnt"]);
		data.Add("material_table_key", Memory.Instance.MaterialData.GetTableKey(setRewardMate[0].ToInt()).ToString());
		data.Add("material_id", setRewardMate[0]);
		data.Add("material_count", setRewardMate[1]);
		data.Add("current_money", msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Money].ToString());
		data.Add("current_star", msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Star].ToString());
		
		// A price_type of "1" sends the price as money with zero star, and any other type sends it
		// as star.
		if(getDB["price_type"] == "1"){
			data.Add("money", getDB["price_value"]);
			data.Add("star", "0");
		}else{
			data.Add("money", "0");
			data.Add("star", getDB["price_value"]);
		}
		
		// The reply is handled later: a parsed result goes to AcquireMaterialForMaterial_complete
		// and an error goes to Fail_Connect.
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AcquireMaterialForMaterialResult>(baseUrl, data,
			new HttpRequester_ForStructure.Response_Success_Function<AcquireMaterialForMaterialResult>(AcquireMaterialForMaterial_complete),
			new HttpRequester_ForStructure.Response_Error_Function(Fail_Connect));
	}

	// 재료 조합 완료
	void AcquireMaterialForMaterial_complete(AcquireMaterialForMaterialResult result)
	{
		// Only the Success code applies the result; any other code takes the same path as a
		// connection error.
		if(result.result == (int)GlobalConsts.ErrorNumber.Success)
		{
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(5);
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			
			// Local counts change by the reply's values rather than getDB or setRewardMate: the
			// used count is subtracted and the reward is added.
			Memory.Instance.MaterialData.Inc(result.use_material_id, (result.use_material_count * -1));
			Memory.Instance.MaterialData.Inc(result.material_id, result.material_count);			
			
			// Money and star are set from the reply with the flag false, while the sell window
			// passes true for money.
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money, false);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star, false);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
			
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("material", result.material_id.ToString(), result.material_count.ToString());	
			// Refreshes the inventory window, found by its clone name, before this window closes.
			GameObject.Find("Combine_Inven(Clone)").GetComponent<combine_inven>().ShowMaterialInven();
			CloseWin();
		}
		else
		{
			Fail_Connect(0, "0");
		}
	}
}
