/*
 * Runs the title-screen login and startup download chain, which ends by loading either the
 * tutorial scene or the main scene. Click_GameStart either shows a nickname panel so an account
 * can be created, or goes straight to the block check. Account creation (GetNewUUID) and login
 * (LoadDataFacebook) both store uuid, user key and service key in Memory.Instance and through
 * msystem.SaveUUID, then join CheckBlockUser. From there each success callback starts the next
 * request: block check, user properties, user data (skipped for a new account), flowers, treasure
 * hunts, collection quests, cooldowns, then GameStart. Every failure branch shows an alert and
 * sends CancelGameStart to the attached PlayMakerFSM.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using Syderex.CodeExtensions;
using System.Text;

public class title_gamestart : MonoBehaviour {
	/// <summary>
	/// Prefab that Click_GameStart instantiates when no saved UUID exists; the spawned copy's FSM
	/// receives "show_win".
	/// </summary>
	public	GameObject	nicknamePanel;

	/// <summary>
	/// Holds the nicknamePanel instance created by Click_GameStart.
	/// </summary>
	private	GameObject	getnicknamePanel;
	/// <summary>
	/// Read from script_bridge_Push in SetUserProperties and sent to the server as PushToken.
	/// </summary>
	private	string		PushToken;
	/// <summary>
	/// Set by CheckCooltimeID to true when no cooldown exists for Memory.Instance.pot_id[1].
	/// GameStart then loads "3_tutorial" instead of "4_main".
	/// </summary>
	private	bool		firsttuto;
	/// <summary>
	/// Panel handed to LoadDataFacebook; CheckBlockUser destroys it when it is set.
	/// </summary>
	private	GameObject	Get_login_Panel;
	/// <summary>
	/// Set only after SaveNewUUID succeeds. It makes GetUserData skip LoadServerData, because the
	/// new account's user_data has already been applied by SettingUserData.
	/// </summary>
	private	bool		creatuser;

	/// <summary>
	/// Progress display used at nearly every step of the chain; ShowDownloadData's first argument
	/// rises from 1 to 9 as the downloads advance.
	/// </summary>
	private title_main		t_main;

	//	============================================

	// Use this for initialization
	void Start () {
		// If title_main is missing from this GameObject, t_main stays null and the first progress
		// call in the chain throws.
		t_main = GetComponent<title_main>();
	}

	public void Click_GameStart(){
		// Plays sound effect 2 from the "soundControl" object before branching.
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		// With no saved UUID, the account must be created first through the nickname panel, which
		// later leads to GetNewUUID. Otherwise the saved credentials go straight to the block
		// check.
		if(!msystem.CheckUUID()){
			getnicknamePanel = Instantiate(nicknamePanel, new Vector3(0f, 0f, 50f), Quaternion.identity) as GameObject;
			getnicknamePanel.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");				
		}else{
			CheckBlockUser();			
		}
	}

	//	=====================================================================================

	public void GetNewUUID(int a_type, Dictionary<string, string> a_dic = null){
		// "GameStart" is sent before the request. Every failure path afterwards sends
		// "CancelGameStart".
		gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("GameStart");
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

		var url = Memory.Instance.serverUrl + "/ajax_CreateAccount.aspx";
		var sendParams = new Dictionary<string, string>();
		// a_type picks the request fields. 0 sends only type. 1 needs fb_email and fb_token in
		// a_dic, and 2 needs id, Password, Question and Answer; a null or incomplete a_dic throws
		// for those two. Any other value sends no type field.
		switch (a_type)
		{
			case 0: //Guest login
				sendParams.Add("type", "0"); break;
			case 1: //Facebook login
				Memory.Instance.Account = (int)MainMenu.Login.FACEBOOK;
				sendParams.Add("type", "1");
				sendParams.Add("id", a_dic["fb_email"]);
				sendParams.Add("token", a_dic["fb_token"]);
				break;
			
			case 2:	//Account login
				Memory.Instance.Account = (int)MainMenu.Login.UUID;
				sendParams.Add("type", "2");
				sendParams.Add("id", a_dic["id"]);						
				sendParams.Add("Password", a_dic["Password"]);
				sendParams.Add("Question", a_dic["Question"]);
				sendParams.Add("Answer", a_dic["Answer"]);
				// Kept for type 2 only; the failure callbacks below reset it to null.
				Memory.Instance.userid = a_dic["id"];
				break;
		}

		// The nick field is optional for every type. It is URL-escaped as UTF-8, so non-ASCII
		// characters become %XX sequences of their UTF-8 bytes.
		if(a_dic != null && a_dic.ContainsKey("nick") && !string.IsNullOrEmpty(a_dic["nick"]))
		{
			sendParams.Add("nick", UnityEngine.WWW.EscapeURL(a_dic["nick"], Encoding.UTF8));
		}
		// A parsed CreateAccountResult goes to SaveNewUUID; a request failure goes to
		// Fail_CreateAccount with a code and message.
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<CreateAccountResult>(url, sendParams,
		                                SaveNewUUID, Fail_CreateAccount);
	}

	void Fail_CreateAccount(int result, string message)
	{
		// Drops any id stored for a type 2 request, so it is not carried into a later attempt.
		Memory.Instance.userid = null;
		gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("CancelGameStart");
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
	}

	//data receive NEW UUID 
	void SaveNewUUID(CreateAccountResult getuuid)
	{
		if (getuuid.result == (int)GlobalConsts.ErrorNumber.Success) //정상적으로 UUID 발급 완료
		{
			// Credentials are kept in memory and also passed to msystem.SaveUUID. The service key
			// comes from service_serial here, but from service_key in the login callbacks.
			Memory.Instance.uuid = getuuid.uuid;
			Memory.Instance.userkey = getuuid.key.ToString();
			Memory.Instance.svkey = getuuid.service_serial.ToString();
			
			msystem.SaveUUID(Memory.Instance.uuid, Memory.Instance.userkey, Memory.Instance.svkey);

			var data = new XmlDocument();
			// Wrapping user_data in one content element gives the fragment the single root that
			// LoadXml needs. SettingUserData's descendant XPath queries such as //udata still find
			// the inner nodes.
			data.LoadXml(string.Format("<content>{0}</content>", getuuid.user_data));
			SettingUserData(data);

			// Must be set before CheckBlockUser, because GetUserData reads it later in the chain
			// to choose its next step.
			creatuser = true;
			CheckBlockUser();
		}
		else if (getuuid.result == (int)GlobalConsts.ErrorNumber.Duplicated_Nick_Name)
		{
			// Each non-success branch clears userid, cancels the FSM start and shows its own alert
			// text. The branches cover a duplicate nickname, result code 500, and any other code.
			Memory.Instance.userid = null;
			gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("CancelGameStart");
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(173), msystem.TextLoad(3), 0, string.Empty);
		}
		else if (getuuid.result == 500)
		{
			Memory.Instance.userid = null;
			gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("CancelGameStart");
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(210), msystem.TextLoad(3), 0, string.Empty);
		}
		else
		{
			Memory.Instance.userid = null;
			gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("CancelGameStart");
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(211), msystem.TextLoad(3), 0, string.Empty);
		}
		// Runs after every branch, so the loading overlay also closes on success. By then the
		// block check is already showing its own progress display.
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
	}
	
	//	=====================================================================================
	//	Server Load Data
	//	=====================================================================================
	public void LoadDataFacebook(string fb_email, string fb_token, int type, GameObject loginPanel){
		// Stored before the request. Server-side failures in the result callbacks reset it to an
		// empty string; LoginFaile leaves it unchanged.
		Memory.Instance.userid = fb_email;
		// A null panel leaves any previously stored panel in place.
		if(loginPanel != null){
			Get_login_Panel = loginPanel;
		}
		gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("GameStart");
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		
		var url = Memory.Instance.serverUrl + "/ajax_AccountLogin.aspx";
		var sendParams = new Dictionary<string, string>();
		// Type 1 sends the token unchanged and answers to LoadFacebookUUID. Type 2 treats fb_token
		// as a password, passes it through scr_PasswordEnc.GetEncPassword, and answers to
		// LoadOwloginUUID. Other values send no request.
		if(type == 1){
			sendParams.Add("type", "1");
			sendParams.Add("id", fb_email);
			sendParams.Add("token", fb_token);

			UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AccountLoginResult>(url, sendParams,
			                                LoadFacebookUUID, LoginFaile);
		}else if(type == 2){
			sendParams.Add("type", "2");
			sendParams.Add("id", fb_email);
			sendParams.Add("Password", scr_PasswordEnc.GetEncPassword(fb_token));
			
			UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AccountLoginResult>(url, sendParams,
			                                LoadOwloginUUID, LoginFaile);
		}		
	}
	
	void LoadFacebookUUID(AccountLoginResult getuuid)
	{
		// Closed before branching, so the overlay is hidden whatever the result is.
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		//data receive UUID
		if (getuuid.result == (int)GlobalConsts.ErrorNumber.Success) //정상적으로 UUID 발급 완료
		{
			// The account kind is recorded only on success, followed by the same credential
			// storage that SaveNewUUID uses.
			Memory.Instance.Account = (int)MainMenu.Login.FACEBOOK;
			
			Memory.Instance.uuid = getuuid.uuid;
			Memory.Instance.userkey = getuuid.key.ToString();
			Memory.Instance.svkey = getuuid.service_key.ToString();
			
			msystem.SaveUUID(Memory.Instance.uuid, Memory.Instance.userkey, Memory.Instance.svkey);
			
			CheckBlockUser();			
		}
		else {
			Memory.Instance.userid = string.Empty;
			gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("CancelGameStart");
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(23), msystem.TextLoad(3), 0, string.Empty);
		}
	}

	/// <summary>
	/// Handles request failures for both login kinds. Unlike the server-side failure branches, it
	/// leaves Memory.Instance.userid as set.
	/// </summary>
	void LoginFaile(int result, string msg)
	{
		gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("CancelGameStart");
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);		
	}

	void LoadOwloginUUID(AccountLoginResult getuuid)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		//data receive UUID
		if (getuuid.result == (int)GlobalConsts.ErrorNumber.Success) //정상적으로 UUID 발급 완료
		{
			// Matches LoadFacebookUUID, except that the account is recorded as a UUID login and an
			// unknown id gets a separate alert.
			Memory.Instance.Account = (int)MainMenu.Login.UUID;
			
			Memory.Instance.uuid = getuuid.uuid;
			Memory.Instance.userkey = getuuid.key.ToString();
			Memory.Instance.svkey = getuuid.service_key.ToString();
			
			msystem.SaveUUID(Memory.Instance.uuid, Memory.Instance.userkey, Memory.Instance.svkey);
			
			CheckBlockUser();			
		}
		else if(getuuid.result == (int)GlobalConsts.ErrorNumber.NotExistAccountFromID){
			Memory.Instance.userid = string.Empty;
			gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("CancelGameStart");
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(24), msystem.TextLoad(3), 0, string.Empty);
		}
		else {
			Memory.Instance.userid = string.Empty;
			gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("CancelGameStart");
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(25), msystem.TextLoad(3), 0, string.Empty);
		}
	}	
	
	//	===================================================	CHECK USER
	//	Load user block state (ALL OK Server Load)
	//	===================================================
	void CheckBlockUser(){
		// Sent here as well because Click_GameStart reaches this step directly, without passing
		// through GetNewUUID or LoadDataFacebook.
		gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("GameStart");
		
		// The login panel is destroyed once the chain moves on to the server data downloads.
		if(Get_login_Panel != null){
			Destroy(Get_login_Panel);
		}
		
		// Progress step 1 of the download chain; LoadCooltimeData reaches step 9.
		t_main.ShowDownloadData(1, 9, 21);
		
		var url = Memory.Instance.serverUrl + "/ajax_CheckValidate.aspx";		
		var sendParams = new Dictionary<string, string>();
		sendParams.Add("uuid", Memory.Instance.uuid);
		sendParams.Add("user_key", Memory.Instance.userkey);

		// Request_None_Data returns only a result code and a message, both to ResultBlockUser; no
		// separate failure callback is given.
		UnDisposableObjectsManager.m_HttpRequester.Request_None_Data(url, sendParams, ResultBlockUser);
	}

	void ResultBlockUser(int result, string message) {
		// Only code 201 stops the chain. It shows an alert in mode 2 with the "block_alert_link"
		// setting, and every other code continues to SetUserProperties.
		if(result == 201){
			t_main.HideDownloadData();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(18), msystem.TextLoad(19), 2, msystem.SettingLoad("block_alert_link"));
			gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("CancelGameStart");						
		} else {
			// If TitlePanel exists and its client version label is visible, the label and its
			// shadow are hidden. A missing TitlePanel just skips this.
			var game = GameObject.Find("TitlePanel");
			if (game != null)
			{
				if (game.GetComponent<title_main>().ClientVersionObj.gameObject.activeSelf)
				{
					game.GetComponent<title_main>().ClientVersionObj.gameObject.SetActive(false);
					game.GetComponent<title_main>().ClientVersionObj_Shadow.gameObject.SetActive(false);
				}
			}
			
			SetUserProperties();
		}
	}
	
	void SetUserProperties(){
		t_main.ShowDownloadData(2, 9, 21);
		
		var url = Memory.Instance.serverUrl + "/ajax_GetUserProperties_v2.aspx";
		var sendParams = new Dictionary<string, string>();
		sendParams.Add("uuid", Memory.Instance.uuid);
		sendParams.Add("user_key", Memory.Instance.userkey);
		// Contents version, build number, push token and DeviceType "1" are sent along with the
		// credentials.
		sendParams.Add("ContentsVersion", VersionInfo.ContentsVersion);
		sendParams.Add("BuildNo", VersionInfo.BuildNumber.ToString());
		
		PushToken = script_bridge_Push.GetPushToken();
		sendParams.Add("PushToken", PushToken );
		sendParams.Add("DeviceType", "1");
		
		// The form requests use the HttpRequester on this GameObject, whereas the structured
		// requests go through UnDisposableObjectsManager.m_HttpRequester.
		GetComponent<HttpRequester>().Request_Form(url, sendParams, GetUserData, Fail_GetUserProperties);
	}
	
	void Fail_GetUserProperties() {
		t_main.HideDownloadData();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
		gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("CancelGameStart");
	}
	
	void GetUserData(XmlDocument xmldata){
		t_main.ShowDownloadData(3, 9, 21);
		
		// Each value comes from the first node that matches a descendant XPath. If a node is
		// missing, Item(0) returns null and InnerText throws.
		Memory.Instance.DDayCount = xmldata.SelectNodes("//consecutive_play_day").Item(0).InnerText.ToInt();			//day count
		Memory.Instance.DRewardRecv = xmldata.SelectNodes("//daily_reward_recv_today").Item(0).InnerText.ToInt();	// daily reward check
		// Converts seconds left into a local clock time; 3600 received at 10:00 gives 11:00.
		Memory.Instance.DRestTime = System.DateTime.Now.AddSeconds(xmldata.SelectNodes("//left_next_day_per_second").Item(0).InnerText.ToDouble()); // daily reward time
		Memory.Instance.user_badge_id = xmldata.SelectNodes("//badge_id").Item(0).InnerText;	//badge
		Memory.Instance.user_nick = xmldata.SelectNodes("//nickname").Item(0).InnerText;	//nick
		Memory.Instance.user_comment = xmldata.SelectNodes("//comment").Item(0).InnerText;	//comment
		Memory.Instance.user_cntmandrake = xmldata.SelectNodes("//cntmandrake").Item(0).InnerText; //mandrake count
		Memory.Instance.user_cntillust = xmldata.SelectNodes("//cntillust").Item(0).InnerText; //book count
		Memory.Instance.user_avataid = xmldata.SelectNodes("//avata").Item(0).InnerText; //Avata Image
		Memory.Instance.user_illustid = xmldata.SelectNodes("//avataillust").Item(0).InnerText; //Cover Image		
		// Replaces an avatar id of "0" with "1", so "0" is never kept.
		if(Memory.Instance.user_avataid == "0")	Memory.Instance.user_avataid = "1";
		// A new account already has its user data from SaveNewUUID, so it goes straight to the
		// flower download.
		if(creatuser){
			GetFlowerData();
		}else{
			LoadServerData();
		}
	}

	//	=================================================================	SERVER USER DATA
	//	Load User data (All OK Server Load)
	//	=================================================================
	void LoadServerData() {
		// Progress step 4; only existing accounts reach this step.
		t_main.ShowDownloadData(4, 9, 21);

		var url = Memory.Instance.serverUrl + "/ajax_GetUserData_v3.aspx";
		var sendParams = new Dictionary<string, string>();
		sendParams.Add("user_key", Memory.Instance.userkey);
		sendParams.Add("uuid", Memory.Instance.uuid);

		// The XML reply goes to LoadUdata and a failure goes to Fail_GetUserData.
		GetComponent<HttpRequester>().Request_Form(url, sendParams, LoadUdata, Fail_GetUserData);
	}
	//	==============================================
	//	Fail Connect  Load User Data (Error Text View)
	//	==============================================
	void Fail_GetUserData() {
		t_main.HideDownloadData();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
		gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("CancelGameStart");
	}
	/// <summary>
	/// Adapts the two-argument failure signature of the structured requests; the code and error
	/// text are ignored.
	/// </summary>
	void Fail_Connect(int result, string error) {
		Fail_GetUserData();
	}
	//	========================================================	
	//	Load User data (All OK Server Load)
	//	========================================================
	void LoadUdata(XmlDocument xmldata) {
		// User data is stored before the flower download starts.
		SettingUserData(xmldata);
		GetFlowerData();
	}
	//	Save User Data
	void SettingUserData(XmlDocument xmldata) {
		// The nine queries map by index to the Memory fields below. Indexes 0, 3, 7 and 8 are kept
		// as raw strings, and the other five are parsed with DataSlotList.Parse.
		string[] udataNodeList = {"//udata", "//ubookn", "//ubookr", "//uillust", "//useed", "//ututorial", "//umaterial", "//ubook_c", "//explore"};
		
		Memory.Instance.LoadUserData = xmldata.SelectNodes(udataNodeList[0]).Item(0).InnerText;
		Memory.Instance.LoadBookDataNormal = DataSlotList.Parse(xmldata.SelectNodes(udataNodeList[1]).Item(0).InnerText);
		Memory.Instance.LoadBookDataRare = DataSlotList.Parse(xmldata.SelectNodes(udataNodeList[2]).Item(0).InnerText);
		Memory.Instance.LoadIllustData = xmldata.SelectNodes(udataNodeList[3]).Item(0).InnerText;
		Memory.Instance.LoadShopItem = DataSlotList.Parse(xmldata.SelectNodes(udataNodeList[4]).Item(0).InnerText);
		Memory.Instance.LoadTutoData = DataSlotList.Parse(xmldata.SelectNodes(udataNodeList[5]).Item(0).InnerText);
		Memory.Instance.MaterialData = DataSlotList.Parse(xmldata.SelectNodes(udataNodeList[6]).Item(0).InnerText);
		Memory.Instance.LoadMandrake3 = xmldata.SelectNodes(udataNodeList[7]).Item(0).InnerText;
		Memory.Instance.LoadTamhumData = xmldata.SelectNodes(udataNodeList[8]).Item(0).InnerText;
	}
	
	//	================================= 	FLOWER DATA	
	//	Flower Data LIST recv  (OK Server Load)
	//	Flower Load Data
	//	Getting Flower datalist, bloom and grow time datas
	//	================================= 
	void GetFlowerData() {
		t_main.ShowDownloadData(5, 9, 21);
		
		var url = Memory.Instance.serverUrl + "/ajax_GetFlowerList.aspx";
		var sendParams = new Dictionary<string, string>();
		sendParams.Add("user_key", Memory.Instance.userkey);
		sendParams.Add("uuid", Memory.Instance.uuid);
		
		// The flower list is parsed into FlowerDataList2; a failure leads to Fail_Connect.
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<FlowerDataList2>(url, sendParams,
		                                LoadFlowerData, Fail_Connect);
	}

	void LoadFlowerData(FlowerDataList2 flowerData)
	{
		t_main.ShowDownloadData(6, 9, 21);

		// Records each pod's timing through msystem.ChangeFlowerTime. An empty list records
		// nothing and moves on.
		for (int i = 0; i < flowerData.flowerDatas.Count; i++)
		{
			string podKey = flowerData.flowerDatas[i].pod_key.ToString();
			string podId = flowerData.flowerDatas[i].podid.ToString();
			int mandarkeId = flowerData.flowerDatas[i].mandrakeid;
			int mandarkeRare = flowerData.flowerDatas[i].rare;
			int seedType = flowerData.flowerDatas[i].seedtype;
			int bloomSecond = flowerData.flowerDatas[i].endtime_scalar;
			string flowerTime = flowerData.flowerDatas[i].endtime_scalar_origin.ToString();
			int leftSec = flowerData.flowerDatas[i].resttime;
			// The plant time is now minus the seconds left; resttime 120 at 12:00:00 gives
			// 11:58:00. It is passed on as a string in the current culture's DateTime format.
			System.DateTime plantTime = System.DateTime.Now.AddSeconds(leftSec * (-1));
			msystem.ChangeFlowerTime(podKey, podId, plantTime.ToString(), bloomSecond, mandarkeId, mandarkeRare, seedType, flowerTime);
		}

		// Continues the chain after every pod has been recorded.
		GetTreasureHuntList();
	}
	//	=========================================	Treasure
	//	title_remember_treasure_list
	//	=========================================
	void GetTreasureHuntList(){
		t_main.ShowDownloadData(7, 9, 21);
		
		var url = Memory.Instance.serverUrl + "/ajax_GetTreasureHuntStateList.aspx";
		var sendParams = new Dictionary<string, string>();
		sendParams.Add("uuid", Memory.Instance.uuid);
		sendParams.Add("user_key", Memory.Instance.userkey);

		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetTreasureHuntStateListResponse>(url, sendParams,
		                                GetTreasureHuntListResult, Fail_Connect);
	}
	void GetTreasureHuntListResult(GetTreasureHuntStateListResponse result){
		// The banner is cleared and the list is rebuilt on each call, so repeated loads do not
		// pile up entries.
		Memory.Instance.TreasuerEventBanner = null;
		Memory.Instance.TreasureMandrakeList = new List<Dictionary<string, string>>();
		if (result.result == (int)GlobalConsts.ErrorNumber.Success) {
			for(int i = 0; i < result.stete_list.Count ; i++){
				// The mandrake type is lowered by 3 before the lookup; type 5 is looked up as "2".
				// Two extra keys are then added to the returned dictionary.
				Dictionary<string, string> dic = msystem.GetMandrakeData((result.stete_list[i].mandrake_type - 3).ToString(), result.stete_list[i].mandrake_id.ToString());
				dic.Add("is_complete", result.stete_list[i].is_complete.ToString());
				dic.Add("slot_idx", result.stete_list[i].slot_idx.ToString());
				Memory.Instance.TreasureMandrakeList.Add(dic);
				// Any entry whose expiry is zero or negative sets the reset flag. This method
				// never clears it.
				if(result.stete_list[i].left_expire_second <= 0){
					Memory.Instance.ResetTreasureMandrake = true;
				}
			}
			GetCollectionQuestList();
		} else {			
			// A non-success result is handled like a connection failure.
			Fail_Connect(0, "error");
		}
	}	
	//	============================================= 	COLLECTION QUEST DATA
	//	=============================================
	public void GetCollectionQuestList() {

		// Progress step 8 of the download chain.
		t_main.ShowDownloadData(8, 9, 21);
		
		var url = Memory.Instance.serverUrl + "/ajax_GetCompleteCollectQuestList.aspx";
		var sendParams = new Dictionary<string, string>();
		sendParams.Add("uuid", Memory.Instance.uuid);
		sendParams.Add("user_key", Memory.Instance.userkey);

		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<CompleteCollectQuestList>(url, sendParams, SetMailList, Fail_Connect);
	}

	void SetMailList(CompleteCollectQuestList result){
		// Collection rewards are converted and stored, and the cooldown download follows without
		// any result-code check.
		Memory.Instance.LoadCollectionReward = result.ToListFromCompleteChunk();
		InstallCooltime();
	}
	
	//	================================================= 	COOL TIME
	//	================================================= 
	void InstallCooltime() {
		t_main.ShowDownloadData(8, 9, 21);
		
		var url = Memory.Instance.serverUrl + "/ajax_GetCooltimeData_v2.aspx";
		var sendParams = new Dictionary<string, string>();
		sendParams.Add("UUID", Memory.Instance.uuid);
		sendParams.Add("user_key", Memory.Instance.userkey);
		
		GetComponent<HttpRequester>().Request_Form(url, sendParams, LoadCooltimeData, Fail_GetCooltimeData);
	}
	
	void Fail_GetCooltimeData() {
		t_main.HideDownloadData();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);		
		gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("CancelGameStart");
	}
	
	void LoadCooltimeData(XmlDocument xmldata) {
		// Each row must carry the id, endtime_scalar_origin, resttime_scalar and item_id
		// attributes; a missing attribute makes GetNamedItem return null and throws.
		XmlNodeList info = xmldata.SelectNodes("//row");
		
		t_main.ShowDownloadData(9, 9, 21);
		
		for(int c=0; c<info.Count; c++){
			string ct_id = info.Item(c).Attributes.GetNamedItem("id").Value;
			string endtime = info.Item(c).Attributes.GetNamedItem("endtime_scalar_origin").Value;
			string resttime = info.Item(c).Attributes.GetNamedItem("resttime_scalar").Value;
			string itemid = info.Item(c).Attributes.GetNamedItem("item_id").Value;
			// The rest time is passed before the end time, the reverse of the order the attributes
			// are read.
			msystem.SaveCoolTimeFromServer(ct_id.ToInt(), resttime, endtime, itemid);
		}
		CheckCooltimeID();
	}
	//	Check Cooltime
	void CheckCooltimeID() {
		// The GainMoney and then the GainStar cooldown must exist before the game starts. Each
		// missing one is created through SetCoolTime, whose success re-enters this method, and the
		// progress display switches to (1, 2, 27) or (2, 2, 27).
		if(msystem.LoadCoolTime((int)GlobalConsts.CoolDownType.GainMoney) == null) {
			t_main.ShowDownloadData(1, 2, 27);
			SetCoolTime((int)GlobalConsts.CoolDownType.GainMoney);
		}else if(msystem.LoadCoolTime((int)GlobalConsts.CoolDownType.GainStar) == null) {
			t_main.ShowDownloadData(2, 2, 27);
			SetCoolTime((int)GlobalConsts.CoolDownType.GainStar);
		}else {
			// The tutorial is chosen when no cooldown exists for the second pot_id entry.
			if(msystem.LoadCoolTime(Memory.Instance.pot_id[1]) == null){
				firsttuto = true;
			}else{
				firsttuto = false;
			}
			GameStart();
		}		
	}
	//	SET CoolTime VALUES!!!
	void SetCoolTime(int set_id) {
		// A new cooldown is requested with item_id 1, zero star and money, and endtime 1.
		var url = Memory.Instance.serverUrl + "/ajax_AddNewCoolTime.aspx";
		var sendParams = new Dictionary<string, string>();
		sendParams.Add("user_key", Memory.Instance.userkey);
		sendParams.Add("uuid", Memory.Instance.uuid);
		sendParams.Add("id", set_id.ToString());
		sendParams.Add("item_id", "1");
		sendParams.Add("star", "0");
		sendParams.Add("money", "0");
		sendParams.Add("endtime", "1");

		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AddNewCoolTimeResult>(url, sendParams, SetCoolTimeAccept, Fail_Connect);
	}

	void SetCoolTimeAccept(AddNewCoolTimeResult result)
	{
		if (result.is_success)
		{
			// The server end time is stored as both rest time and end time; the check then runs
			// again to find the next missing cooldown.
			msystem.SaveCoolTimeFromServer(result.id, result.endtime.ToString(), result.endtime.ToString(), result.item_id.ToString());
			CheckCooltimeID();
		}
		else {
			// An unsuccessful result is handled like a failed cooldown download.
			Fail_GetCooltimeData();
		}
	}
	
//	=============================================	GAME START
//	Game Start (Loading Scene and Move Title)
	void GameStart() {
		// The Nend banner is removed only if the object exists and the "IGAW_DA_Use_Android"
		// setting equals "1".
		GameObject banner = GameObject.Find("NendBannerObject");
		if(banner != null && msystem.SettingLoad("IGAW_DA_Use_Android") == "1"){ //IGAW_DA_Use_Android
			banner.gameObject.GetComponent<NendController>().DestroyNendBanner();
		}
		// The progress display is hidden before the scene change begins.
		t_main.HideDownloadData();
		
		// Scenes are loaded asynchronously by name, depending on the value CheckCooltimeID set.
		if(firsttuto == true){
			Application.LoadLevelAsync("3_tutorial");
		}else if(firsttuto == false){
			Application.LoadLevelAsync("4_main");
		}
	}
}
