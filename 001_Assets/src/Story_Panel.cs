/*
 * Plays a story scene. ShowStory resets state, loads the story row and its dialogue rows from the
 * local data tables, and checks whether the story's voice bundle is already on the device to
 * decide which start buttons appear. Each start path then chains asynchronous bundle loads through
 * callbacks (optional voice pack, then background, then character group), ending in StartStory.
 * Dialogue advances one row per ShowStoryDetail call, driven by Story_Page and guarded by
 * story_end. Loaded bundles are parked in Memory and released by UnloadAsset, which also notifies
 * the optional target given to ShowStoryTypeMsg.
 */
using UnityEngine;
using OwlDataAssetComponent;

public class Story_Panel : MonoBehaviour {

	public SysFontText Object_Title_title;				// 스토리 제목 복사

	public GameObject Object_Story_Panel;
	public tk2dBaseSprite Object_Story_BG;
	public tk2dBaseSprite Object_Story_Mandrake_1;
	public tk2dBaseSprite Object_Story_Mandrake_2;
	public tk2dBaseSprite Object_Story_Mandrake_3;
	public SysFontText Object_Story_Name;
	public SysFontText Object_Story_Talk;
	public SysFontText Object_Story_Title;

	public GameObject Object_Finish_Panel;

	public GameObject Object_Button_Start_DownAsset;
	public GameObject Object_Button_Start_NotDownAsset;
	public GameObject Object_Button_Start_AleadyDownAsset;

	/// <summary>
	/// getDB holds the db_story_list rows matching the story id and is read only at index 0;
	/// getDetailDB holds that story's dialogue rows, indexed 0..Count-1 in page order.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, string>> getDB;
	private System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, string>> getDetailDB;

	/// <summary>
	/// Index of the dialogue row being shown; reaching getDetailDB.Count ends the story.
	/// </summary>
	int Story_Page;

	/// <summary>
	/// Illustration to open on close; 0 means none.
	/// </summary>
	int get_after_illust_id;

	/// <summary>
	/// Set once the story has ended or been closed; after that, StoryNext, StorySkip and StoryClose
	/// do nothing.
	/// </summary>
	bool story_end;

	bool get_illust_first;

	GameObject set_target = null;

	string set_msg = null;

	public void ShowStoryTypeMsg(int item_id, int after_illust_id, GameObject a_target, string a_msg)
	{
		// Stored for UnloadAsset, which sends a_msg to a_target after the bundles are released.
		set_target = a_target;
		set_msg = a_msg;

		ShowStory(item_id, after_illust_id);
	}

	private void HideStartButton()
	{
		Object_Button_Start_DownAsset.gameObject.SetActive(false);
		Object_Button_Start_NotDownAsset.gameObject.SetActive(false);
		Object_Button_Start_AleadyDownAsset.gameObject.SetActive(false);
	}

	public void ShowStory(int item_id, int after_illust_id, bool illust_first = false) {

		// Voice playback stays off until UpdateStart_VoiceFiles turns it on, and the download
		// progress panel is collapsed to zero scale.
		Memory.Instance.VoicePlayState = false;
		Panel_Voice_Check.transform.localScale = new Vector3(0f,0f,0f);

		Object_Finish_Panel.SetActive (false);

		HideStartButton();

		get_illust_first = illust_first;

		get_after_illust_id = after_illust_id;

		Story_Page = 0;
		story_end = false;
		// The main BGM channel drops to near silence while the story runs; CloseWin resumes it.
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound> ().SetVolume (Memory.Instance.MainBGM_Chanel, 0.0001f, 0f);

		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (11);

		getDB = OwlDataAssetManager.Instance.FindData("db_story_list", "id", item_id.ToString());
		// Dialogue rows are found through the key column of the story row, so the story id must
		// exist in db_story_list.
		getDetailDB = OwlDataAssetManager.Instance.FindData("db_story_detail", "key", getDB[0]["key"]);

		now_story_id = item_id;

		Object_Title_title.Text = getDB [0] ["name"];
		Object_Story_Title.Text = getDB [0] ["name"];

		CheckVoiceFile ();
	}

