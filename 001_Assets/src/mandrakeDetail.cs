using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Syderex.CodeExtensions;

#region Usings

#region Usings for Garden 4All only

using OwlDataAssetComponent;

#endregion

#endregion

public class mandrakeDetail : MonoBehaviour {
	public tk2dBaseSprite mandrake_panel;			//만드라 그림
	public GameObject grid_panel;					//별 주머니 등급 판넬
	public GameObject rare_icon;					//희귀 판넬
	public GameObject normal_only;					//희귀가 아닐때 활성화
	public SysFontText label_no_group;				//넘버
	public SysFontText label_title;					//캐릭터 설명
	public SysFontText label_name;					//캐릭터 이름
	public SysFontText label_time;					//시간
	public SysFontText label_coin_harvest;			//코인 수확량
	public SysFontText label_master;				//만드라 숫자
	public tk2dSlicedSprite gauge_master;			//만드라 게이지
	public SysFontText label_info1;					//첫번째 설명
	public SysFontText label_info2;					//두번째 설명
	public tk2dBaseSprite background;				//배경
	public GameObject obj_voice_actor;				//보이스 단락
	public SysFontText label_voice_actor;			//성우 표기
	public GameObject logo_image;					//로고
	
	int get_mandrake_type;							//수확한 만드라 타입
	Dictionary<string, string> getDB;				//받아온 db 딕셔너리화
	int get_voice_chanel = 0;						//보이스 채널
	
	AudioClip voice_clip;
	AudioClip harvest_clip;
	TwitterImageCommitter.SettingGroup				twitterImageCommitSettings;
	[System.Serializable]	public 	class PostTwitterButtonUIGroup{
		public 			BoxCollider				m_Collider;
		public 			tk2dSprite				m_Sprite;
		private			bool					m_Enable;

		public bool Enabled{
			get{	return m_Enable;	}
			set{	m_Enable	= value;			m_Sprite.SetSprite( value ? "UI_Btn_SNS_twitter2" : "UI_Btn_SNS_twitter2_off");	}
		}
	}

	public PostTwitterButtonUIGroup		m_UI_PostToTwitterButtonGroup;

	void Start () {
		ServerClock clock = ServerClock.GetInstance();
		StartCoroutine("CheckTwitterButton");
	}
	
	IEnumerator CheckTwitterButton () {
		bool needToCheck = true;
		while( needToCheck ) {
			if ( ServerClock.GetInstance().IsSynced ) {
				double past = 0;
	
				bool 			ableToPost = CanPostToTwitter( ref past );
				m_UI_PostToTwitterButtonGroup.Enabled = ableToPost;
				needToCheck = false;
			}

			yield return new WaitForSeconds(0.5f);
		}
	}
	
	void ChangeBackground(){
		if(	msystem.SettingLoad("day_start_time").ToInt() <= Memory.Instance.SeverTimeHour && Memory.Instance.SeverTimeHour < msystem.SettingLoad("night_start_time").ToInt()){
			Memory.Instance.MainBGM_Play_ID = 0;
			background.SetSprite("Garden_BG_0");
		}else{
			Memory.Instance.MainBGM_Play_ID = 5;
			background.SetSprite("Garden_BG_1");
		}
	}
	
	public void ViewMandrakeStart(int mandrake_type, int mandrake_id){
		ChangeBackground();

		get_mandrake_type = mandrake_type;
		getDB = new Dictionary<string, string>();
		getDB = msystem.GetMandrakeData(mandrake_type.ToString(), mandrake_id.ToString());

		this.twitterImageCommitSettings = new TwitterImageCommitter.SettingGroup();
		this.twitterImageCommitSettings.MandrakeID = mandrake_id.ToString();
		if( mandrake_type == 0 ) {
			this.twitterImageCommitSettings.MandrakeType = GlobalConsts.RewardRecordType.TwitterShareMandrakeNormal;
			this.twitterImageCommitSettings.BackgroundImageName = "sns_temp_01";
		} else if( mandrake_type == 1 ) {
			this.twitterImageCommitSettings.MandrakeType = GlobalConsts.RewardRecordType.TwitterShareMandrakeRare;
			this.twitterImageCommitSettings.BackgroundImageName = "sns_temp_03";
		} else if( mandrake_type == 2 ) {
			this.twitterImageCommitSettings.MandrakeType = GlobalConsts.RewardRecordType.TwitterShareMandrakeMix;
			this.twitterImageCommitSettings.BackgroundImageName = "sns_temp_04";
		}
		
		if(getDB["voice_asset"] == "-"){
			CheckMandrakeType();
		}else{
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", getDB["voice_asset"]), GetAssetBundleVoiceHarvest);
		}
	}
	
