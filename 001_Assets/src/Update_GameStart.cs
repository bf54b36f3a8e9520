/*
 * Runs startup from launch to the title scene. Awake applies default settings and registers
 * handlers, and Start releases bundles left from an earlier visit and picks server addresses. A
 * remote version check then leads through consent dialogs into the asset bundle download. Update
 * polls the AssetBundleLoader each frame to show progress and, once every listed file is in, moves
 * to the optional voice download and then Update_Complete. After that each step starts the next
 * from its callback: database, voice lists, app version, account, server time, icon and garden
 * bundles, and the title scene. Four bool flags, shared by the dialog handlers and Update, choose
 * what Update watches.
 */
using Syderex.CodeExtensions;
using OwlDataAssetComponent;
using IgaworksUnityAOS;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class Update_GameStart : MonoBehaviour {
	/// <summary>
	/// UI targets updated by Update and by every startup step. The bar is drawn 20 px wide at the
	/// start and 400 px when full, and the count text shows either the file number or "n /
	/// process_max_count".
	/// </summary>
	public SysFontText Label_State;
	public SysFontText DownLoad_PrograssText;
	public SysFontText DownLoad_PrograssCountText;
	public tk2dSlicedSprite DownLoad_PrograssBar;
	public GameObject ReDownLoad_Btn;
	public GameObject GRB_Icon;
	
	/// <summary>
	/// Story voice clips assigned in the inspector. DefaultSettingLoad pairs the clip at index j
	/// with row j of the first story episode, so their order must follow those rows.
	/// </summary>
	public AudioClip[] voice_story_01_01 = new AudioClip[0];	
	
	/// <summary>
	/// patchStart becomes true once a main download is registered. check turns true when the main
	/// download has every file, which also stops the first branch of Update from firing again.
	/// </summary>
	private bool patchStart;
	/// <summary>
	/// download_voice_file switches Update to watch AB_loader_voice, and voice_check marks that
	/// pass as done.
	/// </summary>
	private bool download_voice_file;
	private bool check;
	private bool voice_check;
	/// <summary>
	/// Number of post-download steps, shown as "n / 8" from Update_Complete through LoadTitle.
	/// </summary>
	private int process_max_count = 8;
	
	/// <summary>
	/// Both are set from GetComponent&lt;AssetBundleLoader&gt;() on this object, so they refer to
	/// the same loader component. The separate field is what Update reads during the voice pass.
	/// </summary>
	private AssetBundleLoader AB_loader;
	private AssetBundleLoader AB_loader_voice;
	
	/// <summary>
	/// Awake adds a ConnectInfo when the object lacks one.
	/// </summary>
	private ConnectInfo connectInfo;
	
	/// <summary>
	/// Push initialisation handler that only logs the result string.
	/// </summary>
	static void GCMInit(string result)
	{
		Debug.Log("--- GCMInit ---  / result == " + result);
	}
	
	// 최초 시작 시 실행
	void Awake () {
		// Push Event Handler 등록 (씬을 다시 읽어도 한 번만)
		script_bridge_Push.m_eventhandler_Initialized -= GCMInit;
		script_bridge_Push.m_eventhandler_Initialized += GCMInit;

		// Fetched or added here, so the object carries a ConnectInfo from Awake onward.
		connectInfo = gameObject.GetComponent<ConnectInfo>();
		if (connectInfo == null) { 
			connectInfo = gameObject.AddComponent<ConnectInfo>();
		}		
		
		Application.targetFrameRate = 60;
		// The plugin is initialised before its scene object is kept across loads. The offerwall
		// close handler is removed and then added, so a reloaded scene does not register it twice.
		IgaworksUnityPluginAOS.InitPlugin();
		DontDestroyOnLoad(GameObject.Find("IgaworksUnityPluginAOS"));
		IgaworksUnityPluginAOS.Common.startApplication();
		IgaworksUnityPluginAOS.OnClosedOfferwallPage -= OnOfferwallClosed;
		IgaworksUnityPluginAOS.OnClosedOfferwallPage += OnOfferwallClosed;
		IgaworksUnityPluginAOS.Adpopcorn.setAdpopcornOfferwallEventListener();

		// Bridges are initialised here, before Start sends its first request. IAP and push both
		// read the "db_dev_setting" configuration name.
		script_bridge_Util.Initialize();
		script_bridge_DeviceInfo.Initialize();
		script_bridge_IAP.Initialize ("db_dev_setting");
		script_bridge_Push.Initialize("db_dev_setting");
		script_bridge_Facebook.Initialize ();
		
		// When msystem.CheckUUID() is false, defaults are written: BGM, SE, push and voice on, BGM
		// volume 0.5, and a 50-entry help array of false values.
		if(!msystem.CheckUUID()) {
			Save.SaveBool("SET_BGM",	true);
			Save.SaveBool("SET_SE",		true);
			Save.SaveBool("SET_PUSH",	true);
			Storage.Save("SET_VOICE",	true);
			Memory.Instance.VolumeBGM	=	1.0f;
			Memory.Instance.VolumeSE	=	1.0f;
			
			Storage.Save("SET_BGM_VOLUME", 0.5f);

			bool[] isHelpChecked = new bool[50];
			Save.SaveBoolArray("HELPCHECKED", isHelpChecked);
		}
		
		// 로그인한 적이 있을 경우 보이스 on/off 설정.
		if((bool)Storage.Load("SET_VOICE", true)){
			// Storage.Load defaults to true, so a missing key also turns voice on at volume 1.0. A
			// saved false leaves VolumeVOICE as it was.
			Storage.Save("SET_VOICE",	true);
			Memory.Instance.VolumeVOICE	=	1.0f;
		}
		
		// BGM volume always comes from storage, replacing the 1.0 set above on first run. The
		// default is 0.5.
		Memory.Instance.VolumeBGM	=	(float)Storage.Load("SET_BGM_VOLUME", 0.5f);
		
		// SE volume is raised to 1.0 only when the saved flag is set; otherwise it keeps its
		// previous value.
		if(Load.LoadBool("SET_SE")){
			Memory.Instance.VolumeSE	=	1.0f;
		}
	}
	
	// 스플래시 이후 최초 실행
	void Start () {
		// Resets state that Memory keeps across scenes: UI layers, playing sounds and cached
		// bundles.
		Memory.Instance.UI_Layer_1 = null;
		Memory.Instance.UI_Layer_2 = null;
		Memory.Instance.UI_Layer_3 = null;
		
		SoundManager.GetSingleton().StopOthers();
		
		// Unload(true) frees each bundle and every object loaded from it, so assets kept in Memory
		// from a previous run are destroyed before the icon bundle is loaded again below. Null
		// entries are skipped.
		if (Memory.Instance.get_AssetBundle_MandIcon != null) { Memory.Instance.get_AssetBundle_MandIcon.Unload(true);  }
		if (Memory.Instance.get_AssetBundle_MixIcon != null) { Memory.Instance.get_AssetBundle_MixIcon.Unload(true);  }
		if (Memory.Instance.get_AssetBundle_HouseBG != null) { Memory.Instance.get_AssetBundle_HouseBG.Unload(true); }
		if (Memory.Instance.get_AssetBundle_HouseBlock != null) { Memory.Instance.get_AssetBundle_HouseBlock.Unload(true); }
		if (Memory.Instance.get_AssetBundle_MandrakeFX != null) { Memory.Instance.get_AssetBundle_MandrakeFX.Unload(true); }
		if (Memory.Instance.get_AssetBundle_IllustFriend != null) { Memory.Instance.get_AssetBundle_IllustFriend.Unload(true); }
		if (Memory.Instance.get_AssetBundle_MandrakeDetail != null) { Memory.Instance.get_AssetBundle_MandrakeDetail.Unload(true); }
		if (Memory.Instance.get_AssetBundle_StoryBG != null) { Memory.Instance.get_AssetBundle_StoryBG.Unload(true); }
		if (Memory.Instance.get_AssetBundle_StoryMand != null) { Memory.Instance.get_AssetBundle_StoryMand.Unload(true); }
		if (Memory.Instance.get_AssetBundle_StoryVoice != null) { Memory.Instance.get_AssetBundle_StoryVoice.Unload(true); }
		if (Memory.Instance.get_AssetBundle_TamhumBG != null) { Memory.Instance.get_AssetBundle_TamhumBG.Unload(true); }
		
		if (Memory.Instance.get_AssetBundle_AniGroup_1 != null) { Memory.Instance.get_AssetBundle_AniGroup_1.Unload(true); }
		if (Memory.Instance.get_AssetBundle_AniGroup_2 != null) { Memory.Instance.get_AssetBundle_AniGroup_2.Unload(true); }
		if (Memory.Instance.get_AssetBundle_AniGroup_3 != null) { Memory.Instance.get_AssetBundle_AniGroup_3.Unload(true); }
		if (Memory.Instance.get_AssetBundle_AniGroup_4 != null) { Memory.Instance.get_AssetBundle_AniGroup_4.Unload(true); }
		if (Memory.Instance.get_AssetBundle_AniGroup_5 != null) { Memory.Instance.get_AssetBundle_AniGroup_5.Unload(true); }
		
		if (Memory.Instance.get_AssetBundle_TutoVoice_1 != null) { Memory.Instance.get_AssetBundle_TutoVoice_1.Unload(true); }
		if (Memory.Instance.get_AssetBundle_TutoVoice_2 != null) { Memory.Instance.get_AssetBundle_TutoVoice_2.Unload(true); }
		if (Memory.Instance.get_AssetBundle_TutoVoice_3 != null) { Memory.Instance.get_AssetBundle_TutoVoice_3.Unload(true); }
		
		// Voice list bundles are unloaded one by one, and the lists are then emptied so the next
		// load starts from zero.
		if (Memory.Instance.get_AssetBundle_VoiceDot.Count > 0) {
			for (int i = 0; i < Memory.Instance.get_AssetBundle_VoiceDot.Count; i++) {
				Memory.Instance.get_AssetBundle_VoiceDot[i].Unload(true);
			}
			Memory.Instance.get_AssetBundle_VoiceDot.Clear();
		}
		
		if (Memory.Instance.get_AssetBundle_VoiceHarvest.Count > 0) {
			for (int i = 0; i < Memory.Instance.get_AssetBundle_VoiceHarvest.Count; i++) {
				Memory.Instance.get_AssetBundle_VoiceHarvest[i].Unload(true);
			}
			Memory.Instance.get_AssetBundle_VoiceHarvest.Clear();
		}
		
		if (Memory.Instance.get_AssetBundle_VoiceDetail != null) { Memory.Instance.get_AssetBundle_VoiceDetail.Unload(true); }
		
		if (Memory.Instance.get_AssetBundle_Tamhum != null) {
			for (int i = 0; i < Memory.Instance.get_AssetBundle_Tamhum.Count; i++) {
				Memory.Instance.get_AssetBundle_Tamhum[i].Unload(true);
			}			
		}
		
		// Clip lists for harvest and dot voices are emptied alongside their bundles.
		Memory.Instance.VoiceHarvest.Clear();
		Memory.Instance.VoiceDot.Clear();
		
		// release_state selects the server pair: 0 uses the _t keys, 1 the _r keys and 2 the _d
		// keys. Any other value leaves serverUrl and serverUrl_Resource as they were in Memory.
		int tmp_release_state = msystem.SettingDevLoad("release_state").ToInt();
		if(tmp_release_state == 0) {
			Memory.Instance.serverUrl = msystem.SettingDevLoad("GameServerUrl_t");
			Memory.Instance.serverUrl_Resource = msystem.SettingDevLoad("ResourceServerUrl_t");
		}else if(tmp_release_state == 1) {
			Memory.Instance.serverUrl = msystem.SettingDevLoad("GameServerUrl_r");
			Memory.Instance.serverUrl_Resource = msystem.SettingDevLoad("ResourceServerUrl_r");
		}else if(tmp_release_state == 2) {
			Memory.Instance.serverUrl = msystem.SettingDevLoad("GameServerUrl_d");
			Memory.Instance.serverUrl_Resource = msystem.SettingDevLoad("ResourceServerUrl_d");
		}
		
		// Version strings are reduced to their digits before comparing. For example, "1.0.9"
		// becomes 109 and "1.1.0" becomes 110, so 109 < 110 picks the first update list, while an
		// equal or higher client version uses the _v2 list. A setting with no digit at all makes
		// int.Parse throw.
		int Version_resource = int.Parse(Regex.Replace(msystem.SettingDevLoad("FlagVersion"), @"\D", string.Empty));
		int Version_client = int.Parse(Regex.Replace(msystem.SettingDevLoad("Version_client"), @"\D", string.Empty));
		if(Version_client < Version_resource){
			Memory.Instance.AssetBundlesUpdateList = msystem.SettingDevLoad("AssetBundlesUpdateList");
		}else{
			Memory.Instance.AssetBundlesUpdateList = msystem.SettingDevLoad("AssetBundlesUpdateList_v2");
		}
		Memory.Instance.AssetBundlesFolder = msystem.SettingDevLoad("AssetBundlesFolder");
		Memory.Instance.AssetBundlesVoiceList = msystem.SettingDevLoad("AssetBundlesVoiceList");
		Memory.Instance.WateringPotSlotID = msystem.SettingDevLoad("WaterItemId").ToInt();
		
		Memory.Instance.Check_Version = msystem.SettingDevLoad("Version_check");
		Memory.Instance.Check_Version_folder = msystem.SettingDevLoad("Version_folder");
		
		// Starts the first remote check against the Android bundle folder, passing the last
		// version the user agreed to. The rest of startup continues only in CheckDownloadAgree.
		this.GetComponent<VersionChecker>().IsAvailableConVersion(string.Format("{0}/{1}/Android/", Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder), Load.LoadString("AgreeAssetDownloadVersion"), CheckDownloadAgree);			//원격 버젼과 비교.
		
		// 스토리 보이스 1회성 플레이 염두해두고 강제 초기화.
		bool isStoryVoiceInit = (bool)Storage.Load("VOICE_PLAY_STATE_INIT_NEW", false);
		UnityEngine.Debug.Log(string.Format("VOICE_PLAY_STATE_INIT_NEW={0}", isStoryVoiceInit));
		// The INIT_NEW flag makes this reset run once until storage is cleared: VOICE_PLAY_STATE
		// is forced true and the flag blocks later runs.
		if(!isStoryVoiceInit){
			Storage.Save("VOICE_PLAY_STATE_INIT_NEW", true);
			Storage.Save("VOICE_PLAY_STATE", true);
			Memory.Instance.VoicePlayState = true;
		}
	}
	/// <summary>
	/// Callback results kept for the dialog handlers. set_versionStat decides in
	/// ShowVersionChigauAlert whether to ask again, and set_versionStr is saved as the agreed
	/// version when the user accepts.
	/// </summary>
	public int set_versionStat;
	string set_versionStr;
	void CheckDownloadAgree(int versionStat, string versionStr){
		this.set_versionStat = versionStat;
		this.set_versionStr = versionStr;

		// Flags are reset so Update stays idle until one of the download paths sets patchStart.
		Label_State.Text = "Update Starts";
		this.patchStart = false;
		this.check = false;
		this.download_voice_file = false;
		this.voice_check = false;
		
		// Dialog order: a forced redownload prompt comes first, then first-time consent, then the
		// version notice. Each prompt returns at once, passes this object and the names of the
		// methods for accept and for QuitGame, and the flow resumes in the chosen method.
		if(Load.LoadBool("ReDownloadAssetForce")){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(6), msystem.TextLoad(3), this.gameObject, "AgreeReDownLoad", "QuitGame", true, 0, null);
			return;
		}

		if(!Load.LoadBool("AgreeAssetDownload2")){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(6), msystem.TextLoad(3), this.gameObject, "AgreeFirstDownLoad", "QuitGame", true, 0, null);
			return;
		}

		ShowVersionChigauAlert();
	}
	
	/// <summary>
	/// Stat 0 means the stored agreed version differs, so consent is asked again before
	/// UpdateStart. Other values go straight to the download.
	/// </summary>
	void ShowVersionChigauAlert(){
		// version_stat :: 0=> 현재 저장한 버전 정보가 다름 (스토리 하드파일 용량 증량에 대한 사용자 인지 강화 위해)
		if(set_versionStat == 0){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(6), msystem.TextLoad(3), this.gameObject, "AgreeFirstDownLoad_v2", "QuitGame", true, 0, null);
			return;
		}

		UpdateStart();
	}

	/// <summary>
	/// Registers the update list with itself as the failure method, then forces every bundle to
	/// download again. patchStart with check false lets Update show progress and detect the end.
	/// </summary>
	void AgreeReDownLoad () {
		Save.SaveString("AgreeAssetDownloadVersion", set_versionStr);
		
		AB_loader = this.GetComponent<AssetBundleLoader>();
		AB_loader.SetUpdateListFile(Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder, Memory.Instance.AssetBundlesUpdateList);		
		AB_loader.LoadAssetBundles(this.AgreeReDownLoad);
		this.patchStart = true;
		this.check = false;
		
		AB_loader.ForceLoadAssetBundles();
	}
		
	/// <summary>
	/// First consent goes through StoryVoiceDownloadNoAgree, so VOICE_PLAY_STATE is stored false
	/// before the download starts.
	/// </summary>
	void AgreeFirstDownLoad () {
		Save.SaveString("AgreeAssetDownloadVersion", set_versionStr);
		
		Save.SaveBool("AgreeAssetDownload2", true);
		StoryVoiceDownloadNoAgree();
	}
	
	void AgreeFirstDownLoad_v2 () {
		Save.SaveString("AgreeAssetDownloadVersion", set_versionStr);
		
		UpdateStart();
	}
	
	/// <summary>
	/// Asks whether to fetch story voices. Agreeing stores VOICE_PLAY_STATE true and declining
	/// stores false, and both paths start the same UpdateStart.
	/// </summary>
	void DownloadVoiceCheck(){
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(304), msystem.TextLoad(3), this.gameObject, "StoryVoiceDownloadAgree", "StoryVoiceDownloadNoAgree", true, 0, null);
	}
	
	void StoryVoiceDownloadAgree(){
		Storage.Save("VOICE_PLAY_STATE", true);
		UpdateStart();
	}
	void StoryVoiceDownloadNoAgree(){
		Storage.Save("VOICE_PLAY_STATE", false);
		UpdateStart();
	}

	/// <summary>
	/// Only registers the main list. Progress is then driven by Update polling AB_loader once
	/// patchStart is true.
	/// </summary>
	void UpdateStart () {
		AB_loader = this.GetComponent<AssetBundleLoader>();
		AB_loader.SetUpdateListFile(Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder, Memory.Instance.AssetBundlesUpdateList);		
		AB_loader.LoadAssetBundles(this.UpdateStart);			// 다운로드할 에셋 번들 정보를 등록해둔다. 실제 다운로드 시작은 아님. / 인자값으로 다운로드중 로드가 실패한 메서드를 넘겨준다. 이후 에러발생 시 해당 메서드 호출.
		this.patchStart = true;
	}

	/// <summary>
	/// Runs a second pass over the voice list only when VOICE_FILE_FULL_DOWN is saved true;
	/// otherwise the download phase ends here and Update_Complete runs at once. Update_Complete
	/// resets that flag, so the voice pass happens only once per request.
	/// </summary>
	void UpdateStart_VoiceFiles () {
		if((bool)Storage.Load("VOICE_FILE_FULL_DOWN", false)){
			AB_loader_voice = this.GetComponent<AssetBundleLoader>();
			AB_loader_voice.SetUpdateListFile(Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder, Memory.Instance.AssetBundlesVoiceList);		
			AB_loader_voice.LoadAssetBundles(this.UpdateStart_VoiceFiles);
			this.download_voice_file = true;
		}else{
			Update_Complete();
		}
	}
	
	/// <summary>
	/// Hides the retry button and asks again. Accepting runs ReDownLoadAsset, and cancelling does
	/// nothing.
	/// </summary>
	private void Redownload(){
		ReDownLoad_Btn.SetActive(false);
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(6), msystem.TextLoad(3), this.gameObject, "ReDownLoadAsset", "ReDownLoadAssetCancel", true, 0, null);
	}
	
	private void ReDownLoadAssetCancel(){
	}
	
	/// <summary>
	/// Clears the voice pass so Update returns to its first branch, re-arms the main completion
	/// check, and forces every bundle to download again.
	/// </summary>
	private void ReDownLoadAsset(){
		this.download_voice_file = false;
		this.patchStart = true;
		this.check = false;
		
		AB_loader.ForceLoadAssetBundles();
	}
	
	/// <summary>
	/// Each frame watches one loader: the main one until check is set, then the voice loader if
	/// UpdateStart_VoiceFiles started it.
	/// </summary>
	void Update () {
		if(!download_voice_file){
			if ( this.patchStart && !this.check ) {
				if ( AB_loader.GetCurrentLoadingFile_Name() != null ) {
					// The bar spans 20 to 400 px. Progress 0.5 gives 0.5 × 380 + 20 = 210 px and
					// the text ceil(50) = "50 %".
					DownLoad_PrograssBar.dimensions = new Vector2 ((AB_loader.GetCurrentLoadingFile_Progress () * 380) +20, 20);
					DownLoad_PrograssText.Text = string.Format ("{0} %", Mathf.CeilToInt(AB_loader.GetCurrentLoadingFile_Progress () * 100));
					
					DownLoad_PrograssCountText.Text = string.Format("no.{0} download", AB_loader.GetLoadedFileNumber());
					
					// Shows the file name up to its first dot, so "icon_default.unity3d" becomes
					// "icon_default".
					char[] separator = {'.'};
					string[] splitedStrings = AB_loader.GetCurrentLoadingFile_Name ().Split (separator);
					Label_State.Text = splitedStrings[0];
				}
				
				// When the loaded count reaches the total, the voice step starts and check is set
				// right after it. This fires only once, even when UpdateStart_VoiceFiles finishes
				// the phase directly.
				if (AB_loader.GetLoadedFileNumber () == AB_loader.GetTotalFileNumberToLoad () && !this.check) {
					UpdateStart_VoiceFiles ();
					this.check = true;
				}
			}
		}else{
			// Runs only after check is true, which the first branch sets in the same frame it
			// starts the voice pass.
			if(!this.voice_check && this.check) {
				if ( AB_loader_voice.GetCurrentLoadingFile_Name() != null ) {
					DownLoad_PrograssBar.dimensions = new Vector2 ((AB_loader_voice.GetCurrentLoadingFile_Progress () * 380) +20, 20);
					DownLoad_PrograssText.Text = string.Format ("{0} %", Mathf.CeilToInt(AB_loader_voice.GetCurrentLoadingFile_Progress () * 100));

					DownLoad_PrograssCountText.Text = string.Format("no.{0} download", AB_loader_voice.GetLoadedFileNumber());

					char[] separator = {'.'};
					string[] splitedStrings = AB_loader_voice.GetCurrentLoadingFile_Name ().Split (separator);
					Label_State.Text = splitedStrings[0];
				}
				
				// A complete voice pass records that voices can play before Update_Complete reads
				// that flag.
				if (AB_loader_voice.GetLoadedFileNumber () == AB_loader_voice.GetTotalFileNumberToLoad () && !this.voice_check) {
					Storage.Save("VOICE_PLAY_STATE", true);
					Update_Complete ();
					this.voice_check = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Ends the download phase: resets the voice request flag, copies the play state into Memory,
	/// calls MarkingBackupSkipAttr on the loader and shows step 1 at 20 px, which is 20 / 400 × 100
	/// = 5 %.
	/// </summary>
	public void Update_Complete () {
		Storage.Save("VOICE_FILE_FULL_DOWN", false);
		Memory.Instance.VoicePlayState = (bool)Storage.Load("VOICE_PLAY_STATE", false);
		
		GetComponent<AssetBundleLoader> ().MarkingBackupSkipAttr ();
		
		Label_State.Text = msystem.TextLoad (255);		
		float downloadBarWidth = 20;
		DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt(downloadBarWidth / 400 * 100));
		DownLoad_PrograssCountText.Text = "1 / " + process_max_count;
		DownLoad_PrograssBar.dimensions = new Vector2 (downloadBarWidth, 20);
		
		LoadCopyDatabase ();
	}
	
	// 다운이 완료된 이후에 실행된다.
	void LoadCopyDatabase () {
		// Loads the database bundle from the downloaded files and continues in SetDatabase.
		GetComponent<AssetBundleLoader> ().GetSingleAssetBundle ("Database.unity3d", SetDatabase);
	}
	
	/// <summary>
	/// db_list is read first because its db_name column names every other table to load from the
	/// same bundle. Unload(false) then drops the bundle but keeps the loaded assets.
	/// </summary>
	void SetDatabase (AssetBundle getDBList) {
		OwlDataAssetManager dataManager = OwlDataAssetManager.Instance;
		
		dataManager.UpdateDB (getDBList, "db_list");
		List<string> dbNames = OwlDataAssetManager.Instance.GetStringDataAll ("db_list", "db_name");
		
		foreach (string tableName in dbNames) {
			dataManager.UpdateDB (getDBList, tableName);
		}

		getDBList.Unload(false);

		DefaultSettingLoad ();
	}
	
	/*	Offerwall이 닫힐 때 불리는 함수	*/
	static void OnOfferwallClosed()
	{
		// Reloads mail through the menu panel if one is open, showing the loading view first;
		// otherwise it goes through main_top.
		UnityEngine.Debug.Log("OfferTrace - OnOfferwallClosed");

		if (GameObject.Find ("Menu_Panel(Clone)")) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			GameObject.Find ("Menu_Panel(Clone)").GetComponent<Menu_Panel> ().MainCheckMail ();
		} else {
			GameObject.Find ("main_top").gameObject.GetComponent<Menu_Top>().MainCheckMail();
		}
	}
	
	/// <summary>
	/// Step 2 at 50 px shows ceil(12.5) = 13 %.
	/// </summary>
	void DefaultSettingLoad () {
		Label_State.Text = msystem.TextLoad (255);
		float downloadBarWidth = 50;
		DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt(downloadBarWidth / 400 * 100));
		DownLoad_PrograssCountText.Text = "2 / " + process_max_count;
		DownLoad_PrograssBar.dimensions = new Vector2 (downloadBarWidth, 20);
		
		// Finds the story list row with id 1, takes its key and fetches the detail rows with that
		// key. The clip at index j is stored under row j's voice name, and names already added are
		// skipped.
		Dictionary < int, Dictionary < string, string >> dbdata_story_episode = OwlDataAssetManager.Instance.FindData ("db_story_detail", "key", (OwlDataAssetManager.Instance.FindData ("db_story_list", "id", "1"))[0]["key"]);
		Memory.Instance.VoiceStory01 = new Dictionary<string, AudioClip> ();
		for (int j = 0; j < dbdata_story_episode.Count; j++) {
			if(!Memory.Instance.VoiceStory01.ContainsKey (dbdata_story_episode [j] ["voice"])){
				Memory.Instance.VoiceStory01.Add (dbdata_story_episode [j] ["voice"], voice_story_01_01[j]);
			}
		}
		
		// Builds lists of voice asset names from the normal, rare and mix tables, with no
		// duplicates. "-" marks a row with no asset, and two rows sharing one name add it only
		// once.
		Memory.Instance.VoiceHarvestCount = new List<string>();
		Memory.Instance.VoiceDotCount = new List<string>();
		
		List < string > avc_00 = OwlDataAssetManager.Instance.GetStringDataAll ("db_mand_list_normal", "id");
		foreach (string dbAVCOor00 in avc_00) {
			Dictionary < string, string > voiceInfo = OwlDataAssetManager.Instance.GetDataRow ("db_mand_list_normal", dbAVCOor00);
			if (voiceInfo ["voice_asset"] != "-" && !Memory.Instance.VoiceHarvestCount.Contains (voiceInfo ["voice_asset"])) {
				Memory.Instance.VoiceHarvestCount.Add (voiceInfo ["voice_asset"]);
			}
			if (voiceInfo ["voice_dot_asset"] != "-" && !Memory.Instance.VoiceDotCount.Contains (voiceInfo ["voice_dot_asset"])) {
				Memory.Instance.VoiceDotCount.Add (voiceInfo ["voice_dot_asset"]);
			}
		}
		
		List < string > avc_01 = OwlDataAssetManager.Instance.GetStringDataAll ("db_mand_list_rare", "id");
		foreach (string dbAVCOor00 in avc_01) {
			Dictionary < string, string > voiceInfo = OwlDataAssetManager.Instance.GetDataRow ("db_mand_list_rare", dbAVCOor00);
			if (voiceInfo ["voice_asset"] != "-" && !Memory.Instance.VoiceHarvestCount.Contains (voiceInfo ["voice_asset"])) {
				Memory.Instance.VoiceHarvestCount.Add (voiceInfo ["voice_asset"]);
			}
			if (voiceInfo ["voice_dot_asset"] != "-" && !Memory.Instance.VoiceDotCount.Contains (voiceInfo ["voice_dot_asset"])) {
				Memory.Instance.VoiceDotCount.Add (voiceInfo ["voice_dot_asset"]);
			}
		}
		
		List < string > avc_02 = OwlDataAssetManager.Instance.GetStringDataAll ("db_mand_list_mix", "id");
		foreach (string dbAVCOor00 in avc_02) {
			Dictionary < string, string > voiceInfo = OwlDataAssetManager.Instance.GetDataRow ("db_mand_list_mix", dbAVCOor00);
			if (voiceInfo ["voice_asset"] != "-" && !Memory.Instance.VoiceHarvestCount.Contains (voiceInfo ["voice_asset"])) {
				Memory.Instance.VoiceHarvestCount.Add (voiceInfo ["voice_asset"]);
			}
			if (voiceInfo ["voice_dot_asset"] != "-" && !Memory.Instance.VoiceDotCount.Contains (voiceInfo ["voice_dot_asset"])) {
				Memory.Instance.VoiceDotCount.Add (voiceInfo ["voice_dot_asset"]);
			}
		}
		
		CheckVersionStart();
	}
	
	/// <summary>
	/// Second version check, against the Android/&lt;Version_folder&gt; path with Check_Version.
	/// CheckVersionEnd decides the next step.
	/// </summary>
	void CheckVersionStart () {
		string check_version = string.Empty;
		check_version = string.Format("Android/{0}", Memory.Instance.Check_Version_folder);

		GetComponent < VersionChecker > ().IsAvailableVersion (string.Format("{0}/{1}/{2}/", Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder, check_version), Memory.Instance.Check_Version, CheckVersionEnd);
	}

	void CheckVersionEnd (int versionStat) {
		// Stat 1 continues at step 3 (100 px, 25 %). Stat 0 sends the user to the store link
		// chosen by Store_Name. Stats 2 and 3 show two different maintenance images.
		if(versionStat == 1){		// 클라와 버젼정보 같음.
			Label_State.Text = msystem.TextLoad (255);		
			float downloadBarWidth = 100;
			DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt(downloadBarWidth / 400 * 100));
			DownLoad_PrograssCountText.Text = "3 / " + process_max_count;
			DownLoad_PrograssBar.dimensions = new Vector2 (downloadBarWidth, 20);
			
			CheckUserAccount();
		}else if(versionStat == 0){		// 클라와 버젼정보 다름.
			// Store link: "G" picks between two keys depending on Appname in the bundled
			// AppSetting JSON, and "T" and "N" have their own keys. An unknown store name leaves
			// the link empty.
			TextAsset app_setting = Resources.Load("AppSetting") as TextAsset;
			SimpleJSON.JSONNode settings_data = SimpleJSON.JSON.Parse(app_setting.text);
			
			string tmp_appTargetMarket_URL = string.Empty;
			
			switch(msystem.SettingDevLoad("Store_Name")) {
			case "G" :
				if(string.Compare((string)settings_data["Appname"], "rakuten") == 0) {			// 라쿠텐 마켓 별도 처리
					tmp_appTargetMarket_URL = msystem.SettingLoad("UpdateLink_RAKUTEN");
				}else {
					tmp_appTargetMarket_URL = msystem.SettingLoad("UpdateLink_ANDROID");
				}
				break;
			case "T" :
				tmp_appTargetMarket_URL = msystem.SettingLoad("UpdateLink_TSTORE");
				break;
			case "N" :
				tmp_appTargetMarket_URL = msystem.SettingLoad("UpdateLink_NSTORE");
				break;
			}
			
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(1), msystem.TextLoad(2), 2, tmp_appTargetMarket_URL);
		}else if(versionStat == 2){		// 현재 서버 정비중.
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowServerState(string.Format("{0}/{1}/check_1.png", Memory.Instance.serverUrl_Resource, msystem.SettingDevLoad("NoticeResourceFolder")));
		}else if(versionStat == 3){		// 현재 서버 정비중.
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowServerState(string.Format("{0}/{1}/check_2.png", Memory.Instance.serverUrl_Resource, msystem.SettingDevLoad("NoticeResourceFolder")));
		}
	}
	
	/// <summary>
	/// With a saved UUID, the server is asked for the account tied to uuid and user_key. Without
	/// one, the lookup is skipped and startup goes straight to the server-time request.
	/// </summary>
	void CheckUserAccount() {
		if (msystem.CheckUUID ()) {
			msystem.LoadUUID ();
			
			string url = Memory.Instance.serverUrl + "/ajax_GetAccountInfo_v2.aspx";
			Dictionary<string, string> sendParam = new Dictionary<string, string>();
			sendParam.Add("uuid", Memory.Instance.uuid);
			sendParam.Add("user_key", Memory.Instance.userkey);

			UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AccountInfo_v2>(url, sendParam, CheckedAccount, Fail_Connect);

		} else {
			CheckDayNight();
		}
	}
	
	/// <summary>
	/// Shared failure handler for both the account and server-time requests. Retrying restarts at
	/// CheckUserAccount, so a failed time request also repeats the account lookup when a UUID
	/// exists.
	/// </summary>
	void Fail_Connect (int result, string message) {
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(278), msystem.TextLoad(279), this.gameObject, "CheckUserAccount", "QuitGame", true, 0, null);
	}
	
	/// <summary>
	/// Step 4 (150 px, ceil(37.5) = 38 %). A successful lookup stores the account id and login
	/// type; an unknown type is stored as NONE with a null id.
	/// </summary>
	void CheckedAccount(AccountInfo_v2 playerType) {
		Label_State.Text = msystem.TextLoad (255);		
		float downloadBarWidth = 150;
		DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt(downloadBarWidth / 400 * 100));
		DownLoad_PrograssCountText.Text = "4 / " + process_max_count;
		DownLoad_PrograssBar.dimensions = new Vector2 (downloadBarWidth, 20);
		
		if (playerType.result == (int)GlobalConsts.ErrorNumber.Success) {
			if (playerType.accountType == (int)MainMenu.Login.FACEBOOK) {
				Memory.Instance.userid = playerType.accountID;
				Memory.Instance.Account = (int)MainMenu.Login.FACEBOOK;
			} else if (playerType.accountType == (int)MainMenu.Login.UUID) {
				Memory.Instance.userid = playerType.accountID;
				Memory.Instance.Account = (int)MainMenu.Login.UUID;
			} else {
				Memory.Instance.userid = null;
				Memory.Instance.Account = (int)MainMenu.Login.NONE;
			}
			
			CheckDayNight ();
		} else if (playerType.result == (int)GlobalConsts.ErrorNumber.NotExistAccountFromUUID) {
			// An unknown UUID offers NewStart, and any other result shows an alert instead of
			// continuing.
			GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(268), msystem.TextLoad(320), this.gameObject, "NewStart", "QuitGame", true, 0, null);
		} else {
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(269), msystem.TextLoad(4), 4, "");
		}
	}
	
	/// <summary>
	/// Wipes all saved data and resets the user fields in Memory, including 51-entry arrays, before
	/// restarting from the logo scene.
	/// </summary>
	void NewStart() {
		Save.DeleteAll();
		Memory.Instance.userid = null;
		Memory.Instance.userkey = null;
		Memory.Instance.user_nick = null;
		Memory.Instance.Account = (int)MainMenu.Login.NONE;
		Save.SaveInt("TITLEILLUST", 0);
		Memory.Instance.LoadUserData = null;
		Memory.Instance.LoadCoolTime = new string[51];
		Memory.Instance.LoadFlowerData = new string[51];
		Memory.Instance.LoadBookDataNormal = new DataSlotList();
		Memory.Instance.LoadBookDataRare = new DataSlotList();
		Memory.Instance.LoadShopItem = new DataSlotList();
		Memory.Instance.LoadTutoData = new DataSlotList(); 
		Memory.Instance.MaterialData = new DataSlotList ();
		Memory.Instance.LoadIllustData = null;
		Memory.Instance.LoadMandrake3 = null;
		Memory.Instance.LoadTamhumData = null;
		Application.LoadLevelAsync("0_logo");
	}
	
	void QuitGame() {
		Application.Quit();
	}
	
	/// <summary>
	/// Public, and sends no parameters. Only the time in the server's reply is used.
	/// </summary>
	public void CheckDayNight(){
		string url = Memory.Instance.serverUrl + "/ajax_GetServerTime.aspx";
		Dictionary<string, string> sendParam = new Dictionary<string, string>();

		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetServerTimeResult>(url, sendParam, SetDayNight, Fail_Connect);
	}
	
	/// <summary>
	/// Step 5 (200 px, 50 %). Only the hour of the server time is kept in Memory.
	/// </summary>
	void SetDayNight(GetServerTimeResult result) {
		Label_State.Text = msystem.TextLoad (255);		
		float downloadBarWidth = 200;
		DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt(downloadBarWidth / 400 * 100));
		DownLoad_PrograssCountText.Text = "5 / " + process_max_count;
		DownLoad_PrograssBar.dimensions = new Vector2 (downloadBarWidth, 20);
		
		Memory.Instance.SeverTimeHour = result.server_datetime.Hour;
		
		SetAssetBundleIconMandrake_GameStart();
	}
	
	void SetAssetBundleIconMandrake_GameStart() {
		Debug.Log("SetAssetBundleIconMandrake_GameStart");
		
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_default.unity3d", GetAssetBundleIconDefault);
	}
	
	/// <summary>
	/// Step 6 (250 px, ceil(62.5) = 63 %). Loads the sprite collection, then for each texture index
	/// i loads "atlas{i}" and "atlas{i} material", so two textures give atlas0, atlas0 material,
	/// atlas1 and atlas1 material. This bundle stays in Memory, and Start unloads it on the next
	/// visit.
	/// </summary>
	void GetAssetBundleIconDefault (AssetBundle tmp_AssetBundle) {
		Label_State.Text = msystem.TextLoad (255);		
		float downloadBarWidth = 250;
		DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt(downloadBarWidth / 400 * 100));
		DownLoad_PrograssCountText.Text = "6 / " + process_max_count;
		DownLoad_PrograssBar.dimensions = new Vector2 (downloadBarWidth, 20);
		
		Memory.Instance.Asset_icon_mand_asset_col = tmp_AssetBundle.Load("atlas_icon_default", typeof(tk2dSpriteCollectionData));
		tk2dSpriteCollectionData egg_data = Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData;
		Memory.Instance.Asset_icon_mand_asset_atlas = new List<object>();
		Memory.Instance.Asset_icon_mand_asset_mat = new List<object>();
		for (int i = 0; i < egg_data.textures.Length; i++) {
			Memory.Instance.Asset_icon_mand_asset_atlas.Add(tmp_AssetBundle.Load("atlas" + i));
			Memory.Instance.Asset_icon_mand_asset_mat.Add(tmp_AssetBundle.Load("atlas" + i + " material"));
		}
		
		Memory.Instance.get_AssetBundle_MandIcon = tmp_AssetBundle;
		
		GetAssetBundleGardenBG();
	}
	
	/// <summary>
	/// Repeats the step 6 display, then reads the garden id stored under an encrypted key and
	/// decrypts it. "0" is used when nothing is saved.
	/// </summary>
	void GetAssetBundleGardenBG() {
		Label_State.Text = msystem.TextLoad (255);		
		float downloadBarWidth = 250;
		DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt(downloadBarWidth / 400 * 100));
		DownLoad_PrograssCountText.Text = "6 / " + process_max_count;
		DownLoad_PrograssBar.dimensions = new Vector2 (downloadBarWidth, 20);
		
		// 클라가 선택한 정원을 로드하여 처리한다.
		Memory.Instance.garden_bg_id = Load.LoadString(new SimpleAES().Encrypt("KEY-GardenBG_ID"));
		if(!string.IsNullOrEmpty(Memory.Instance.garden_bg_id)){
			Memory.Instance.garden_bg_id = new SimpleAES().Decrypt(Memory.Instance.garden_bg_id);
		}else{
			Memory.Instance.garden_bg_id = "0";
		}
		
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("garden_bg_{0}.unity3d", Memory.Instance.garden_bg_id), GetAssetBundleGardenBG);
	}
	
	/// <summary>
	/// This overload is the loader's callback. It loads the atlases the same way as the icon
	/// bundle, then Unload(false) frees the bundle while keeping the loaded objects.
	/// </summary>
	void GetAssetBundleGardenBG (AssetBundle tmp_AssetBundle) {
		Memory.Instance.Asset_garden_bg_col = tmp_AssetBundle.Load(string.Format("atlas_garden_bg_{0}", Memory.Instance.garden_bg_id), typeof(tk2dSpriteCollectionData));
		tk2dSpriteCollectionData egg_data = Memory.Instance.Asset_garden_bg_col as tk2dSpriteCollectionData;
		Memory.Instance.Asset_garden_bg_atlas = new List<object>();
		Memory.Instance.Asset_garden_bg_mat = new List<object>();
		for (int i = 0; i < egg_data.textures.Length; i++) {
			Memory.Instance.Asset_garden_bg_atlas.Add(tmp_AssetBundle.Load("atlas" + i));
			Memory.Instance.Asset_garden_bg_mat.Add(tmp_AssetBundle.Load("atlas" + i + " material"));
		}
		tmp_AssetBundle.Unload(false);			// 메모리에서 제거후 Resouces에 올림.
		
		GetAssetBundleGardenTable();
	}
	
	/// <summary>
	/// Step 7 at the same bar width. The table id falls back to "100" when nothing is saved.
	/// </summary>
	void GetAssetBundleGardenTable() {
		Label_State.Text = msystem.TextLoad (255);		
		float downloadBarWidth = 250;
		DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt(downloadBarWidth / 400 * 100));
		DownLoad_PrograssCountText.Text = "7 / " + process_max_count;
		DownLoad_PrograssBar.dimensions = new Vector2 (downloadBarWidth, 20);
		
		// 클라가 선택한 정원을 로드하여 처리한다.
		Memory.Instance.garden_table_id = Load.LoadString(new SimpleAES().Encrypt("KEY-GardenTable_ID"));
		if(!string.IsNullOrEmpty(Memory.Instance.garden_table_id)){
			Memory.Instance.garden_table_id = new SimpleAES().Decrypt(Memory.Instance.garden_table_id);
		}else{
			Memory.Instance.garden_table_id = "100";
		}
		
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("garden_table_{0}.unity3d", Memory.Instance.garden_table_id), GetAssetBundleGardenTable);
	}
	
	/// <summary>
	/// Same atlas loading as the garden background callback, using the table assets, then continues
	/// to LoadTitle.
	/// </summary>
	void GetAssetBundleGardenTable (AssetBundle tmp_AssetBundle) {
		Memory.Instance.Asset_garden_table_col = tmp_AssetBundle.Load(string.Format("atlas_garden_table_{0}", Memory.Instance.garden_table_id), typeof(tk2dSpriteCollectionData));
		tk2dSpriteCollectionData egg_data = Memory.Instance.Asset_garden_table_col as tk2dSpriteCollectionData;
		Memory.Instance.Asset_garden_table_atlas = new List<object>();
		Memory.Instance.Asset_garden_table_mat = new List<object>();
		for (int i = 0; i < egg_data.textures.Length; i++) {
			Memory.Instance.Asset_garden_table_atlas.Add(tmp_AssetBundle.Load("atlas" + i));
			Memory.Instance.Asset_garden_table_mat.Add(tmp_AssetBundle.Load("atlas" + i + " material"));
		}
		tmp_AssetBundle.Unload(false);			// 메모리에서 제거후 Resouces에 올림.
		
		LoadTitle();
	}
	
	
	/// <summary>
	/// ReDownloadAssetForce is cleared only here, so a forced redownload prompt repeats on every
	/// start until the full sequence gets this far. Step 8 fills the bar to 400 px, which is 100 %.
	/// </summary>
	void LoadTitle() {
		Save.SaveBool("ReDownloadAssetForce", false);
		
		Label_State.Text = msystem.TextLoad (255);		
		float downloadBarWidth = 400;
		DownLoad_PrograssText.Text = string.Format("{0} %", Mathf.CeilToInt(downloadBarWidth / 400 * 100));
		DownLoad_PrograssCountText.Text = "8 / " + process_max_count;
		DownLoad_PrograssBar.dimensions = new Vector2 (downloadBarWidth, 20);
		Label_State.Text = "Now Loading Game";
		Application.LoadLevelAsync("2_title");
	}
	
}