	private void CheckVoiceFile()
	{
		// Story 1, and stories whose voice_asset is "-", skip the file check and go straight to
		// the already-downloaded button.
		if(now_story_id == 1)
		{
			VoiceAssetFileResult(true);
		}
		else
		{
			// 에셋 다운체크
			if(getDB[0]["voice_asset"] == "-")
			{
				VoiceAssetFileResult(true);
			}
			else
			{
				// Looks for <persistentDataPath>/<voice_asset>.unity3d on the device; the result
				// comes back in VoiceAssetFileResult.
				string condition = string.Format("file://{0}/{1}.unity3d", Application.persistentDataPath, getDB[0]["voice_asset"]);
				GetComponent<CheckLocalFile>().CheckFile(condition, VoiceAssetFileResult);
			}
		}
	}

	private void VoiceAssetFileResult(bool arg_result)
	{
		// If the file is found, one start button appears. If not, the player chooses between
		// downloading the voice pack and starting without it.
		if(arg_result == true)
		{
			Object_Button_Start_AleadyDownAsset.gameObject.SetActive(true);
		}
		else
		{
			Object_Button_Start_DownAsset.gameObject.SetActive(true);
			Object_Button_Start_NotDownAsset.gameObject.SetActive(true);
		}

		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	private void StartStory_AleadyDownAsset()
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);

		HideStartButton();

