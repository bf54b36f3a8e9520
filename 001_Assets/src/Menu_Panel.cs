/*
 * Drives the main menu. ShowMenu shows the loading overlay, sets the badges, the coupon entry and
 * the account label from settings and from Memory.Instance.Account (0 not logged in, 1 registered,
 * 2 guest), and then asks the server for the mail count; the overlay is closed by that request's
 * callbacks. TouchedMenu dispatches on the name of the pressed button. Coupon use, guest account
 * lookup and account registration are server requests, and their callbacks close the overlay and
 * show a result message.
 */
using UnityEngine;
using Syderex;
using System;
using System.Collections.Generic;

public class Menu_Panel : MonoBehaviour {
	
	/// <summary>
	/// Holds the email from RegistFacebook until a successful SetFacebookId copies it into
	/// Memory.Instance.userid.
	/// </summary>
	private string get_userid;
	private GameObject MainCamera;
	
	void Start() {
		// Cached so that the friends button can send "screen_out" to the main camera.
		MainCamera = Camera.main.gameObject;
	}
	
	public tk2dTextMesh label_help_count;
	public tk2dTextMesh label_mail_count;
	public GameObject obj_menu_account;
	
	
	//	メニューを表示
	public void ShowMenu(){
		// The overlay stays up until a MainCheckMail callback closes it, so this method must end
		// with that request.
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		
		//	デフォルトで非表示
		label_mail_count.transform.parent.gameObject.SetActive(false);
		
		// When the setting is "0" the entry is hidden. Nothing here shows it again.
		if(msystem.SettingLoad("coupon_view_android")== "0"){
			transform.FindChild("Menu_Coupon").gameObject.SetActive(false);
		}

		// A count of 0 or less hides the badge. Otherwise the count is shown, so 3 shows "3".
		if(msystem.GetHelpCount() <= 0){
			//	do not show
			label_help_count.transform.parent.gameObject.SetActive(false);
		} else {
			label_help_count.text = msystem.GetHelpCount().ToString();
		}
		
		// Any other Account value leaves the label text unchanged.
		if(Memory.Instance.Account == 0) {
			//	not login
			obj_menu_account.transform.FindChild("Menu_Label").GetComponent<SysFontText>().Text = msystem.TextLoad(66); //アカウント
		} else if (Memory.Instance.Account == 1) {
			//	登録済み
			obj_menu_account.transform.FindChild("Menu_Label").GetComponent<SysFontText>().Text = msystem.TextLoad(216); //アカウント情報
		} else if (Memory.Instance.Account == 2){
			//	ゲスト
			obj_menu_account.transform.FindChild("Menu_Label").GetComponent<SysFontText>().Text = msystem.TextLoad(343); //ゲスト用アカウント情報
		}
		
		//	mail count
		MainCheckMail();
	}
		
	public void MainCheckMail() {
		string xml_url = Memory.Instance.serverUrl+"/ajax_GetMailCount_v2.aspx";
		Dictionary<string, string> list = new Dictionary<string, string>();
		list.Add ("uuid", Memory.Instance.uuid);
		list.Add ("user_key", Memory.Instance.userkey);
		// Both callbacks close the loading overlay opened by ShowMenu.
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<MailInfo> ( xml_url, list, CheckMailCount, Fail_MainCheckMail);
	}

	void Fail_MainCheckMail ( int result, string message ){
		label_mail_count.transform.parent.gameObject.SetActive(false);
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
	}

	//	mail count result
	void CheckMailCount (MailInfo mcount) {
			//	mailの数が0かどうか
			if(mcount.item_not_recv_count > 0){
				// The badge and notification (text 310) appear only when unreceived items exist.
				// For example, 2 shows "2".
				label_mail_count.transform.parent.gameObject.SetActive(true);
				label_mail_count.text = mcount.item_not_recv_count.ToString();
				GameObject.Find("mainControl").GetComponent<Main_Control>().Notifi(msystem.TextLoad(310), 0);
			}else {
				label_mail_count.transform.parent.gameObject.SetActive(false);
			}
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
	}
	
