/*
 * Runs the options window: ShowConfig fills the version label and sets every control from saved
 * values, and then opens the window through its PlayMakerFSM. Each sound, voice or push handler
 * flips one setting in Storage or Save, mirrors it into Memory.Instance and ends by calling
 * ResetToggle, either directly or from a callback, so the controls always show what was stored.
 * Several handlers pass this gameObject and method names as strings to Main_Control dialogs, so
 * those methods must keep their exact names. Account deletion takes three steps: a confirmation, a
 * typed four-digit code and a server request.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using Syderex;


public class Menu_Config : MonoBehaviour {
	/// <summary>
	/// Filled by ShowConfig from one format text with the client version, the contents version and
	/// Memory.Instance.svkey, passed in that order.
	/// </summary>
	public SysFontText Version_Label;	//	text to show pessage version
	public GameObject Btn_Quit;
	
	public UIToggle Toggle_SE;	//	se
	public UIToggle Toggle_PUSH;	//	push
	public UIToggle Toggle_VOICE;	//	voice
	public UIToggle Toggle_VOICE_PLAY;	//	mute voice for two set
	public UISlider Slider_BGM;	//	bgm
	
	public GameObject ButtonsFrame;
	public GameObject ButtonDelete;
	public SysFontText ButtonExitText;
	
	/// <summary>
	/// Set in DeleteAccountConfirm1 and compared in DeleteAccountConfirm2; it holds the code the
	/// user must type back.
	/// </summary>
	private string set_delete_key;				//	user's delete key

	//	-------
	//	Load and show config
	public void ShowConfig(){
		//	load version
		string useKey = msystem.TextLoad(22);
		msystem.LoadUUID();
		// LoadUUID runs first, then svkey is read; svkey is the value passed into the label.
		useKey = Memory.Instance.svkey;
		Version_Label.Text = string.Format(msystem.TextLoad(244), msystem.SettingDevLoad("Version_client"), msystem.SettingLoad("Version_contents"), useKey);		
		// Controls are synced from storage before the window opens, so stale values from an
		// earlier opening never show.
		ResetToggle();

		//	Exit Button
		ButtonExitText.Text	= msystem.TextLoad(158);
		
		// The window is opened only after all of its text and controls are set.
		base.GetComponent<PlayMakerFSM>().Fsm.Event ("show_win");
	}
	
	/// <summary>
	/// Rereads every control from its stored source. Toggle_VOICE_PLAY follows "SET_VOICE", and
	/// Toggle_VOICE follows Memory.Instance.VoicePlayState. Calling this after a declined change
	/// puts the clicked toggle back to the saved state.
	/// </summary>
	private void ResetToggle() {
		//	se
		Toggle_SE.value = Load.LoadBool("SET_SE");
		//	push
		Toggle_PUSH.value = Load.LoadBool("SET_PUSH");
		//	slider for bgm
		Slider_BGM.value = (float)Storage.Load("SET_BGM_VOLUME", 0.5f);
		//	voice
		Toggle_VOICE_PLAY.value = (bool)Storage.Load("SET_VOICE", null);
		
		//	voice 2
		Toggle_VOICE.value = Memory.Instance.VoicePlayState;
	}
	
	//	voice confirm
	void Config_VOICE_Confirm() {
		// Turning voice off takes effect at once. Only turning it on asks for confirmation (text
		// 307).
		if(Memory.Instance.VoicePlayState){
			Config_VOICE_DOWN();
		}
		else {
			GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);
			// The dialog calls back by name, so renaming Config_VOICE_DOWN or Config_VOICE_Cancel
			// breaks this flow.
			GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(307), msystem.TextLoad(10), gameObject, "Config_VOICE_DOWN", "Config_VOICE_Cancel", true, 0);
		}
	}
	
	//	cancel for voice
	void Config_VOICE_Cancel() {
		// Nothing was saved, so resetting from storage is enough to revert the toggle.
		ResetToggle();
	}

	//	voice
	void Config_VOICE_DOWN() {

		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);

		// Flips the state in both places: the persistent "VOICE_PLAY_STATE" key and the in-memory
		// copy that ResetToggle reads.
		if(Memory.Instance.VoicePlayState == false){
			Storage.Save("VOICE_PLAY_STATE", true);
			Memory.Instance.VoicePlayState = true;
		}
		else {
			Storage.Save("VOICE_PLAY_STATE", false);
			Memory.Instance.VoicePlayState = false;
		}
		ResetToggle();
	}
	
	//	voice 2
	void Config_VOICE(){
		Debug.Log("Config_Voice()");
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);
		
		// "SET_VOICE" is separate from VoicePlayState. It only switches VolumeVOICE between 1 and
		// 0.
		if((bool)Storage.Load("SET_VOICE", null) == false){ 
			Storage.Save ("SET_VOICE", true);
			Memory.Instance.VolumeVOICE = 1f;
		}
		else {
			Storage.Save ("SET_VOICE", false);
			Memory.Instance.VolumeVOICE = 0f;
		}
		
		ResetToggle();
	}
	
	//	bgm volume
	public void Config_BGM_Volume() {
		//	0 casuse stop this sound, so that will lower then default
		if(Slider_BGM.value <= 0.0001f){
			// For example, a slider at 0 stores 0.0001 and a slider at 0.3 stores 0.3. The clamped
			// value is the one saved, so the slider reopens at 0.0001 rather than 0.
			Memory.Instance.VolumeBGM = 0.0001f;
		}
		else {
			Memory.Instance.VolumeBGM = Slider_BGM.value;
		}
		Storage.Save("SET_BGM_VOLUME", Memory.Instance.VolumeBGM);
		// The new volume is applied at once to the main BGM channel.
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().SetVolume(Memory.Instance.MainBGM_Chanel, Memory.Instance.VolumeBGM, 0f);
	}
	
	//	bgm
	void Config_BGM(){
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);
		// Turning BGM on sets volume 1 and restarts the track by MainBGM_Play_ID. Turning it off
		// sets volume 0 on the channel without stopping playback. Neither path writes
		// "SET_BGM_VOLUME", so the slider keeps its own stored value.
		if(Load.LoadBool("SET_BGM") == false){
			Save.SaveBool ("SET_BGM", true);
			Memory.Instance.VolumeBGM = 1;
			//	restart bgm
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_Main(Memory.Instance.MainBGM_Play_ID);
		}
		else {
			Save.SaveBool ("SET_BGM", false);
			Memory.Instance.VolumeBGM = 0;
			//	just stop bgm
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().SetVolume(Memory.Instance.MainBGM_Chanel, Memory.Instance.VolumeBGM, 0f);
		}
		ResetToggle();
	}
	
	//	se
	void Config_SE(){
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);
		// Same flip pattern as BGM: "SET_SE" and VolumeSE move together between 1 and 0.
		if(Load.LoadBool("SET_SE") == false){ 
			Save.SaveBool ("SET_SE", true);
			Memory.Instance.VolumeSE = 1;
		}
		else {
			Save.SaveBool ("SET_SE", false);
			Memory.Instance.VolumeSE = 0;
		}
		ResetToggle();
	}

	//	push
	void Config_PUSH(){
		// The local push flag is not changed here. The server is asked first, and the flag flips
		// only in SetPushOption.
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);

		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

		string xml_url = Memory.Instance.serverUrl + "/ajax_SetOption.aspx";
		Dictionary<string, string> list = new Dictionary<string, string>();
		list.Add ("SenderUUID", Memory.Instance.uuid);
		list.Add ("user_key", Memory.Instance.userkey);
		// The requested value is the opposite of the saved flag. For example, a saved false sends
		// "Enable".
		if(Load.LoadBool("SET_PUSH") == false){
			list.Add ("Push", "Enable");
		}
		else {
			list.Add ("Push", "Disable");
		}
		// The loading overlay shown above is closed by whichever of the two callbacks runs.
		GetComponent<HttpRequester>().Request_Form (xml_url, list, SetPushOption, errorHandle);
	}

	private void errorHandle (){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert( msystem.TextLoad(161),msystem.TextLoad(3), 0);
		// The saved push flag was never changed, so this returns the toggle to its previous
		// position.
		ResetToggle();
	}

	// push机能
	private void SetPushOption (XmlDocument xmldata){
		// The reply document is not read. Reaching this callback flips "SET_PUSH" based on its
		// current value, which assumes the flag did not change while the request was in flight.
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		if(Load.LoadBool("SET_PUSH") == false){ 
			Save.SaveBool ("SET_PUSH", true);
			// The push service setting is kept in line with the saved flag.
			LiveOpsControl.SetLiveOpsPushEnable(true);
		}
		else {
			Save.SaveBool ("SET_PUSH", false);
			LiveOpsControl.SetLiveOpsPushEnable(false);
		}
		ResetToggle();
	}
	
	void ContectUS(){
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);
		// The "question_send_type" setting picks an email screen or an in-app web page. Any other
		// value does nothing.
		if(msystem.SettingLoad ("question_send_type") == "email"){
			GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_SendEmail ();
		} else if (msystem.SettingLoad ("question_send_type") == "url") {

			// The configured URL is a format string, and svkey fills its {0}.
			string questionURL = string.Format(msystem.SettingLoad("question_send_url"), Memory.Instance.svkey);

			string appVer = string.Format("{0} [{1}]", msystem.SettingDevLoad("Version_client"), msystem.SettingLoad("Version_contents"));
			script_bridge_DeviceInfo.DeviceInfo deviceInfo = script_bridge_DeviceInfo.GetDeviceInfo();
			string deviceVer = string.Empty;
			string URL = questionURL;
			// Without device info the bare URL is opened. With it, the query carries user_num,
			// device_ver and app_ver, each escaped. For example, OS "Android", version "9" and
			// model "X1" give "Android 9 / X1".
			if(deviceInfo != null) {
				deviceVer = string.Format("{0} {2} / {1}", deviceInfo.m_OS, deviceInfo.m_Model, deviceInfo.m_Version);
				URL = string.Format("{0}?user_num={1}&device_ver={2}&app_ver={3}", questionURL, WWW.EscapeURL(Memory.Instance.svkey), WWW.EscapeURL(deviceVer), WWW.EscapeURL(appVer));
			}

			var p = new Rect(0f, 100f, 0f, 0f); 
			WebViewer.Create(URL, p);

		}
	}
	
	//	close
	void CloseWin() {
		// Closing plays sound 1; the other buttons here play sound 2.
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (1);
		GetComponent<PlayMakerFSM>().Fsm.Event ("close_win");
	}
	
	void ResetBackbutton(){
		Memory.Instance.BackButton = false;
	}

	//	back to title
	void OnExitButtonClicked() {
		GoToExit ();
	}
	
	//	exit game
	private void GoToExit() {
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		// The FSM event does the exit work. The loading overlay is shown before it fires.
		GetComponent<PlayMakerFSM>().Fsm.Event("exit_game");
	}
	

	
	//	background function
	private void GoToTitle() {
		//	unload from current used assetbundle
		GameObject.Find("sceneControl").GetComponent<assetbundleControl>().DestroyAssetBundle();
		
		//	loading now
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();	
		
		//	remove data
		Memory.Instance.userid = null;
		Memory.Instance.userkey = null;
		Memory.Instance.user_nick = null;
		Memory.Instance.Account = (int)MainMenu.Login.NONE;
		
		// The title scene is loaded only after the asset bundle is released and the login fields
		// are cleared, so it starts logged out.
		Application.LoadLevelAsync("1_update");
	}
	
	void ConfirmDownloadFullVoice(){
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);
		// A confirmation is shown first, and DownloadFullVoice runs only if the user accepts.
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(308), msystem.TextLoad(10), gameObject, "DownloadFullVoice", "ConfrimCancel", true, 0);
	}

	void ReDownloadAsset(){
		//	DownloadAssetを強制的に走らします
		Save.SaveBool ("ReDownloadAssetForce", true);
		GoToTitle ();
	}

	void DownloadFullVoice(){
		// The flag is saved before the scene reload in GoToTitle so that it survives the reload.
		Storage.Save ("VOICE_FILE_FULL_DOWN", true);
		GoToTitle ();
	}
	
	//	退会conf
	void DeleteAccount(){
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);
		// This is the first of three steps: confirm, type the code (DeleteAccountConfirm1), then
		// send the request (DeleteAccountConfirm2).
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(252), msystem.TextLoad(10), gameObject, "DeleteAccountConfirm1", "ConfrimCancel", true, 0);
	}
	
	void ConfrimCancel(){
		Debug.Log("ConfrimCancel");
	}
	
	void DeleteAccountConfirm1(){
		// Range's integer upper bound is exclusive, so the code is always 1000 to 9999. For
		// example, "4821".
		set_delete_key = string.Format("{0}", UnityEngine.Random.Range(1000, 10000));
		string set_msg = string.Format(msystem.TextLoad(253), set_delete_key);
		//			退会しますか
		GameObject.Find("mainControl").GetComponent<Main_Control>().InputWin(msystem.TextLoad(254), set_msg, msystem.TextLoad(254), gameObject, "DeleteAccountConfirm2", "ConfrimCancel", 0);
	}
	
	void DeleteAccountConfirm2(string get_key){
		// Exact string match: "4821 " or "04821" fail. On a mismatch, nothing is sent and alert
		// 293 is shown.
		if(get_key == set_delete_key){
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			
			//	退会
			string xml_url = Memory.Instance.serverUrl+"/ajax_DeleteAccount.aspx";
			Dictionary<string, string> list = new Dictionary<string, string>();
			list.Add ("uuid", Memory.Instance.uuid);
			list.Add ("user_key", Memory.Instance.userkey);
			// The shared requester is used instead of a component on this object.
			UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<DeleteAccountResult>( xml_url, list, DeleteUserAccount, Fail_Delaccount );

		}else {
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(293),msystem.TextLoad(3), 0);
		}
	}

	void Fail_Delaccount( int result, string msg ){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(  msystem.TextLoad(38), msystem.TextLoad(3), 0);
	}
	
	void DeleteUserAccount( DeleteAccountResult result ){
		// On success, all saved preferences are wiped first. Then the session and cached game data
		// are reset, and the logo scene is loaded.
		if(result.result == (int)GlobalConsts.ErrorNumber.Success){
			//	reset data
			Save.DeleteAll();
			
			Memory.Instance.userid = null;
			Memory.Instance.userkey = null;
			Memory.Instance.user_nick = null;
			Memory.Instance.Account = (int)MainMenu.Login.NONE;
			//	illust data?
			Save.SaveInt("TITLEILLUST", 0);
			
			Memory.Instance.LoadUserData = null;						
			Memory.Instance.LoadCoolTime = new string[51];	//db clone cant set as null					
			Memory.Instance.LoadFlowerData = new string[51];//db clone cant set as null
			Memory.Instance.LoadBookDataNormal = new DataSlotList();
			Memory.Instance.LoadBookDataRare = new DataSlotList();
			Memory.Instance.LoadShopItem = new DataSlotList();
			Memory.Instance.LoadTutoData = new DataSlotList();
			Memory.Instance.MaterialData = new DataSlotList();
			Memory.Instance.LoadIllustData = null;
			Memory.Instance.LoadMandrake3 = null;
			Memory.Instance.LoadTamhumData = null;
			
			Application.LoadLevelAsync("0_logo");
		}else {
			// Fail_Delaccount ignores its arguments, so a server refusal shows the same alert as a
			// connection failure.
			Fail_Delaccount( 0, "0" );
		}
	}
	
	/// <summary>
	/// Each of the four provision handlers opens one fixed page in the system browser.
	/// </summary>
	void OnClickProvision1 (){
		Application.OpenURL ("http://provision.example/rule");
	}
	
	void OnClickProvision2 (){
		Application.OpenURL ("http://provision.example/trade");
	}
	
	void OnClickProvision3 (){
		Application.OpenURL ("http://provision.example/privacypolicy");
	}
	
	void OnClickProvision4 (){
		Application.OpenURL ("http://provision.example/pay");
	}
}