	void GetAssetBundleVoiceHarvest(AssetBundle tmp_AssetBundle){
		harvest_clip = tmp_AssetBundle.Load(getDB["voice"]) as AudioClip;
		tmp_AssetBundle.Unload(false);
		#if UNITY_EDITOR
		Resources.UnloadUnusedAssets();
		#endif
		CheckMandrakeType();
	}
	
	void CheckMandrakeType(){
		if(get_mandrake_type == 2){
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", getDB["asset"]), ShowMandrakeMix);  //만드라 표시
		}else{
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("mand_group_{0}.unity3d",getDB["group"]), ShowMandrake);		//만드라 표시
		}
	}
	
	void ShowMandrakeMix(AssetBundle tmp_AssetBundle){
		//create jacket sprite 
		object asset = ( tmp_AssetBundle.Load( string.Format("{0}", getDB["asset"]) , typeof( tk2dSpriteCollectionData ) ) );
		tk2dSpriteCollectionData collection = ( asset as tk2dSpriteCollectionData );
		List<object> dats = new List<object>();
		List<object> mats = new List<object>();
		
		for(int i=0; i<collection.textures.Length; i++){
			dats.Add(tmp_AssetBundle.Load(string.Format("atlas{0}",i)));
			mats.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material",i)));
		}
		
		mandrake_panel.SetSprite(collection, getDB["sprite"]);

		if( this	.twitterImageCommitSettings != null ){
			this.twitterImageCommitSettings.MandrakeImage		= mandrake_panel;
			this.twitterImageCommitSettings.MandrakeImageName	= getDB["sprite"];
		}
		
		Memory.Instance.get_AssetBundle_MandrakeDetail = tmp_AssetBundle;
		
		if(getDB["voice_detail"] != "-"){
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", getDB["voice_detail"]), LoadVoiceAssetMix);  //만드라 표시
		}else{
			ChangeMandrakeMixInfo();
		}
	}
	
	void LoadVoiceAssetMix(AssetBundle tmp_AssetBundle){
		voice_clip = tmp_AssetBundle.Load(getDB["voice_detail"]) as AudioClip;
		Memory.Instance.get_AssetBundle_VoiceDetail = tmp_AssetBundle;
		ChangeMandrakeMixInfo();
	}
	
	void ShowMandrake(AssetBundle tmp_AssetBundle){
		//create jacket sprite 
		object asset = ( tmp_AssetBundle.Load( string.Format("atlas_mand_group{0}",getDB["group"]) , typeof( tk2dSpriteCollectionData ) ) );
		tk2dSpriteCollectionData collection = ( asset as tk2dSpriteCollectionData );
		List<object> dats = new List<object>();
		List<object> mats = new List<object>();
		
		for(int i=0; i<collection.textures.Length; i++){
			dats.Add(tmp_AssetBundle.Load(string.Format("atlas{0}",i)));
			mats.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material",i)));
		}
		
		mandrake_panel.SetSprite(collection, getDB["sprite"]);
		
		if( this	.twitterImageCommitSettings != null ){
			this.twitterImageCommitSettings.MandrakeImage		= mandrake_panel;
			this.twitterImageCommitSettings.MandrakeImageName	= getDB["sprite"];
		}

		Memory.Instance.get_AssetBundle_MandrakeDetail = tmp_AssetBundle;

		ChangeMandrakeInfo();
	}
	
	//만드라 정보 변경
	void ChangeMandrakeInfo(){								//데이터에 따른 등급표시
		if(getDB["grade"] == "0"){		//0은 안보임
			grid_panel.SetActive(false);
		}else{
			for(int i=1; i<=grid_panel.transform.childCount; i++){
				if(i <= getDB["grade"].ToInt()){
					grid_panel.transform.GetChild(i-1).gameObject.SetActive(true);
				}else{
					grid_panel.transform.GetChild(i-1).gameObject.SetActive(false);
				}
			}
			grid_panel.GetComponent<UIGrid>().repositionNow = true;
		}
		string text_number = string.Format(msystem.TextLoad(107),getDB["no"],getDB["category_name"]);
		string text_discript = OwlDataAssetManager.Instance.FindData("db_seed_list","item_id",getDB["group"])[0]["discript_1"];
		label_no_group.Text				= string.Format("{0}{1}{2}", text_number, System.Environment.NewLine, text_discript);		//그룹 넘버
		label_title.Text				= getDB["character_title"];		//캐릭터 설명
		label_name.Text					= getDB["character_name"];		//캐릭터 이름
		label_coin_harvest.Text			= string.Format(msystem.TextLoad(148),getDB["coin"], msystem.GetMandCount(get_mandrake_type, getDB["id"].ToInt()));		//코인 수확량
		label_info1.Text				= getDB["dis1"].Replace("/n", System.Environment.NewLine);		//첫번째 설명
		label_info2.Text				= getDB["dis2"].Replace("/n", System.Environment.NewLine);		//두번째 설명
		if(getDB["time"].ToInt() >= 60){
			label_time.Text					= string.Format(msystem.TextLoad(150),Mathf.CeilToInt(getDB["time"].ToSingle() / (float)60));		//결실 시간
		}else{
			label_time.Text					= string.Format(msystem.TextLoad(149),getDB["time"]);
		}

		if(get_mandrake_type == 0){
			normal_only.SetActive(true);
			rare_icon.SetActive(false);

			int harvestCount			= msystem.GetMandCount(get_mandrake_type, getDB["id"].ToInt());
			float masterCount			= getDB["master_count"].ToSingle();

			label_master.Text				= string.Format(msystem.TextLoad(151),harvestCount, masterCount);		//현재 수집량
			if(harvestCount >= masterCount){
				gauge_master.dimensions		= new Vector2(150, 18);
			}else{
				gauge_master.dimensions		= new Vector2((harvestCount / masterCount) * 130 + 20, 18);
			}
		}else{
			normal_only.SetActive(false);
			rare_icon.SetActive(true);
		}
		
		if(getDB["no"] == "event"){
			rare_icon.GetComponent<tk2dBaseSprite>().SetSprite("UI_event_icon");
		}

		if(getDB["ci_logo"] != "null"){
			ReloadTexture(getDB["ci_logo"]);
		}else{
			Destroy(logo_image);
		}
		
		if(getDB["voice_detail"] != "-"){
			obj_voice_actor.SetActive(true);
			label_voice_actor.Text			= getDB["voice_actor"];
		}else{
			obj_voice_actor.SetActive(false);
		}
		
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	void ChangeMandrakeMixInfo(){
		if(getDB["grade"] == "0"){		//0은 안보임
			grid_panel.SetActive(false);
		}else{
			for(int i=1; i<=grid_panel.transform.childCount; i++){
				if(i <= getDB["grade"].ToInt()){
					grid_panel.transform.GetChild(i-1).gameObject.SetActive(true);
				}else{
					grid_panel.transform.GetChild(i-1).gameObject.SetActive(false);
				}
			}
			grid_panel.GetComponent<UIGrid>().repositionNow = true;
		}
		string text_number = string.Format(msystem.TextLoad(107),getDB["no"],getDB["category_name"]);
		string text_discript = OwlDataAssetManager.Instance.FindData("db_seed_list","item_id",getDB["group"])[0]["discript_1"];
		label_no_group.Text				= string.Format("{0}{1}{2}", text_number, System.Environment.NewLine, text_discript);		//그룹 넘버
		label_title.Text				= getDB["character_title"];		//캐릭터 설명
		label_name.Text					= getDB["character_name"];		//캐릭터 이름
		label_info1.Text				= getDB["dis1"].Replace("/n", System.Environment.NewLine);		//첫번째 설명
		label_info2.Text				= getDB["dis2"].Replace("/n", System.Environment.NewLine);		//두번째 설명
		
		if(getDB["ci_logo"] != "null"){
			ReloadTexture(getDB["ci_logo"]);
		}else{
			Destroy(logo_image);
		}

		if(getDB["no"] == "event"){
			rare_icon.GetComponent<tk2dBaseSprite>().SetSprite("UI_event_icon");
		}

		if(getDB["voice_detail"] != "-"){
			obj_voice_actor.SetActive(true);
			label_voice_actor.Text			= getDB["voice_actor"];
		}else{
			obj_voice_actor.SetActive(false);
		}
		
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void CloseWin() {
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	void ResetBackbutton(){
		Memory.Instance.BackButton = false;
	}
	
	void UnloadAsset(){
		if(Memory.Instance.get_AssetBundle_MandrakeDetail != null){
			Memory.Instance.get_AssetBundle_MandrakeDetail.Unload(true);
		}
		
		if(Memory.Instance.get_AssetBundle_VoiceDetail != null){
			Memory.Instance.get_AssetBundle_VoiceDetail.Unload(true);
		}
		#if UNITY_EDITOR
		Resources.UnloadUnusedAssets();
		#endif
	}

	public void ReloadTexture(string load_logo){
		string imageUrl = string.Format("{0}/{1}/{2}.png",Memory.Instance.serverUrl_Resource,msystem.SettingDevLoad("LogoResourceFolder"), load_logo);
		var wig = GetComponent<WebImageDownLoader>();
		wig.Load(imageUrl, dlg_ReloadTexture, dlg_Fail);
	}
	
	private void dlg_Fail(string arg_error){
		Destroy(logo_image);
	}
	
	private void dlg_ReloadTexture(Texture2D arg_Texture){
		logo_image.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmTexture("Texture").Value = arg_Texture;
		logo_image.GetComponent<PlayMakerFSM>().Fsm.Event("set_texture");
	}
	
	void OpenLogoLink(){
		if(getDB["url"] != "null"){
			Application.OpenURL(getDB["url"]);
		}
	}
	
	void VoiceHarvest(){
		if(getDB["voice"] != "-"){
			int channel = SoundManager.GetSingleton().PlayClip(harvest_clip);
			SoundManager.GetSingleton().SetVolume(channel, Memory.Instance.VolumeVOICE);
		}
	}
	
	void VoicePlay(){
		if(getDB["voice"] != "-"){
			if(voice_clip == null){
				UpdateStart_VoiceFiles();
			}else{
				StartVoicePlay();
			}
		}
	}
	
	/************************** 회수 팝업 시스템 **************************************/
	public GameObject Panel_Voice_Check;
	public tk2dSlicedSprite Object_Voice_Check_bar;
	
	bool voice_download = false;
	bool voice_check = false;
	AssetBundleLoader AB_loader_voice;
	
	void Awake(){
		Panel_Voice_Check.transform.localScale = new Vector3(0,0,0);
	}
	
	void UpdateStart_VoiceFiles(){
		Panel_Voice_Check.transform.localScale = new Vector3(1,1,1);
		AB_loader_voice = GetComponent<AssetBundleLoader>();
		AB_loader_voice.SetUpdateListFile(Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder, string.Format("{0}.cfg",getDB["voice_detail"]));
		AB_loader_voice.LoadAssetBundles(UpdateStart_VoiceFiles);
		voice_download = true;
	}

	void Update(){
		if(voice_download && voice_check == false){
			if(AB_loader_voice.GetCurrentLoadingFile_Name() != null){
				Object_Voice_Check_bar.dimensions			= new Vector2((AB_loader_voice.GetCurrentLoadingFile_Progress() * (float)1416 + 20), 20);
			}
			
			if(AB_loader_voice.GetLoadedFileNumber() == AB_loader_voice.GetTotalFileNumberToLoad()){
				LoadVoiceAsset();
				voice_check = true;
			}
		}
	}
	
	void LoadVoiceAsset(){
		Panel_Voice_Check.transform.localScale = new Vector3(0,0,0);
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d",getDB["voice_detail"]), LoadVoiceAssetComplete);
	}
	
	void LoadVoiceAssetComplete(AssetBundle tmp_AssetBundle){
		voice_clip = tmp_AssetBundle.Load(getDB["voice_detail"]) as AudioClip;
		Memory.Instance.get_AssetBundle_VoiceDetail = tmp_AssetBundle;
		GetComponent<AssetBundleLoader>().MarkingBackupSkipAttr();
		StartVoicePlay();
	}
	
	void StartVoicePlay(){
		if(get_voice_chanel > 0){
			SoundManager.GetSingleton().StopChannel(get_voice_chanel);
		}
		get_voice_chanel = SoundManager.GetSingleton().PlayClip(voice_clip);
		SoundManager.GetSingleton().SetVolume(get_voice_chanel, Memory.Instance.VolumeVOICE);
	}
	
	bool CanPostToTwitter( ref double past ){
		double needs = msystem.SettingLoad("minimum_twitter_post_mins").ToDouble();

		DateTime lastTime = new DateTime();
		if(string.IsNullOrEmpty(Memory.Instance.EncryptedLastTimeOfRewardingTwitterPost))
			Memory.Instance.EncryptedLastTimeOfRewardingTwitterPost	= Load.LoadString("EncryptedLastTimeOfRewardingTwitterPost");
		if(string.IsNullOrEmpty(Memory.Instance.EncryptedLastTimeOfRewardingTwitterPost))
			return true;
		lastTime	= DateTime.FromBinary(new SimpleAES().Decrypt(Memory.Instance.EncryptedLastTimeOfRewardingTwitterPost).ToInt64());

		if( ServerClock.GetInstance().IsSynced ) {
			TimeSpan diff	= ServerClock.GetInstance().Now - lastTime;
			past			= diff.TotalMinutes;

			if( past >= needs )	return true;	else return false;
		}
		else {
			Debug.Log("please try later...");
			return false;
		}
	}

	void PostToTwitter () {
		if( script_bridge_Util.IsAppInstalled("com.twitter.android", "twitter://") ) {
			m_UI_PostToTwitterButtonGroup.Enabled = false;

			Main_Control.GetInstance().ShowSnsScreenShot(true);
			GameObject snsScreenShotObject = Main_Control.GetInstance().GetSnsScreenShotObject();
			TwitterImageCommitter committer = snsScreenShotObject.GetComponent<TwitterImageCommitter>();

			this.twitterImageCommitSettings.CategoryText	= label_title.Text;
			this.twitterImageCommitSettings.GroupText		= label_no_group.Text;
			this.twitterImageCommitSettings.NameText		= label_name.Text;

			committer.Do(
				this.twitterImageCommitSettings,
				/*success*/
				()=>{
					m_UI_PostToTwitterButtonGroup.Enabled = false;

					Memory.Instance.EncryptedLastTimeOfRewardingTwitterPost	= new SimpleAES().Encrypt(ServerClock.GetInstance().Now.ToBinary().ToString());
					Save.SaveString("EncryptedLastTimeOfRewardingTwitterPost", Memory.Instance.EncryptedLastTimeOfRewardingTwitterPost);
				},
				/*fail*/
				()=>{
					m_UI_PostToTwitterButtonGroup.Enabled = true;
				}
			);
		}
		else {
			if(	Application.platform == RuntimePlatform.Android ) {
				Main_Control.GetInstance().Confirm(msystem.TextLoad(456), msystem.TextLoad(3), this.gameObject, "OnInstallTwitterConfirm", "OnInstallTwitterCancel");
			}
			else if(	Application.platform == RuntimePlatform.IPhonePlayer ) {
				Main_Control.GetInstance().Confirm(msystem.TextLoad(456), msystem.TextLoad(3), this.gameObject, "OnInstallTwitterConfirm", "OnInstallTwitterCancel");
			}
			else{
				Debug.Log("post twitter");
			}
		}
	}
	
	public void OnTouchPostTwitter () {
		double needs = msystem.SettingLoad("minimum_twitter_post_mins").ToDouble();
		double past = 0;

		if( CanPostToTwitter( ref past ) ) {
			if( m_UI_PostToTwitterButtonGroup.Enabled ) {
				PostToTwitter();
			}
			else {
				Debug.Log("OnTouchPostTwitter : try again.");
				Main_Control.GetInstance().MsgBox( msystem.TextLoad(458) , msystem.TextLoad(3), 0, string.Empty);
				m_UI_PostToTwitterButtonGroup.Enabled = true;
			}
		}
		else if( !ServerClock.GetInstance().IsSynced ) {
			Main_Control.GetInstance().MsgBox( msystem.TextLoad(458) , msystem.TextLoad(3), 0, string.Empty);
		}
		else {
			double left = needs - past;
			Debug.Log(string.Format("OnTouchPostTwitter : not yet = {0} min left.", left));
			if (left >= 60)
			{
				Main_Control.GetInstance().Alert(string.Format(msystem.TextLoad(452) , (int)(left/60)), msystem.TextLoad(3), 0, string.Empty);
			}
			else
			{
				Main_Control.GetInstance().Alert(string.Format(msystem.TextLoad(453) , ((int)left+1)), msystem.TextLoad(3), 0, string.Empty);
			}
		}
	}

	public void OnInstallTwitterConfirm(){
		if(	Application.platform == RuntimePlatform.Android ) {
			Application.OpenURL(msystem.SettingLoad("url_twitter_android"));
		}
		else if(	Application.platform == RuntimePlatform.IPhonePlayer ) {
			Application.OpenURL(msystem.SettingLoad("url_twitter_ios"));
		}
		else{
			Debug.Log("post twitter");
		}
	}
	
	public void OnInstallTwitterCancel(){
	}
}
