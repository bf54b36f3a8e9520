/*
 * Shows a window for selling a chosen number of one material for money. ShowMaterialSell loads the
 * material row into getDB, resets the count to zero and fires show_win. The add and remove
 * handlers keep set_sell_count between zero and the owned amount, and each redraws the count and
 * total price. ConfirmSellItem sends the sale only for a count above zero. The server reply lowers
 * the local material count, changes money and refreshes the inventory window.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex.CodeExtensions;
using LitJson;

public class combine_mate_sell : MonoBehaviour {
	
	public tk2dBaseSprite Sprite_Icon;
	public SysFontText Text_Name;
	public tk2dTextMesh Text_Price;
	public tk2dTextMesh Text_Have_Count;
	private string set_mate_id;
	/// <summary>
	/// Amount to sell, kept between 0 and the owned count by ITEM_SELL_ADD and ITEM_SELL_REMOVE.
	/// </summary>
	private int set_sell_count;
	private Dictionary<string,string> getDB;
	
	public void ShowMaterialSell(string material_id){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		getDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData (
			"db_combine_mate_list", "id", material_id)[0];
		
		set_sell_count = 0;
		Text_Name.Text = getDB["name"];
		Sprite_Icon.SetSprite (Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, getDB["icon"]);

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
	
	void ITEM_SELL_ADD(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		set_sell_count++;
		// Clamps at the owned count; e.g. owning 3, adding at 3 gives 4, which is set back to 3.
		// Owning 0 keeps it at 0.
		if(set_sell_count >= Memory.Instance.MaterialData.Get(getDB["id"].ToInt())){
			set_sell_count = Memory.Instance.MaterialData.Get(getDB["id"].ToInt());
		}
		UpdateContent();
	}
	
	void ITEM_SELL_REMOVE(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		set_sell_count--;
		// Removing at zero stays at zero.
		if(set_sell_count < 0){
			set_sell_count = 0;
		}
		UpdateContent();
	}
	
	void UpdateContent(){		
		Text_Have_Count.text = string.Format("{0} / {1}", set_sell_count, Memory.Instance.MaterialData.Get(getDB["id"].ToInt()));
		// The total is count times sell_price; e.g. 4 at 25 shows 100.
		Text_Price.text = (set_sell_count * getDB["sell_price"].ToInt()).ToString();
	}
	
	void ConfirmSellItem(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		// A zero count shows alert 370 and sends nothing.
		if(set_sell_count > 0){
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			SellMaterialConnect();
		}else{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(370), msystem.TextLoad(3), 0, "");
		}
	}
	
	// 판매 실패
	void Fail_Connect(int result, string message){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();	
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, "");
	}
	
	void SellMaterialConnect(){
		string baseUrl = Memory.Instance.serverUrl + "/ajax_SellMaterial.aspx";
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("user_key", Memory.Instance.userkey);
		data.Add("uuid", Memory.Instance.uuid);
		data.Add("current_use_material_count", Memory.Instance.MaterialData.Get(getDB["id"].ToInt()).ToString());
		data.Add("use_material_table_key", Memory.Instance.MaterialData.GetTableKey(getDB["id"].ToInt()).ToString());
		data.Add("use_material_id", getDB["id"]);
		data.Add("use_material_count", set_sell_count.ToString());
		// The money sent is the same product shown in Text_Price.
		data.Add("money", (set_sell_count * getDB["sell_price"].ToInt()).ToString());
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<SellMaterialResult>(baseUrl, data,
			new HttpRequester_ForStructure.Response_Success_Function<SellMaterialResult>(SellMaterialConnect_complete),
			new HttpRequester_ForStructure.Response_Error_Function(Fail_Connect));
	}

	// 재료 판매 완료
	void SellMaterialConnect_complete(SellMaterialResult result)
	{
		if(result.result == (int)GlobalConsts.ErrorNumber.Success)
		{
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(5);
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			
			// Subtracts the reply's material_count and changes money with the flag true, unlike
			// the combine and open windows, which pass false.
			Memory.Instance.MaterialData.Inc(result.material_id, (result.material_count * -1));
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money, true);
			
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
			
			// Text 373 is formatted with the sold count from the reply.
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(string.Format(msystem.TextLoad(373), result.material_count), msystem.TextLoad(3), 0, "");
			GameObject.Find("Combine_Inven(Clone)").GetComponent<combine_inven>().ShowMaterialInven();
			CloseWin();
		}
		else
		{
			Fail_Connect(0, "0");
		}
	}
}