		// Story 1 uses the VoiceStory01 clips already held in Memory instead of a bundle.
		if(now_story_id == 1)
		{
			Memory.Instance.VoiceStory = Memory.Instance.VoiceStory01;

			DownloadStoryBG();
		}
		else
		{
			if(getDB[0]["voice_asset"] == "-")
			{
				DownloadStoryBG();
			}
			else
			{
				// For a story with a voice pack, this path runs the same loading as a fresh
				// download, via UpdateStart_VoiceFiles.
				UpdateStart_VoiceFiles();
			}
		}
	}

	private void StartStory_DownAsset()	// 다운로드 받기
	{
		// Confirm hands over UpdateStart_VoiceFiles and CheckVoiceFile as the method names for the
		// two choices, so declining re-runs the file check and restores the start buttons.
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(485), msystem.TextLoad(3), gameObject, "UpdateStart_VoiceFiles", "CheckVoiceFile", true);
	}

	private void StartStory_NotDownAsset()	// 게임 바로하기
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);

		HideStartButton();

		// Skips the voice pack; VoicePlayState stays false, so only story 1 plays voices.
		DownloadStoryBG();
	}


	// 업데이트 시작

	private void UpdateStart_VoiceFiles()
	{
		HideStartButton();

		Memory.Instance.VoicePlayState = true;
		Panel_Voice_Check.transform.localScale = new Vector3(1f,1f,1f);

		AB_loader_voice = GetComponent<AssetBundleLoader>();
		// The loader reads its file list from <voice_asset>.cfg on the resource server, under the
		// asset bundle folder.
		AB_loader_voice.SetUpdateListFile(Memory.Instance.serverUrl_Resource, Memory.Instance.AssetBundlesFolder, string.Format("{0}.cfg", getDB[0]["voice_asset"]));
		AB_loader_voice.LoadAssetBundles(UpdateStart_VoiceFiles);

		voice_download = true;
	}

	//강제 로딩 시작
	private void UpdateForce_VoiceFiles()
	{
		// Clearing voice_check lets Update poll again and call LoadVoiceAsset once more when the
		// forced load completes.
		voice_download = true;
		voice_check = false;
		AB_loader_voice.ForceLoadAssetBundles();
	}

	/// <summary>
	/// voice_download turns polling on; voice_check stops it after LoadVoiceAsset has been called,
	/// so completion is handled once per load.
	/// </summary>
	bool voice_download = false;
	bool voice_check = false;

	public GameObject Panel_Voice_Check;
	public tk2dSlicedSprite Object_Voice_Check_bar;

	AssetBundleLoader AB_loader_voice;
	int now_story_id;

	void Update() {
		if(voice_download == true)
		{
			if(voice_check == false)
			{
				if(AB_loader_voice.GetCurrentLoadingFile_Name() != null)
				{
					// Bar width is progress × 1416 + 20, so 0 gives 20 and 0.5 gives 728;
					// LoadVoiceAsset later sets the full 1436.
					Object_Voice_Check_bar.dimensions = new Vector2(AB_loader_voice.GetCurrentLoadingFile_Progress() * 1416.0f + 20.0f, 20.0f);
				}

				// When the loaded count reaches the total, the voice bundle is opened and
				// voice_check stops further checks.
				if(AB_loader_voice.GetLoadedFileNumber() == AB_loader_voice.GetTotalFileNumberToLoad())
				{
					LoadVoiceAsset();

					voice_check = true;
				}
			}
		}
	}

	void LoadVoiceAsset() {
		GetComponent<AssetBundleLoader>().MarkingBackupSkipAttr();

		Object_Voice_Check_bar.dimensions = new Vector2(1436.0f, 20.0f);
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", getDB[0]["voice_asset"]), LoadVoiceAssetComplete);
	}

	void LoadVoiceAssetComplete(AssetBundle tmp_AssetBundle) {
		// A fresh clip table replaces whatever VoiceStory held, keyed by each row's voice name.
		Memory.Instance.VoiceStory = new System.Collections.Generic.Dictionary<string, AudioClip>();
		for(int i=0; i<getDetailDB.Count; i++) {
			// Rows that share a voice name reuse one clip; without this check, Dictionary.Add
			// would throw on the duplicate key.
			if (!Memory.Instance.VoiceStory.ContainsKey (getDetailDB [i] ["voice"])) {
				Memory.Instance.VoiceStory.Add(getDetailDB[i]["voice"], tmp_AssetBundle.Load(getDetailDB [i] ["voice"]) as AudioClip);
			}
		}

		Memory.Instance.get_AssetBundle_StoryVoice = tmp_AssetBundle;
		DownloadStoryBG();
	}

	void DownloadStoryBG() {

		Panel_Voice_Check.transform.localScale = new Vector3(0f,0f,0f);

		// The bundle name comes from the story row's story_bg_no; for example, "3" gives
		// story_bg_3.unity3d, atlas atlas_story_bg_3 and sprite story_bg_3.
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("story_bg_{0}.unity3d", getDB[0]["story_bg_no"]), LoadBGAssetComplete);
	}

	void LoadBGAssetComplete(AssetBundle tmp_AssetBundle) {
		tk2dSpriteCollectionData textureAtlasDefinition = tmp_AssetBundle.Load(string.Format("atlas_story_bg_{0}", getDB[0]["story_bg_no"]), typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		
		var atlasTextures = new System.Collections.Generic.List<object>();
		var atlasMaterial = new System.Collections.Generic.List<object>();
		// Loads every texture and material the atlas lists from the same bundle, named atlas0,
		// atlas0 material, atlas1 and so on.
		for (int i = 0; i < textureAtlasDefinition.textures.Length; i++)
		{
			atlasTextures.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
			atlasMaterial.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
		}
		
		Object_Story_BG.SetSprite(textureAtlasDefinition, string.Format("story_bg_{0}", getDB[0]["story_bg_no"]));

		Memory.Instance.get_AssetBundle_StoryBG = tmp_AssetBundle;

		// The background loads before the character group; ShowMandrake is the next step of the
		// chain.
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("mand_group_{0}.unity3d", getDB[0]["group"]), ShowMandrake);
	}

	void ShowMandrake(AssetBundle tmp_AssetBundle) {
		
		// The names differ: group "2" loads bundle mand_group_2.unity3d but atlas
		// atlas_mand_group2, with no underscore.
		tk2dSpriteCollectionData textureAtlasDefinition = tmp_AssetBundle.Load(string.Format("atlas_mand_group{0}", getDB[0]["group"]), typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		var atlasTextures = new System.Collections.Generic.List<object>();
		var atlasMaterial = new System.Collections.Generic.List<object>();
		for (int i = 0; i < textureAtlasDefinition.textures.Length; i++)
		{
			atlasTextures.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
			atlasMaterial.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
		}
		
		// Binds all three cut-in sprites to the group atlas at sprite index 0, so later name-only
		// SetSprite calls in ShowStoryDetail look names up in this atlas.
		Object_Story_Mandrake_1.SetSprite(textureAtlasDefinition, 0);
		Object_Story_Mandrake_2.SetSprite(textureAtlasDefinition, 0);
		Object_Story_Mandrake_3.SetSprite(textureAtlasDefinition, 0);

		Memory.Instance.get_AssetBundle_StoryMand = tmp_AssetBundle;

		StartStory();
	}

	void StartStory() {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlayBGM_ID (3);
		GetComponent<PlayMakerFSM>().Fsm.Event("start_story");
	}

	void ShowStoryDetail() {
		// Past the last row (also reached by StorySkip), the finish panel is shown and story_end
		// blocks further input.
		if (Story_Page >= getDetailDB.Count) {
			ShowFinish();
			story_end = true;
		} else {

			// 컷인 1

			if (getDetailDB [Story_Page] ["cutin_image1"] != "-") {

				// With an image present: fx "-" shows the sprite at full scale with the default
				// event; fx "fade_in" starts it at zero scale and fires fade_in; any other fx
				// shows it at full scale and fires that fx name as the event. Slots 2 and 3 follow
				// the same rules.
				if (getDetailDB [Story_Page] ["cutin_fx1"] != "-") {
					if (getDetailDB [Story_Page] ["cutin_fx1"] == "fade_in") {
						Object_Story_Mandrake_1.transform.localScale = new Vector3 (0f, 0f, 0f);
					}
					else {
						Object_Story_Mandrake_1.transform.localScale = new Vector3 (1f, 1f, 1f);
					}

					Object_Story_Mandrake_1.GetComponent<PlayMakerFSM>().Fsm.Event (getDetailDB [Story_Page] ["cutin_fx1"]);
				} else {
					Object_Story_Mandrake_1.transform.localScale = new Vector3 (1f, 1f, 1f);
					Object_Story_Mandrake_1.GetComponent<PlayMakerFSM>().Fsm.Event("default");
				}
				// The sprite is looked up by name in the group atlas bound by ShowMandrake.
				Object_Story_Mandrake_1.SetSprite (getDetailDB [Story_Page] ["cutin_image1"]);
			} else {
				// Image "-" hides the slot by setting zero scale and resets its FSM to default.
				Object_Story_Mandrake_1.transform.localScale = new Vector3 (0f, 0f, 0f);
				Object_Story_Mandrake_1.GetComponent<PlayMakerFSM>().Fsm.Event("default");
			}

			// 컷인 2

			if (getDetailDB [Story_Page] ["cutin_image2"] != "-") {
				
				if (getDetailDB [Story_Page] ["cutin_fx2"] != "-") {
					if (getDetailDB [Story_Page] ["cutin_fx2"] == "fade_in") {
						Object_Story_Mandrake_2.transform.localScale = new Vector3 (0f, 0f, 0f);
					}
					else {
						Object_Story_Mandrake_2.transform.localScale = new Vector3 (1f, 1f, 1f);
					}

					Object_Story_Mandrake_2.GetComponent<PlayMakerFSM>().Fsm.Event (getDetailDB [Story_Page] ["cutin_fx2"]);
				} else {
					Object_Story_Mandrake_2.transform.localScale = new Vector3 (1f, 1f, 1f);
					Object_Story_Mandrake_2.GetComponent<PlayMakerFSM>().Fsm.Event("default");
				}
				Object_Story_Mandrake_2.SetSprite (getDetailDB [Story_Page] ["cutin_image2"]);
			} else {
				Object_Story_Mandrake_2.transform.localScale = new Vector3 (0f, 0f, 0f);
				Object_Story_Mandrake_2.GetComponent<PlayMakerFSM>().Fsm.Event("default");
			}
			// 컷인 3

			if (getDetailDB [Story_Page] ["cutin_image3"] != "-") {
				
				if (getDetailDB [Story_Page] ["cutin_fx3"] != "-") {
					if (getDetailDB [Story_Page] ["cutin_fx3"] == "fade_in") {
						Object_Story_Mandrake_3.transform.localScale = new Vector3 (0f, 0f, 0f);
					}
					else {
						Object_Story_Mandrake_3.transform.localScale = new Vector3 (1f, 1f, 1f);
					}

					Object_Story_Mandrake_3.GetComponent<PlayMakerFSM>().Fsm.Event (getDetailDB [Story_Page] ["cutin_fx3"]);
				} else {
					Object_Story_Mandrake_3.transform.localScale = new Vector3 (1f, 1f, 1f);
					Object_Story_Mandrake_3.GetComponent<PlayMakerFSM>().Fsm.Event("default");
				}
				Object_Story_Mandrake_3.SetSprite (getDetailDB [Story_Page] ["cutin_image3"]);
			} else {
				Object_Story_Mandrake_3.transform.localScale = new Vector3 (0f, 0f, 0f);
				Object_Story_Mandrake_3.GetComponent<PlayMakerFSM>().Fsm.Event("default");
			}

			// 스토리 패널 토크 방향

			Object_Story_Panel.GetComponent<PlayMakerFSM>().Fsm.Event (getDetailDB [Story_Page] ["talk_target"]);

			// 스토리 텍스트 출력

			Object_Story_Name.Text = getDetailDB [Story_Page] ["name"].Replace ("[user]", System.Environment.NewLine);
			// Literal "/n" in the text becomes a line break, as does the [user] token in both name
			// and text.
			string story_text = getDetailDB [Story_Page] ["text"].Replace ("/n", System.Environment.NewLine);
			Object_Story_Talk.Text = story_text.Replace ("[user]", System.Environment.NewLine);
			
			// Voices play for story 1 or after a voice pack load, and only when both the story and
			// the row name a voice, meaning neither is "-".
			if(now_story_id == 1 || Memory.Instance.VoicePlayState == true)
			{
				if (getDB [0] ["voice_asset"] != "-" && getDetailDB [Story_Page] ["voice"] != "-") {
					GameObject.Find ("soundControl").GetComponent<System_Sound> ().PlaySE_Talk (getDetailDB [Story_Page] ["voice"]);
				}
			}
		}
	}

	void StoryNext() {

		if(story_end == false)
		{
			GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);
			
			Story_Page ++;
			
			ShowStoryDetail();
		}
	}

	void JumpSE() {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (12);
	}

	void ShowFinish() {

		// Stops a voice line that may still be playing, under the same condition that starts them.
		if(now_story_id == 1 || Memory.Instance.VoicePlayState == true)
		{
			GameObject.Find ("soundControl").GetComponent<System_Sound>().PlaySE_TalkStop();
		}

		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlayBGM_Stop ();
		
		Object_Finish_Panel.SetActive (true);
		
		Object_Finish_Panel.GetComponent<PlayMakerFSM>().Fsm.Event("start");
	}

	void StorySkip() {
		if(story_end == false)
		{
			GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);
			
			// Jumping to Count makes ShowStoryDetail take the finish branch at once.
			Story_Page = getDetailDB.Count;
			
			ShowStoryDetail();
		}
	}

	void StoryClose() {

		// Works only before the end: once ShowFinish has set story_end, this does nothing.
		if(story_end == false)
		{
			CloseWin();

			story_end = true;
		}
	}
	
	void CloseWin() {

		// A nonzero id opens that illustration's detail panel, passing the illust_first flag given
		// to ShowStory.
		if(get_after_illust_id != 0)
		{
			GameObject obj_sceneControl = GameObject.Find("sceneControl");

			obj_sceneControl.GetComponent<sceneControl>().Open_DetailIllustPanel(get_after_illust_id.ToString(), get_illust_first);
		}

		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_ResumeMain();

		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	void UnloadAsset()
	{
		if(Memory.Instance.get_AssetBundle_StoryBG != null)
		{
			// Unload(true) also destroys objects loaded from the bundle, including the clips and
			// atlases in use.
			Memory.Instance.get_AssetBundle_StoryBG.Unload(true);
		}

		if(Memory.Instance.get_AssetBundle_StoryMand != null)
		{
			Memory.Instance.get_AssetBundle_StoryMand.Unload(true);
		}

		if(Memory.Instance.get_AssetBundle_StoryVoice != null)
		{
			Memory.Instance.get_AssetBundle_StoryVoice.Unload(true);
		}
		
		// Notifies the caller of ShowStoryTypeMsg; DontRequireReceiver avoids an error when no
		// method by that name exists.
		if(set_target != null)
		{
			set_target.SendMessage(set_msg, SendMessageOptions.DontRequireReceiver);
		}
	}

	

}