	/// <summary>
	/// Buttons are matched by GameObject name, so renaming one in the scene silently drops it: only
	/// the sound plays.
	/// </summary>
	public void TouchedMenu(GameObject arg_Btn){
		
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);
		sceneControl sceneControl 			= GameObject.Find ("sceneControl").GetComponent<sceneControl> ();
		assetbundleControl assetcontrol = GameObject.Find ("sceneControl").GetComponent<assetbundleControl> ();
		
		switch (arg_Btn.name) {
		
		case "Menu_Icon_1":
			GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_CollectionBook_Mand("1", null, null);
			break;
			
		case "Menu_Icon_2": 
			GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_CollectionBook_Illust(null, null);
			break;
		
		case "Menu_Icon_3": 
			GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_CollectionBook_Story("0");
			break;
			
		case "Menu_notice": 
			GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_InGameNotice ();
			break;
			
		case "Menu_mail": 
			GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_Mail_List ();
			break;
			
		case "Menu_friends" : 
			//	もろもろ破棄
			Memory.Instance.SetMenu = "menu0";
			// Windows close and the screen fades before the friend illustration bundle is set up.
			sceneControl.CloseAllWin();
			MainCamera.GetComponent<PlayMakerFSM>().Fsm.Event ("screen_out");
			assetcontrol.SetAssetBundleFriendIllust();

			GameObject mainControl = GameObject.Find("mainControl").gameObject;
			// A missing key loads 0, so tutorial 19 runs until its key is stored as nonzero.
			if((int)Storage.Load ("TUTO_ID_19", 0) == 0) {
				mainControl.GetComponent<Main_Control> ().Tutorial (19, mainControl, "GetTutorialEnd", 30);	
			}
			//	---

			break;
			
		case "Menu_account":
			// 0 opens registration and 1 only shows alert 200. 2, the guest case, fetches data
			// from the server first.
			if (Memory.Instance.Account == 0) {
				GameObject.Find ("sceneControl").GetComponent<sceneControl>().Open_RegistAccount();
			} else if (Memory.Instance.Account == 1) {
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(200),msystem.TextLoad(3), 0);
			} else if (Memory.Instance.Account == 2) {
				//	guest
				GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
				LoadDataUserQuestion();
			}
			break;
			
		case "Menu_option":
			GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_GameOption ();
			break;
            
		case "Menu_help":
			GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_GameHelp ();
			break;

		case "Menu_Lobi":
			script_bridge_Util.OpenLobi();
			
			break;
		
		case "Menu_collection_reward":
			GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_CollectionReward_Panel("1");
			break;
			
		case "Menu_Adpopcorn":
			OpenStarShop();
			break;
			
