/*
 * Drives the rare-mandrake draw offered in the pot info window. SettingSeedInfo stores the seed
 * row, loads that seed group's rare list, and turns SetRareButtonState's result into button and
 * text visibility. GetRareMandrake acts on the same stored state. For state 5, it opens a
 * star-price confirmation whose callbacks are named by string. ConfirmGetRareMandrake posts the
 * purchase, and GetMandrakeBBOPKI applies the server result locally and closes the pot window.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;
using Syderex;
using Syderex.CodeExtensions;
using OwlDataAssetComponent;

public class Garden_Pot_rare : MonoBehaviour {

	public SysFontText Object_Disable_Text;
	public GameObject Object_Button;
	public tk2dBaseSprite Object_Button_BG;
	public GameObject[] Object_Button_Group = new GameObject[2];
	
	private Dictionary<string, string> SeedDB;
	/// <summary>
	/// Rare mandrakes of the seed's group, keyed 0 to Count-1, scanned in order by
	/// GetRareMandrakeId.
	/// </summary>
	private Dictionary<int, Dictionary<string, string>> MandDB;
	/*
	 * 0 - 不抽出
	 * 1 - 太少
	 * 2 - 餘額不足
	 * 3 - 需要key不足
	 * 4 - 無新的超珍 但給錢
	 * 5 - Button 
	 */
	private int Check_button_state;

	public void SettingSeedInfo (Dictionary<string, string> a_seedDB, string a_seed_type) {
		if(msystem.SettingLoad ("get_rare_system_open") == "0")
		{
			Object_Button_Group[0].SetActive (false);
			Object_Button_Group[1].SetActive (true);
		}
		else
		{
			Object_Button_Group[0].SetActive (true);
			Object_Button_Group[1].SetActive (false);
		}

		SeedDB = a_seedDB;
		MandDB = OwlDataAssetManager.Instance.FindData("db_mand_list_rare", "group", SeedDB["item_id"]);
		
		Object_Disable_Text.gameObject.SetActive (false);
		
		Check_button_state = SetRareButtonState (a_seed_type);
		
		switch (Check_button_state) {
		case 0:
			//不需抽出功能!
			Object_Disable_Text.gameObject.SetActive (true);
			Object_Disable_Text.Text = msystem.TextLoad (553);
			Object_Button.SetActive (false);
			break;
		case 1:
			Object_Disable_Text.gameObject.SetActive (true);
			Object_Disable_Text.Text = msystem.TextLoad (415);
			// State 1 hides button group 0 even when get_rare_system_open enabled it.
			Object_Button_Group[0].SetActive (false);
			Object_Button_Group[1].SetActive (true);
			break;
		case 2:
			Object_Button.SetActive (true);
			Object_Button_BG.SetSprite ("UI_Btn_disable");
			break;
		case 3:
			Object_Button.SetActive (true);
			Object_Button_BG.SetSprite ("UI_Btn_disable");
			break;
		case 4:
			Object_Disable_Text.gameObject.SetActive (true);
			Object_Disable_Text.Text = msystem.TextLoad (554);
			Object_Button.SetActive (false);
			break;
		case 5:
			Object_Button.SetActive (true);
			Object_Button_BG.SetSprite ("UI_Btn_normal");
			break;
		}
	}
	
	/// <summary>
	/// Checks run in a fixed order, and the first match wins. Seed type "1" gives 0, and a
	/// rare_count of "0" gives 1. Any nonzero mid_N not yet mastered gives 2. Too few normal
	/// mandrakes gives 3. No unowned rare gives 4. Otherwise the state is 5.
	/// </summary>
	private int SetRareButtonState (string seedtype){
		
		if(seedtype == "1"){
			return 0;
		}
		
		if(SeedDB["rare_count"] == "0"){
			return 1;
		}
		
		for(var i = 1;i <= 3;i++){
			var tmpMid = SeedDB[string.Format("mid_{0}",(i))].ToInt();
			if(tmpMid != 0){
				if(false == msystem.GetMandMasterCheck(tmpMid))
				{
					return 2;
				}
			}
		}

		// Example: with rare_count 5 and nonzero mids owning 3 and 1 normal mandrakes, the total
		// is 4 < 5, so the state is 3.
		if(GetCheckMandrakeCount() < SeedDB["rare_count"].ToInt()){
			return 3;
		}
		
		if(GetRareMandrakeId() == "0"){
			return 4;
		}
		
		return 5;
		
	}
	
	/// <summary>
	/// Sums type-0 counts for mid_1 to mid_3, skipping zero ids.
	/// </summary>
	private int GetCheckMandrakeCount () {
		var tmp_count = 0;
		for(var i = 1; i <= 3; i++){
			var tmpMid = SeedDB[string.Format("mid_{0}",(i))].ToInt();
			if(tmpMid != 0){
				tmp_count += msystem.GetMandCount(0,tmpMid);
			}
		}
		return tmp_count;
	}

	/// <summary>
	/// States 0, 1 and 4 do nothing here; 2 and 3 only show a message.
	/// </summary>
	private void GetRareMandrake () {
		/*
		 * 0 - 不抽出
		 * 1 - 太少
		 * 2 - 餘額不足
		 * 3 - 需要key不足
		 * 4 - 無新的超珍 但給錢
		 5 - Button 
		 */

		switch (Check_button_state) {
		case 2:
			GameObject.Find ("mainControl").GetComponent<Main_Control> ().ViewMsg (msystem.TextLoad (551),msystem.TextLoad (3),0,string.Empty);
			break;
		case 3:
			GameObject.Find ("mainControl").GetComponent<Main_Control> ().ViewMsg (string.Format (msystem.TextLoad (552), SeedDB["rare_count"], GetCheckMandrakeCount () ),msystem.TextLoad (3),0,string.Empty);
			break;
		case 5:
			List<string> setPriceList = new List<string> ();
			setPriceList.Add("2");
			setPriceList.Add(msystem.SettingLoad("get_rare_system_price"));
			// The dialog calls back by method name on this gameObject, so renaming
			// ConfirmGetRareMandrake or CancelGetRareMandrake breaks the purchase flow.
			GameObject.Find ("mainControl").GetComponent<Main_Control> ().ConfirmMoney (setPriceList, msystem.TextLoad (413),msystem.TextLoad (3),gameObject, "ConfirmGetRareMandrake", "CancelGetRareMandrake");
			break;
		}
	}
	
	private void CancelGetRareMandrake () {
		Debug.Log ("Canceled.");
	}
	
	/// <summary>
	/// Returns the id of the first rare entry with a type-1 count of zero, or "0" when all are
	/// owned.
	/// </summary>
	private string GetRareMandrakeId () {
		for (var i = 0; i < MandDB.Count; i++) {
			if(msystem.GetMandCount(1,MandDB[i]["id"].ToInt()) == 0){
				return MandDB[i]["id"];
			}
		}
		return "0";
	}

	private void ConfirmGetRareMandrake (List<string> setPriceList) {
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		var str_rare_id = GetRareMandrakeId();
		Debug.Log ("GetRareMandrake " + str_rare_id);
		string url = Memory.Instance.serverUrl + "/ajax_IncMandrakeForCurrency.aspx";
		
		var userkey = Memory.Instance.userkey;
		var uuid = Memory.Instance.uuid;
		var mandrake_type = "1";
		var mandrake_table_key = msystem.GetMandrakeTableKey(1,str_rare_id.ToInt());
		var mandrake_id = str_rare_id;
		var use_money = "0";
		// setPriceList[1] is the get_rare_system_price setting added in GetRareMandrake; money is
		// sent as "0", so only stars are spent.
		var use_star = setPriceList[1];
		var current_money = msystem.LoadUserData()[1].ToString();
		var current_star = msystem.LoadUserData()[2].ToString();
		
		Dictionary<string, string> vars = new Dictionary<string, string>();
		vars.Add("user_key",userkey);
		vars.Add("uuid",uuid);
		vars.Add("mandrake_type",mandrake_type);
		vars.Add("mandrake_table_key",mandrake_table_key);
		vars.Add("mandrake_id",mandrake_id);
		vars.Add("use_money",use_money);
		vars.Add("use_star",use_star);
		vars.Add("current_money",current_money);
		vars.Add("current_star",current_star);
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<IncMandrakeCurrencyResult>(url, vars, this.GetMandrakeBBOPKI, this.Fail_Connect);
	}

	private void Fail_Connect(int result, string message)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3),0,string.Empty);
	}
	
	private void GetMandrakeBBOPKI(IncMandrakeCurrencyResult result)
	{
		// On success, queues a new-find notice, records one rare mandrake, and updates stars and
		// the top bar before closing the pot window. Any other result takes the same path as a
		// connection failure.
		if (result.result == (int)GlobalConsts.ErrorNumber.Success) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			
			Dictionary<string, int> new_info = new Dictionary<string, int> ();
			new_info.Add ("mand_type", 1);
			new_info.Add ("mand_id", result.mandrake_id);
			new_info.Add ("info_type", 0);
			GameObject.Find ("mainControl").GetComponent<Main_Control> ().CheckNewFind.Push (new_info);
			
			msystem.SaveMandrakeCount (1, result.mandrake_id, 1);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star,result.use_star,false);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
			
			GetComponent<Garden_Pot_info>().CloseWin();
		} else {
			Fail_Connect(0,"error");
		}
	}
}