		// The input window calls back by name: UseCouponNumber receives the typed text, and
		// CancelConfirm runs on cancel.
		case "Menu_Coupon":
			//	クーポンの使用
			GameObject.Find("mainControl").GetComponent<Main_Control>().InputWin(msystem.TextLoad(296), msystem.TextLoad(297), msystem.TextLoad(3), gameObject, "UseCouponNumber", "CancelConfirm", 0);
			break;
		}
	}
	
	//	send user request to get question
	void LoadDataUserQuestion(){
		// Type "2" is sent with the user id. On success the reply's result_text is passed to the
		// change-password screen.
		string xml_url = Memory.Instance.serverUrl+"/ajax_GetQuestion.aspx";
		Dictionary<string, string> list = new Dictionary<string, string>();
		list.Add ("id", Memory.Instance.userid);
		list.Add ("type", "2");
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<SimpleResult>( 
		                                xml_url, list
		                                , GetQuestion_Complete
		                                , Fail_Connect
		                                );
	}
	
	//	show question url
	void GetQuestion_Complete( SimpleResult result ){
		if(result.is_success){
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_ChangePass(result.result_text);
		}else{
			// Fail_Connect ignores its arguments, so a server refusal shows the same alert as a
			// network failure.
			Fail_Connect(0, "error");
		}
	}
	
	void CancelConfirm() {

	}
	
	void UseCouponNumber(string a_coupon_key) {

		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

		string xml_url = Memory.Instance.serverUrl+"/ajax_AcquireCouponReward.aspx";
		Dictionary<string, string> list = new Dictionary<string, string>();
		list.Add ("uuid", Memory.Instance.uuid);
		list.Add ("user_key", Memory.Instance.userkey);
		// The typed text is sent unchanged as the coupon serial.
		list.Add ("coupon_serial", a_coupon_key);
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AcquireCouponReward>( 
		                                xml_url, list
		                                , UseCouponResult
		                                , Fail_Connect
		                                );
	}
	
	void Fail_Connect ( int result, string error ){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0);
	}
	
	void UseCouponResult( AcquireCouponReward result ){

		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

		// Literal codes 602 to 604 sit beside named constants. Any code not listed closes the
		// overlay and shows nothing.
		switch(result.result){
		case (int)GlobalConsts.ErrorNumber.Success:
			GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().MsgBox(msystem.TextLoad(298), msystem.TextLoad(3), 0);
			
			break;
		case 602:											//	the code could not be applied
			GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(299), msystem.TextLoad(3), 0);
			break;
		case (int)GlobalConsts.ErrorNumber.COUPON_INVALID:											//	no rewards
			GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(300), msystem.TextLoad(3), 0);
			break;

		case 604:											//	Expired coupon
			GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(301), msystem.TextLoad(3), 0);
			break;

		case (int)GlobalConsts.ErrorNumber.COUPON_ALREADY_USED:											//	Already get
			GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(302), msystem.TextLoad(3), 0);
			break;

		case 603:											//	no rewards
			GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(303), msystem.TextLoad(3), 0);
			break;
		}
	}
	
	void OpenStarShop() {
		OpenAdPopcorn();
	}
	
	void CloseFreeStarShop() {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (1);
		GetComponent<PlayMakerFSM>().Fsm.Event ("close_FreeStarShop");
	}
	
	void OpenAdPopcorn() {
		Debug.Log("OpenAdPopcorn");

		// The offerwall opens only when "adpopcorn_view" is exactly "1". Otherwise alert 309 is
		// shown.
		if(msystem.SettingLoad("adpopcorn_view")== "1") {
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adpopcorn.openOfferwall();	 
		} else{
			GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(309), msystem.TextLoad(3), 0);
		}
	}
	
	//	facebook regist post result
	public void RegistFacebook(string facebook_email, string facebook_token) {
		//	set user data
		get_userid = facebook_email;
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		
		string xml_url = Memory.Instance.serverUrl+"/ajax_RegistAccount.aspx";
		Dictionary<string, string> list = new Dictionary<string, string>();
		list.Add ("id", facebook_email);
		list.Add ("type", "1");
		list.Add ("uuid", Memory.Instance.uuid);
		list.Add ("user_key", Memory.Instance.userkey);
		list.Add ("token", facebook_token);
		// Registration sends type "1" with the email and token. The callback gets only a result
		// code and message.
		UnDisposableObjectsManager.m_HttpRequester.Request_None_Data (xml_url, list, SetFacebookId );
		
	}

	//	post result
	void SetFacebookId (int result, string message){

		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		// On success the account becomes registered (1), and ShowMenu reruns to switch the account
		// label; this also shows the overlay again and refetches mail. Code 500 shows alert 210,
		// and any other code shows 211.
		if(result == (int)GlobalConsts.ErrorNumber.Success){
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(217), msystem.TextLoad(3), 0);
			
			//	fix to account
			Memory.Instance.userid = get_userid;
			Memory.Instance.Account = 1;
			ShowMenu();
		}else if(result == 500){
			//	info ng? really?
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(210), msystem.TextLoad(3), 0);
			
		}else {
			//	ng
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(211), msystem.TextLoad(3), 0);
		}
	}
	
}
