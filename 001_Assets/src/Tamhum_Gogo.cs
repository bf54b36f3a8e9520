/*
 * Runs the window for one exploration that is under way: it shows who went where, counts down to
 * the finish, and lets the player cancel, finish early for a price, or collect the reward.
 * ShowWindow fills the user list and starts a serial chain of asset loads: background, then one
 * animation bundle per character slot, then the voice clips, and only then hides the loading
 * screen and picks the buttons. Update drives the countdown from Finish_Time. Cancel and complete
 * go to the server through callbacks. The reward fields and explored count kept from ShowWindow
 * are echoed back in those requests.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System;
using System.Xml;
using System.Collections.Generic;
using Veltalor;
using IgaworksUnityAOS;
using Syderex.CodeExtensions;
using OwlDataAssetComponent;

/// <summary>
/// Character slots and focus markers are filled by index into setUserList. Index 0 is always the
/// player and each following index is one helper, so the number of users must not exceed the five
/// array slots.
/// </summary>
public class Tamhum_Gogo : MonoBehaviour {
	public tk2dBaseSprite Main_Sprite_BG;
	public tk2dBaseSprite FriendInfo_AvataIcon;
	public tk2dTextMesh FriendInfo_MandCount;
	public tk2dTextMesh FriendInfo_IllustCount;
	public SysFontText FriendInfo_UserName;
	public SysFontText FriendInfo_UserComment;
	public GameObject FriendInfo_RequestButton;
	public tk2dBaseSprite FriendInfo_InfoIcon;
	public tk2dTextMesh Main_Label_RestTime;
	public SysFontText Main_Label_TitleText;
	public SysFontText Main_Label_RewardText;
	public SysFontText Main_Label_DisableCanceling;
	public GameObject Main_Button_Cancel;
	public GameObject Main_Button_Instance;
	public GameObject Main_Button_Complete;
	public GameObject[] CharaList = new GameObject[5];
	public GameObject[] CharaFocus = new GameObject[5];

	/// <summary>
	/// Reward and run values copied from the running-explore result in ShowWindow and sent back
	/// unchanged in the complete request.
	/// </summary>
	private int get_reward_item_type;
	private int get_reward_item_id;
	private int get_reward_item_count;
	private int get_explored_count;
	private int get_is_unlimited_type;

	/// <summary>
	/// Single row of db_tamhum_list for this exploration. Every use reads row 0.
	/// </summary>
	private Dictionary<int, Dictionary<string, string>> getTamhumDB;
	/// <summary>
	/// Keyed 0..n. Key 0 is the player's own entry and keys 1..n are helpers. Every entry holds the
	/// same string keys, which the load chain and TouchedChara read.
	/// </summary>
	private Dictionary<int, Dictionary<string, string>> setUserList;
	/// <summary>
	/// Set only after a successful complete. It stops ShowRestTime from touching the buttons, and
	/// it makes UnloadAsset open the story or illustration reward.
	/// </summary>
	private bool tamhum_process_end;
	private DateTime Finish_Time;
	private TimeSpan Check_Time;
	private bool ShowTamhumTime;
	private int PrevTamhumTime;

	/// <summary>
	/// Cursor shared by LoadGroupAsset and the Set*AniGroupAsset methods. It is both the
	/// setUserList key and the CharaList slot being filled.
	/// </summary>
	private int now_load_index;
	private string now_load_group;
	/// <summary>
	/// Groups already requested, so a second user with the same group reuses the cached collection
	/// and clip instead of loading the bundle again.
	/// </summary>
	private List<string> Tamhum_Load_Check;
	private Dictionary<string, object> Asset_Tamhum_Group_col;
	private Dictionary<string, object> Asset_Tamhum_Group_clip;
	/// <summary>
	/// Parallel lists: entry k of load_voice_type tells LoadVoiceDot which table to search for
	/// voice bundle k. The Contains check keeps bundle ids unique.
	/// </summary>
	private List<string> load_voice_dot_id = new List<string>();
	private List<string> load_voice_type = new List<string>();
	private int load_voice_dot_index;

	/// <summary>
	/// Saved by TouchedChara for LoadMandrakeIcon, because the bundle callback only receives the
	/// bundle.
	/// </summary>
	private string load_mandrake_type;
	private string load_mandrake_icon;
	private string load_mandrake_group;

	/// <summary>
	/// Restores the stored notification id so a later cancel or complete can cancel that
	/// notification. It turns the main BGM channel nearly silent and hides every action button
	/// until ShowRestTime decides which to show.
	/// </summary>
	private void Start() {
		Memory.Instance.Push_ID = (int)Storage.Load("PUSHID", 0);
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().SetVolume(Memory.Instance.MainBGM_Chanel, 0.0001f);
		CharaFocusOff();
		Main_Button_Cancel.SetActive(false);
		Main_Button_Instance.SetActive(false);
		Main_Button_Complete.SetActive(false);
		Main_Label_DisableCanceling.gameObject.SetActive(false);
	}

	/// <summary>
	/// Plays the close sound and lets the window's PlayMaker state machine handle closing.
	/// </summary>
	private void CloseWin() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	/// <summary>
	/// Releases the bundles this window loaded. Unload(true) also destroys objects taken from them,
	/// so the cached collections, clips and the load-check list are cleared with them. After a
	/// completed run it opens the reward: a story with its illustration, a story alone, or the
	/// illustration alone. A "-" value means no reward of that kind.
	/// </summary>
	private void UnloadAsset() {
		Memory.Instance.VoiceDot.Clear();
		// The background bundle is set at the start of LoadBGAssetComplete, so a null value means
		// the group load chain never started and the group collections may still be null.
		if(Memory.Instance.get_AssetBundle_TamhumBG != null) {
			Memory.Instance.get_AssetBundle_TamhumBG.Unload(true);
			for(int i = 0; i < Memory.Instance.get_AssetBundle_Tamhum.Count; i++) {
				Memory.Instance.get_AssetBundle_Tamhum[i].Unload(true);
			}
			Memory.Instance.get_AssetBundle_Tamhum.Clear();
			Asset_Tamhum_Group_col.Clear();
			Asset_Tamhum_Group_clip.Clear();
			Tamhum_Load_Check.Clear();
		}

		if(Memory.Instance.get_AssetBundle_VoiceDot.Count > 0) {
			for(int i = 0; i < Memory.Instance.get_AssetBundle_VoiceDot.Count; i++) {
				Memory.Instance.get_AssetBundle_VoiceDot[i].Unload(true);
			}
			Memory.Instance.get_AssetBundle_VoiceDot.Clear();
			Memory.Instance.VoiceDot.Clear();
		}

		// Checked after unloading because the opened panels do not use this window's bundles.
		if(tamhum_process_end) {
			if(getTamhumDB[0]["reward_story"] != "-") {
				if(getTamhumDB[0]["reward_illust"] != "-") {
					GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_StoryPanel(OwlStringExtensions.ToInt(getTamhumDB[0]["reward_story"]), OwlStringExtensions.ToInt(getTamhumDB[0]["reward_illust"]), true);
				}
				else {
					GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_StoryPanel(OwlStringExtensions.ToInt(getTamhumDB[0]["reward_story"]), 0, false);
				}
			}
			else {
				if(getTamhumDB[0]["reward_illust"] != "-") {
					GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_DetailIllustPanel(getTamhumDB[0]["reward_illust"], true);
				}
			}
		}
	}

	/// <summary>
	/// Hides every focus marker so at most one stays lit after TouchedChara turns one on.
	/// </summary>
	private void CharaFocusOff() {
		for(int i = 0; i < CharaFocus.Length; i++) {
			CharaFocus[i].SetActive(false);
		}
	}

	/// <summary>
	/// Entry point for a running exploration. It fills the header text, countdown target and user
	/// list, then hands off to the asset chain through the background bundle callback. Nothing is
	/// shown until LoadBGAssetComplete raises show_win.
	/// </summary>
	public void ShowWindow(GetRunningExploreResult result) {
		Memory.Instance.VoiceDot.Clear();
		getTamhumDB = OwlDataAssetManager.Instance.FindData("db_tamhum_list", "id", result.explore_id.ToString());
		
		// Reward text template 266 gets two arguments: who went (the player's URL-unescaped
		// nickname when go_mand_id is "avata", otherwise the mandrake's title and name) and the
		// area name from db_tamhum_map.
		Main_Label_TitleText.Text = getTamhumDB[0]["name"];

		OwlDataAssetManager owlDataAssetManager = OwlDataAssetManager.Instance;
		string goAreaName = owlDataAssetManager.GetDataById("db_tamhum_map", "area_name", getTamhumDB[0]["area_id"]);
		if (getTamhumDB[0]["go_mand_id"] == "avata") {
			Main_Label_RewardText.Text = string.Format(msystem.TextLoad(266), WWW.UnEscapeURL(Memory.Instance.user_nick), goAreaName);
		}
		 else {
			Dictionary<string, string> getMandrakeData = msystem.GetMandrakeData("0", getTamhumDB[0]["go_mand_id"]);
			string text = string.Format("{0} {1}", getMandrakeData["character_title"], getMandrakeData["character_name"]);
			Main_Label_RewardText.Text = string.Format(msystem.TextLoad(266), text, goAreaName);
		}
		// The server gives seconds left, which become a local wall-clock deadline. For example,
		// left_complete_in_second 3725 means Finish_Time is now plus 1h 2m 5s.
		Finish_Time = DateTime.Now.AddSeconds(result.left_complete_in_second);
		ShowTamhumTime = true;
		get_reward_item_type = result.reward_item_type;
		get_reward_item_id = result.reward_item_id;
		get_reward_item_count = result.reward_item_count;
		get_explored_count = result.explred_count;
		// Stored as 1 or 0 because it is sent as a form string in TamhumComplete.
		if(result.is_unlimited_type) {
			get_is_unlimited_type = 1;
		}
		 else {
			get_is_unlimited_type = 0;
		}
		setUserList = new Dictionary<int, Dictionary<string, string>>();
		// Runs Count+1 times: pass 0 builds the player's entry and pass i builds helper i-1. With
		// two helpers, keys 0, 1 and 2 are added.
		for(int i = 0; i <= result.helper_friend_list.Count; i++) {
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			if(i == 0) {
				dictionary.Add("user_type", "player");
				dictionary.Add("user_key", Memory.Instance.userkey);
				dictionary.Add("user_nick", Memory.Instance.user_nick);
				// When the player went as their own avatar, the character comes from the avatar
				// row. A mix avatar uses its mandrake id directly; a normal one maps the avatar id
				// to a normal mandrake id.
				if(getTamhumDB[0]["go_mand_id"] == "avata") {
					dictionary.Add("user_avata", Memory.Instance.user_avataid);
					Dictionary<string, string> avataData = owlDataAssetManager.FindData("db_avata_icon_list", "id", Memory.Instance.user_avataid)[0];
					Dictionary<string, string> mandrakeData = msystem.GetMandrakeData(avataData["m_type"], avataData["m_id"]);
					if(avataData["type"] == "mix") {
						dictionary.Add("user_chara", mandrakeData["id"]);
						dictionary.Add("user_avata_type", "mix");
					}
					 else {
						dictionary.Add("user_chara", msystem.GetNormalMandIDfromAvata(Memory.Instance.user_avataid));
						dictionary.Add("user_avata_type", "normal");
					}
				}
				 else {
					// When a mandrake went, the avatar is the last row whose type is "mand" and
					// m_type is "0" for that mandrake. If no row matches, it falls back to "1".
					Dictionary<int, Dictionary<string, string>> avataList = owlDataAssetManager.FindData("db_avata_icon_list", "m_id", getTamhumDB[0]["go_mand_id"]);
					string value = "1";
					for(int j = 0; j < avataList.Count; j++) {
						if(avataList[j]["type"] == "mand" && avataList[j]["m_type"] == "0") {
							value = avataList[j]["id"];
						}
					}
					dictionary.Add("user_avata", value);
					dictionary.Add("user_chara", getTamhumDB[0]["go_mand_id"]);
					dictionary.Add("user_avata_type", "normal");
				}
				dictionary.Add("user_mand_count", msystem.GetAllMandrakeCount().ToString());
				dictionary.Add("user_illust_count", msystem.GetIllustHaveCount().ToString());
				dictionary.Add("user_comment", Memory.Instance.user_comment);
				// The player's flag is "0", which never equals the "False" TouchedChara tests for,
				// so the player never gets a friend-request button.
				dictionary.Add("user_is_friend", "0");
			}
			 else {
				dictionary.Add("user_type", "friend");
				dictionary.Add("user_key", result.helper_friend_list[i - 1].user_key.ToString());
				dictionary.Add("user_nick", result.helper_friend_list[i - 1].nick);
				dictionary.Add("user_avata", result.helper_friend_list[i - 1].avata.ToString());
				int avataId = result.helper_friend_list[i - 1].avata;
				// Avatar id 0 has no row in db_avata_icon_list here, so it is looked up as 1. The
				// stored user_avata keeps the raw 0, and TouchedChara repeats the same
				// substitution.
				if(avataId == 0) {
					avataId = 1;
				}
				Dictionary<string, string> avataData = owlDataAssetManager.FindData("db_avata_icon_list", "id", avataId.ToString())[0];
				Dictionary<string, string> mandrakeData = msystem.GetMandrakeData(avataData["m_type"], avataData["m_id"]);
				if(avataData["type"] == "mix") {
					dictionary.Add("user_chara", mandrakeData["id"]);
					dictionary.Add("user_avata_type", "mix");
				}
				 else {
					dictionary.Add("user_chara", msystem.GetNormalMandIDfromAvata(avataId.ToString()));
					dictionary.Add("user_avata_type", "normal");
				}
				dictionary.Add("user_mand_count", result.helper_friend_list[i - 1].cnt_mandrake.ToString());
				dictionary.Add("user_illust_count", result.helper_friend_list[i - 1].cnt_illust.ToString());
				dictionary.Add("user_comment", result.helper_friend_list[i - 1].comment);
				dictionary.Add("user_is_friend", result.helper_friend_list[i - 1].is_my_friend.ToString());
			}
			setUserList.Add(i, dictionary);
		}
		// The background bundle name comes from tamhum_bg_no. The chain continues in
		// LoadBGAssetComplete.
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("story_bg_{0}.unity3d", new object[] {
			getTamhumDB[0]["tamhum_bg_no"]
		}), LoadBGAssetComplete);
	}

	/// <summary>
	/// Builds the background sprite from the bundle's sprite collection, keeps the bundle in Memory
	/// so UnloadAsset can free it, shows the window with sound and BGM 4, then resets the per-slot
	/// load state and starts the character chain at slot 0.
	/// </summary>
	private void LoadBGAssetComplete(AssetBundle tmp_AssetBundle) {
		UnityEngine.Object @object = tmp_AssetBundle.Load(string.Format("atlas_story_bg_{0}", new object[] {
			getTamhumDB[0]["tamhum_bg_no"]
		}), typeof(tk2dSpriteCollectionData));
		tk2dSpriteCollectionData tk2dSpriteCollectionData = @object as tk2dSpriteCollectionData;
		List<UnityEngine.Object> tmp_atlas = new List<UnityEngine.Object>();
		List<UnityEngine.Object> tmp_material = new List<UnityEngine.Object>();
		// Loads each atlas texture and its material by index, one pair per texture the collection
		// lists, while the bundle is open.
		for(int i = 0; i < tk2dSpriteCollectionData.textures.Length; i++) {
			tmp_atlas.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", new object[] {
				i
			})));
			tmp_material.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", new object[] {
				i
			})));
		}
		Main_Sprite_BG.SetSprite(tk2dSpriteCollectionData, string.Format("story_bg_{0}", new object[] {
			getTamhumDB[0]["tamhum_bg_no"]
		}));
		Main_Sprite_BG.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
		Memory.Instance.get_AssetBundle_TamhumBG = tmp_AssetBundle;
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_ID(4);
		// The caches and bundle list are created here, before the first LoadGroupAsset, because
		// the load callbacks and UnloadAsset depend on them.
		now_load_index = 0;
		Tamhum_Load_Check = new List<string>();
		Asset_Tamhum_Group_col = new Dictionary<string, object>();
		Asset_Tamhum_Group_clip = new Dictionary<string, object>();
		Memory.Instance.get_AssetBundle_Tamhum = new List<AssetBundle>();
		LoadGroupAsset();
	}

	/// <summary>
	/// One step of the serial loop over setUserList. It resolves the slot's animation group and
	/// voice bundle, then either requests the group bundle or reuses a cached one. Both paths end
	/// in a Set*AniGroupAsset method, which advances now_load_index and calls back here. When the
	/// index passes the last user, it moves on to the voice loads.
	/// </summary>
	private void LoadGroupAsset() {
		if(now_load_index < setUserList.Count) {
			string text = "normal";
			// A normal avatar uses the mandrake's "group" as bundle ani_group_{group} and is
			// always set up as a normal animation.
			if(setUserList[now_load_index]["user_avata_type"] == "normal") {
				Dictionary<string, string> mandrakeData = msystem.GetMandrakeData("0", setUserList[now_load_index]["user_chara"]);
				now_load_group = mandrakeData["group"];
				if(!load_voice_dot_id.Contains(mandrakeData["voice_dot_asset"])) {
					load_voice_dot_id.Add(mandrakeData["voice_dot_asset"]);
					load_voice_type.Add("normal");
				}
			}
			 else if(setUserList[now_load_index]["user_avata_type"] == "mix") {
				Dictionary<string, string> mandrakeData = msystem.GetMandrakeData("2", setUserList[now_load_index]["user_chara"]);
				if(!load_voice_dot_id.Contains(mandrakeData["voice_dot_asset"])) {
					load_voice_dot_id.Add(mandrakeData["voice_dot_asset"]);
					load_voice_type.Add("mix");
				}
				// For a mix mandrake, attribute "1" plays its own anime_asset. Any other value
				// borrows the parent's animation: a parent of type "2" uses the parent's
				// anime_asset as a mix, and other parents use the parent's normal group.
				// user_chara is replaced by the parent id so the Set method reads the parent's
				// clip names.
				if(mandrakeData["attribute"] == "1") {
					now_load_group = mandrakeData["anime_asset"];
					text = "mix";
				}
				else if(mandrakeData["attribute"] != "1") {
					Dictionary<string, string> mandrakeData2 = msystem.GetMandrakeData(mandrakeData["parent_type"], mandrakeData["parent_id"]);
					if(mandrakeData["parent_type"] == "2") {
						now_load_group = mandrakeData2["anime_asset"];
						setUserList[now_load_index]["user_chara"] = mandrakeData2["id"];
						text = "mix";
					}
					else {
						now_load_group = mandrakeData2["group"];
						setUserList[now_load_index]["user_chara"] = mandrakeData2["id"];
					}
				}
			}
			// Mix bundles are named by anime_asset with no prefix, and normal bundles by
			// ani_group_. The cache key is the group string either way.
			if(text == "normal") {
				if(!Tamhum_Load_Check.Contains(now_load_group)) {
					Tamhum_Load_Check.Add(now_load_group);
					GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("ani_group_{0}.unity3d", new object[] {
						now_load_group
					}), LoadAssetAnimation);
				}
				 else {
					SetAniGroupAsset();
				}
			}
			 else if(text == "mix") {
				if(!Tamhum_Load_Check.Contains(now_load_group)) {
					Tamhum_Load_Check.Add(now_load_group);
					GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", new object[] {
						now_load_group
					}), LoadMixMandAssetEnd);
				}
				 else {
					SetMixAniGroupAsset();
				}
			}
		}
		 else {
			LoadVoiceDotAsset();
		}
	}

	/// <summary>
	/// Callback for a normal group bundle. It caches the sprite collection and the "clip" animation
	/// under the group, keeps the bundle for UnloadAsset, then wires the current slot.
	/// </summary>
	private void LoadAssetAnimation(AssetBundle tmp_AssetBundle) {
		Asset_Tamhum_Group_col.Add(now_load_group, tmp_AssetBundle.Load(string.Format("ani_group_{0}", new object[] {
			now_load_group
		}), typeof(tk2dSpriteCollectionData)));
		Asset_Tamhum_Group_clip.Add(now_load_group, tmp_AssetBundle.Load("clip", typeof(tk2dSpriteAnimation)));
		tk2dSpriteCollectionData tk2dSpriteCollectionData = Asset_Tamhum_Group_col[now_load_group] as tk2dSpriteCollectionData;
		List<UnityEngine.Object> tmp_atlas = new List<UnityEngine.Object>();
		List<UnityEngine.Object> tmp_material = new List<UnityEngine.Object>();
		for(int i = 0; i < tk2dSpriteCollectionData.textures.Length; i++) {
			tmp_atlas.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", new object[] {
				i
			})));
			tmp_material.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", new object[] {
				i
			})));
		}
		Memory.Instance.get_AssetBundle_Tamhum.Add(tmp_AssetBundle);
		SetAniGroupAsset();
	}

	/// <summary>
	/// Same as LoadAssetAnimation for a mix bundle, where the collection asset has the same name as
	/// the bundle. It finishes in SetMixAniGroupAsset.
	/// </summary>
	private void LoadMixMandAssetEnd(AssetBundle tmp_AssetBundle) {
		Asset_Tamhum_Group_col.Add(now_load_group, tmp_AssetBundle.Load(string.Format("{0}", new object[] {
			now_load_group
		}), typeof(tk2dSpriteCollectionData)));
		Asset_Tamhum_Group_clip.Add(now_load_group, tmp_AssetBundle.Load("clip", typeof(tk2dSpriteAnimation)));
		tk2dSpriteCollectionData tk2dSpriteCollectionData = Asset_Tamhum_Group_col[now_load_group] as tk2dSpriteCollectionData;
		List<UnityEngine.Object> tmp_atlas = new List<UnityEngine.Object>();
		List<UnityEngine.Object> tmp_material = new List<UnityEngine.Object>();
		for(int i = 0; i < tk2dSpriteCollectionData.textures.Length; i++) {
			tmp_atlas.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", new object[] {
				i
			})));
			tmp_material.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", new object[] {
				i
			})));
		}
		Memory.Instance.get_AssetBundle_Tamhum.Add(tmp_AssetBundle);
		SetMixAniGroupAsset();
	}

	/// <summary>
	/// Second serial loop, over load_voice_dot_id. An id of "-" has no bundle and is skipped
	/// without a load. After the last id it closes the loading screen and picks the buttons, so the
	/// window is interactive only after every character and voice is ready.
	/// </summary>
	private void LoadVoiceDotAsset() {
		if(load_voice_dot_index < load_voice_dot_id.Count) {
			if(load_voice_dot_id[load_voice_dot_index] != "-") {
				GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", new object[] {
					load_voice_dot_id[load_voice_dot_index]
				}), LoadVoiceDot);
			}
			 else {
				load_voice_dot_index++;
				LoadVoiceDotAsset();
			}
		}
		 else {
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			ShowRestTime();
		}
	}

	/// <summary>
	/// Loads the clips named in the voice_dot column of every table row that uses this bundle. In
	/// the normal table only rows whose "get" is not "0" are loaded. The mix table is searched only
	/// if FindData returns rows. Existing keys are skipped so shared clips load once. Unload(false)
	/// frees the bundle but keeps the loaded clips.
	/// </summary>
	private void LoadVoiceDot(AssetBundle tmp_AssetBundle) {
		OwlDataAssetManager owlDataAssetManager = OwlDataAssetManager.Instance;
		if(load_voice_type[load_voice_dot_index] == "normal") {
			Dictionary<int, Dictionary<string, string>> dictionary = owlDataAssetManager.FindData("db_mand_list_normal", "voice_dot_asset", load_voice_dot_id[load_voice_dot_index]);
			for(int i = 0; i < dictionary.Count; i++) {
				if(dictionary[i]["get"] != "0") {
					if(!Memory.Instance.VoiceDot.ContainsKey(dictionary[i]["voice_dot"])) {
						Memory.Instance.VoiceDot.Add(dictionary[i]["voice_dot"], tmp_AssetBundle.Load(dictionary[i]["voice_dot"]) as AudioClip);
					}
				}
			}
		}
		 else {
			Dictionary<int, Dictionary<string, string>> dictionary = owlDataAssetManager.FindData("db_mand_list_mix", "voice_dot_asset", load_voice_dot_id[load_voice_dot_index]);
			if(dictionary != null) {
				for(int i = 0; i < dictionary.Count; i++) {
					if(!Memory.Instance.VoiceDot.ContainsKey(dictionary[i]["voice_dot"])) {
						Memory.Instance.VoiceDot.Add(dictionary[i]["voice_dot"], tmp_AssetBundle.Load(dictionary[i]["voice_dot"]) as AudioClip);
					}
				}
			}
		}
		tmp_AssetBundle.Unload(false);
		load_voice_dot_index++;
		LoadVoiceDotAsset();
	}

	/// <summary>
	/// Gives the current slot its animation library and passes the PlayMaker state machine the
	/// collection name and the move and touch clips, which are the mandrake's anime_clip with
	/// suffix _2 and _3 (for example "abc" gives "abc_2" and "abc_3"). It then advances to the next
	/// slot.
	/// </summary>
	private void SetAniGroupAsset() {
		CharaList[now_load_index].GetComponent<tk2dSpriteAnimator>().Library = (Asset_Tamhum_Group_clip[now_load_group] as tk2dSpriteAnimation);
		Dictionary<string, string> mandrakeData = msystem.GetMandrakeData("0", setUserList[now_load_index]["user_chara"]);
		PlayMakerFSM charaFsm = CharaList[now_load_index].GetComponent<PlayMakerFSM>();
		charaFsm.Fsm.Variables.GetFsmString("ani_lib").Value = string.Format("ani_group_{0}", new object[] {
			now_load_group
		});
		charaFsm.Fsm.Variables.GetFsmString("ani_move").Value = mandrakeData["anime_clip"] + "_2";
		charaFsm.Fsm.Variables.GetFsmString("ani_touch").Value = mandrakeData["anime_clip"] + "_3";
		charaFsm.Fsm.Event("asset_load");
		now_load_index++;
		LoadGroupAsset();
	}

	/// <summary>
	/// Mix version of SetAniGroupAsset: the mandrake row comes from type "2" and the library name
	/// is the bare group.
	/// </summary>
	private void SetMixAniGroupAsset() {
		CharaList[now_load_index].GetComponent<tk2dSpriteAnimator>().Library = (Asset_Tamhum_Group_clip[now_load_group] as tk2dSpriteAnimation);
		Dictionary<string, string> mandrakeData = msystem.GetMandrakeData("2", setUserList[now_load_index]["user_chara"]);
		PlayMakerFSM charaFsm = CharaList[now_load_index].GetComponent<PlayMakerFSM>();
		charaFsm.Fsm.Variables.GetFsmString("ani_lib").Value = string.Format("{0}", new object[] {
			now_load_group
		});
		charaFsm.Fsm.Variables.GetFsmString("ani_move").Value = mandrakeData["anime_clip"] + "_2";
		charaFsm.Fsm.Variables.GetFsmString("ani_touch").Value = mandrakeData["anime_clip"] + "_3";
		charaFsm.Fsm.Event("asset_load");
		now_load_index++;
		LoadGroupAsset();
	}

	/// <summary>
	/// Picks the action buttons. Nothing changes after a completed run. While time remains, the
	/// instant-complete button is shown and cancelling is allowed except in the event exploration
	/// area, where a notice replaces the cancel button. Once the deadline has passed, only the
	/// complete button stays.
	/// </summary>
	private void ShowRestTime() {
		if(!tamhum_process_end) {
			Check_Time = Finish_Time - DateTime.Now;
			if(!(Check_Time.TotalSeconds < 0.0)) {
				if(IsItEventExploring()) {
					EnableCancelButton(false);
					Main_Button_Instance.SetActive(true);
					Main_Button_Complete.SetActive(false);
				}
				else {
					EnableCancelButton(true);
					Main_Button_Instance.SetActive(true);
					Main_Button_Complete.SetActive(false);
				}
			}
			else {
				Main_Label_DisableCanceling.gameObject.SetActive(false);
				Main_Button_Cancel.SetActive(false);
				Main_Button_Instance.SetActive(false);
				Main_Button_Complete.SetActive(true);
			}
		}
	}

	/// <summary>
	/// True when this exploration's area_id is the special exploration area. That area cannot be
	/// cancelled.
	/// </summary>
	protected bool IsItEventExploring() {
		if(OwlStringExtensions.ToInt(getTamhumDB[0]["area_id"]) == msystem.AREA_ID_EXPLORATION) {
			return true;
		}
		return false;
	}

	protected void EnableCancelButton(bool arg_Flag) {
		if (arg_Flag) {
			Main_Label_DisableCanceling.gameObject.SetActive(false);
			Main_Button_Cancel.SetActive(true);
		}
		else {
			Main_Label_DisableCanceling.gameObject.SetActive(true);
			Main_Button_Cancel.SetActive(false);
		}
	}

	/// <summary>
	/// Counts down each frame while ShowTamhumTime is set. The label is rewritten only when the
	/// seconds part changes. For example, 3725 seconds left shows 01:02:05. When the deadline
	/// passes, the buttons switch to complete and the countdown stops.
	/// </summary>
	private void Update() {
		if(ShowTamhumTime) {
			Check_Time = Finish_Time - DateTime.Now;
			if(Check_Time.TotalSeconds < 0.0) {
				ShowRestTime();
				ShowTamhumTime = false;
			}
			 else if(PrevTamhumTime != Check_Time.Seconds) {
				Main_Label_RestTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", new object[] {
					Check_Time.Hours,
					Check_Time.Minutes,
					Check_Time.Seconds
				});
				PrevTamhumTime = Check_Time.Seconds;
			}
		}
	}

	/// <summary>
	/// Shared failure handler for the structured requests and for non-success results. It only
	/// closes loading and shows alert 38, leaving the window as it was.
	/// </summary>
	private void Fail_Connect(int result, string message) {
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
	}

	/// <summary>
	/// No-op callback for the confirm dialogs' cancel choice. It only logs.
	/// </summary>
	private void ConfirmCancel() {
		UnityEngine.Debug.Log("Confirm Cancel...");
	}

	/// <summary>
	/// Asks for confirmation. The dialog calls TamhumCancelConfirm or ConfirmCancel on this object
	/// by name.
	/// </summary>
	private void TamhumCancel() {
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(239), msystem.TextLoad(3), this.gameObject, "TamhumCancelConfirm", "ConfirmCancel");
	}

	/// <summary>
	/// Sends the cancel request with the exploration id and the explored count from ShowWindow. The
	/// reply goes to TamhumCancelComplete.
	/// </summary>
	private void TamhumCancelConfirm() {
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		string text = Memory.Instance.serverUrl + "/ajax_CancelExplore.aspx";
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("user_key", Memory.Instance.userkey);
		dictionary.Add("uuid", Memory.Instance.uuid);
		dictionary.Add("explore_id", getTamhumDB[0]["id"]);
		dictionary.Add("explored_count", get_explored_count.ToString());
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<RequestCancelExploreResult>(text, dictionary, TamhumCancelComplete, Fail_Connect);
	}

	/// <summary>
	/// On success it cancels and clears the stored finish notification, tells the player, refreshes
	/// the exploration list window, resumes the main BGM and closes this window. Any other result
	/// code shows the generic failure alert.
	/// </summary>
	private void TamhumCancelComplete(RequestCancelExploreResult result) {
		if(result.result == (int)GlobalConsts.ErrorNumber.Success) {
			if(Memory.Instance.Push_ID > 0) {
				EtceteraAndroid.cancelNotification(Memory.Instance.Push_ID);
				Memory.Instance.Push_ID = 0;
				Storage.Save("PUSHID", Memory.Instance.Push_ID);
			}
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(240), msystem.TextLoad(3), 0, string.Empty);
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("Tamhum_Main(Clone)").GetComponent<Tamhum_Main>().ShowWindow();
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_ResumeMain();
			CloseWin();
		}
		 else {
			Fail_Connect(0, "error");
		}
	}

	/// <summary>
	/// The price counts started 30-minute blocks left, times the tamhum_complete_price setting. For
	/// example, 2700 seconds is 45 minutes, 45/30 = 1.5, which rounds up to 2 blocks. A value just
	/// over a block boundary costs a whole extra block. The list passed on holds "2" (the user-data
	/// slot checked as currency) and the price.
	/// </summary>
	private void TamhumNowComplete() {
		Check_Time = Finish_Time - DateTime.Now;
		float restSeconds = Convert.ToSingle(Check_Time.TotalSeconds);
		int price = Mathf.CeilToInt(restSeconds / 60f / 30f) * OwlStringExtensions.ToInt(msystem.SettingLoad("tamhum_complete_price"));
		List<string> setPriceList = new List<string>();
		setPriceList.Add("2");
		setPriceList.Add(price.ToString());
		GameObject.Find("mainControl").GetComponent<Main_Control>().ConfirmMoney(setPriceList, msystem.TextLoad(241), msystem.TextLoad(3), this.gameObject, "TamhumNowCompleteConfirm", "ConfirmCancel");
	}

	/// <summary>
	/// Completes only if the user-data value at index setPriceList[0] covers the price. Otherwise
	/// it opens the shop with text id 30 plus that index. The price string is sent as use_star.
	/// </summary>
	private void TamhumNowCompleteConfirm(List<string> setPriceList) {
		if(msystem.LoadUserData()[OwlStringExtensions.ToInt(setPriceList[0])] >= OwlStringExtensions.ToInt(setPriceList[1])) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			TamhumComplete(setPriceList[1]);
		}
		 else {
			GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(OwlStringExtensions.ToInt(setPriceList[0]) + 30), msystem.TextLoad(3), OwlStringExtensions.ToInt(setPriceList[0]));
		}
	}

	/// <summary>
	/// Normal completion after the timer ran out, with nothing spent.
	/// </summary>
	private void TamhumCompleteTouched() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().ShowLoading();
		TamhumComplete();
	}

	/// <summary>
	/// Sends the complete request. use_star defaults to "0", and the reward fields from ShowWindow
	/// are sent back as they were received. The reply goes to GetRewardItem.
	/// </summary>
	private void TamhumComplete(string use_star = "0") {
		string text = Memory.Instance.serverUrl + "/ajax_CompleteExplore.aspx";
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("user_key", Memory.Instance.userkey);
		dictionary.Add("uuid", Memory.Instance.uuid);
		dictionary.Add("explore_id", getTamhumDB[0]["id"]);
		dictionary.Add("explored_count", get_explored_count.ToString());
		dictionary.Add("is_unlimited_type", get_is_unlimited_type.ToString());
		dictionary.Add("use_star", use_star);
		dictionary.Add("reward_item_type", get_reward_item_type.ToString());
		dictionary.Add("reward_item_id", get_reward_item_id.ToString());
		dictionary.Add("reward_item_count", get_reward_item_count.ToString());
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<RequestCompleteExploreResult>(text, dictionary, GetRewardItem, Fail_Connect);
	}

	/// <summary>
	/// On success it grants the reward by type and builds its message lines, adds story and
	/// illustration notices, records the use_star value against the star entry, saves the
	/// exploration as done, refreshes the top bar and list window, and shows the result dialog. It
	/// then marks the run ended so UnloadAsset opens the story or illustration.
	/// </summary>
	private void GetRewardItem(RequestCompleteExploreResult result) {
		if(result.result == (int)GlobalConsts.ErrorNumber.Success) {
			if(Memory.Instance.Push_ID > 0) {
				EtceteraAndroid.cancelNotification(Memory.Instance.Push_ID);
				Memory.Instance.Push_ID = 0;
				Storage.Save("PUSHID", Memory.Instance.Push_ID);
			}
			string text = string.Empty;
			Dictionary<string, string> mandrakeData = new Dictionary<string, string>();
			// Each case both updates local data and appends a line for template 245. Reward types
			// or item ids without a case add no line. Mandrake rewards also open the new-item
			// panel with their type code.
			switch (result.reward_item_type) {
			case (int)GlobalConsts.ItemType.UserData:
				msystem.ChangeUserData(result.reward_item_id, result.reward_item_count);
				if(result.reward_item_id == (int)GlobalConsts.ItemType_1_ItemNumber.Money) {
					text = text + Environment.NewLine + (string.Format(msystem.TextLoad(246), new object[] {
						result.reward_item_count
					}));
				}
				 else if(result.reward_item_id == (int)GlobalConsts.ItemType_1_ItemNumber.Star) {
					text = text + Environment.NewLine + (string.Format(msystem.TextLoad(247), new object[] {
						result.reward_item_count
					}));
				}
				break;
			case (int)GlobalConsts.ItemType.Inventory:
				msystem.ChangeItemCount(result.reward_item_id, true, result.reward_item_count);
				if(result.reward_item_id == (int)GlobalConsts.ItemType_2_ItemNumber.Watering) {
					text = text + Environment.NewLine + (string.Format(msystem.TextLoad(249), new object[] {
						result.reward_item_count
					}));
				}
				break;
			case (int)GlobalConsts.ItemType.Mandrake_Normal:
				msystem.SaveMandrakeCount(0, result.reward_item_id, result.reward_item_count);
				mandrakeData = msystem.GetMandrakeData("0", result.reward_item_id.ToString());
				text = text + Environment.NewLine + (string.Format(msystem.TextLoad(248), new object[] {
					mandrakeData["character_title"],
					mandrakeData["character_name"]
				}));
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("mail_mandrake", result.reward_item_id.ToString(), "0");
				break;
			case (int)GlobalConsts.ItemType.Mandrake_Rare:
				msystem.SaveMandrakeCount(1, result.reward_item_id, result.reward_item_count);
				mandrakeData = msystem.GetMandrakeData("1", result.reward_item_id.ToString());
				text = text + Environment.NewLine + (string.Format(msystem.TextLoad(248), new object[] {
					mandrakeData["character_title"],
					mandrakeData["character_name"]
				}));
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("mail_mandrake", result.reward_item_id.ToString(), "1");
				break;
			case (int)GlobalConsts.ItemType.Mandrake_Composite:
				msystem.SaveMandrakeCount(2, result.reward_item_id, result.reward_item_count);
				mandrakeData = msystem.GetMandrakeData("2", result.reward_item_id.ToString());
				text = text + Environment.NewLine + (string.Format(msystem.TextLoad(248), new object[] {
					mandrakeData["character_title"],
					mandrakeData["character_name"]
				}));
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("mail_mandrake", result.reward_item_id.ToString(), "2");
				break;
			}
			if(getTamhumDB[0]["reward_story"] != "-") {
				text = text + Environment.NewLine + (msystem.TextLoad(250));
			}
			if(getTamhumDB[0]["reward_illust"] != "-") {
				text = text + Environment.NewLine + (msystem.TextLoad(251));
			}
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.use_star, false);
			msystem.SaveTamhumData(result.explore_id);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("Tamhum_Main(Clone)").GetComponent<Tamhum_Main>().ShowWindow();
			GameObject.Find("mainControl").GetComponent<Main_Control>().CompConfirm(string.Format(msystem.TextLoad(245), new object[] {
				text
			}), msystem.TextLoad(3), this.gameObject, "TamhumCompleteConfirm", "TamhumCompleteConfirm");
			// Sends the first-illustration retention event only once, guarded by a saved flag.
			if(msystem.GetIllustHaveCount() >= 1 && !Load.LoadBool("CheckPoint_GetIllust_1")) {
				IgaworksUnityPluginAOS.Adbrix.retention("CheckPoint_GetIllust_1");
				Save.SaveBool("CheckPoint_GetIllust_1", true);
			}
			// Removes the locally cached friend data under the key this platform uses, so it is
			// fetched fresh next time.
			switch (ConstructingUtility.GetPlatform()) {
			case RuntimePlatform.Android:
				PlayerPrefs.DeleteKey("LFDFL");
				break;
			case RuntimePlatform.IPhonePlayer:
				DebuggingUtility.Log("Deleting Key : LOCAL_FRIENDDATA_KEY");
				PlayerPrefs.DeleteKey("LOCAL_FRIENDDATA_KEY");
				break;
			}
			// Hides every button so the finished exploration cannot be cancelled or completed
			// twice. ShowRestTime will not show them again.
			tamhum_process_end = true;
			Main_Button_Cancel.SetActive(false);
			Main_Button_Instance.SetActive(false);
			Main_Button_Complete.SetActive(false);
		}
		 else {
			Fail_Connect(0, "error");
		}
	}

	/// <summary>
	/// Called for either choice on the result dialog. It resumes the main BGM and closes the
	/// window.
	/// </summary>
	private void TamhumCompleteConfirm() {
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_ResumeMain();
		CloseWin();
	}

	private void CloseFriend() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		CharaFocusOff();
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_friend");
	}

	/// <summary>
	/// The touched object's name is a 1-based slot number. For example, name "3" selects
	/// CharaFocus[2], CharaList[2] and the setUserList key 2. It fills the info panel, plays the
	/// avatar mandrake's voice when it has one, chooses between the request button and the info
	/// badge, then loads the icon bundle. The panel appears only in LoadMandrakeIcon.
	/// </summary>
	private void TouchedChara(GameObject chara_obj) {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		CharaFocusOff();
		CharaFocus[OwlStringExtensions.ToInt(chara_obj.name) - 1].SetActive(true);
		CharaList[OwlStringExtensions.ToInt(chara_obj.name) - 1].GetComponent<PlayMakerFSM>().Fsm.Event("touched_anime");
		string avataId = setUserList[OwlStringExtensions.ToInt(chara_obj.name) - 1]["user_avata"];
		if(avataId == "0") {
			avataId = "1";
		}
		FriendInfo_MandCount.text = setUserList[OwlStringExtensions.ToInt(chara_obj.name) - 1]["user_mand_count"];
		FriendInfo_IllustCount.text = setUserList[OwlStringExtensions.ToInt(chara_obj.name) - 1]["user_illust_count"];
		FriendInfo_UserName.Text = WWW.UnEscapeURL(setUserList[OwlStringExtensions.ToInt(chara_obj.name) - 1]["user_nick"]);
		Dictionary<string, string> avataData = OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", avataId)[0];
		Dictionary<string, string> mandrakeData = msystem.GetMandrakeData(avataData["m_type"], avataData["m_id"]);
		FriendInfo_UserComment.Text = mandrakeData["character_title"] + " " + mandrakeData["character_name"];
		if(mandrakeData["voice_dot"] != "-") {
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_VoiceDot(mandrakeData["voice_dot"]);
		}
		// Only a helper whose flag reads "False" can be sent a request. The slot name is handed to
		// the button so RequestFriend can find the same entry.
		if(setUserList[OwlStringExtensions.ToInt(chara_obj.name) - 1]["user_is_friend"] == "False") {
			FriendInfo_RequestButton.SetActive(true);
			FriendInfo_RequestButton.GetComponent<Tamhum_FriendYoChung>().select_chara_no = chara_obj.name;
			FriendInfo_InfoIcon.gameObject.SetActive(true);
			FriendInfo_InfoIcon.SetSprite("UI_tamhum_info_choochun");
		}
		 else {
			FriendInfo_RequestButton.SetActive(false);
			FriendInfo_InfoIcon.gameObject.SetActive(false);
			if(setUserList[OwlStringExtensions.ToInt(chara_obj.name) - 1]["user_type"] == "player") {
				FriendInfo_InfoIcon.gameObject.SetActive(true);
				FriendInfo_InfoIcon.SetSprite("UI_tamhum_info_me");
			}
		}
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		Dictionary<string, string> avataIcon = OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", avataId)[0];
		// Saved for LoadMandrakeIcon. Mix avatars share one icon bundle, and mandrake avatars use
		// a per-group bundle.
		load_mandrake_type = avataIcon["type"];
		load_mandrake_icon = avataIcon["icon"];
		load_mandrake_group = msystem.GetMandrakeData(avataIcon["m_type"], avataIcon["m_id"])["group"];
		if(avataIcon["type"] == "mix") {
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_mix.unity3d", LoadMandrakeIcon);
		}
		 else if(avataIcon["type"] == "mand") {
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("icon_mand_group{0}.unity3d", new object[] {
				load_mandrake_group
			}), LoadMandrakeIcon);
		}
	}

	/// <summary>
	/// Builds the avatar sprite from the icon bundle. The collection name matches how TouchedChara
	/// chose the bundle. Unload(false) frees the bundle data while keeping the loaded collection
	/// for the sprite. It then hides loading and shows the friend panel.
	/// </summary>
	private void LoadMandrakeIcon(AssetBundle tmp_AssetBundle) {
		UnityEngine.Object @object = null;
		if(load_mandrake_type == "mix") {
			@object = tmp_AssetBundle.Load("atlas_icon_mix", typeof(tk2dSpriteCollectionData));
		}
		 else {
			@object = tmp_AssetBundle.Load(string.Format("atlas_icon_mand_group{0}", new object[] {
				load_mandrake_group
			}), typeof(tk2dSpriteCollectionData));
		}
		tk2dSpriteCollectionData tk2dSpriteCollectionData = @object as tk2dSpriteCollectionData;
		List<UnityEngine.Object> tmp_atlas = new List<UnityEngine.Object>();
		List<UnityEngine.Object> tmp_material = new List<UnityEngine.Object>();
		for(int i = 0; i < tk2dSpriteCollectionData.textures.Length; i++) {
			tmp_atlas.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", new object[] {
				i
			})));
			tmp_material.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", new object[] {
				i
			})));
		}
		tmp_AssetBundle.Unload(false);
		FriendInfo_AvataIcon.SetSprite(tk2dSpriteCollectionData, load_mandrake_icon);
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GetComponent<PlayMakerFSM>().Fsm.Event("show_friend");
	}

	/// <summary>
	/// chara_no is the same 1-based slot name as in TouchedChara. The receiver is that entry's
	/// user_key, so a helper's user_key from the result is sent.
	/// </summary>
	public void RequestFriend(string chara_no) {
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().ShowLoading();
		string text = Memory.Instance.serverUrl + "/ajax_RequestFriend.aspx";
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("user_key", Memory.Instance.userkey);
		dictionary.Add("uuid_sender", Memory.Instance.uuid);
		dictionary.Add("uuid_receiver", setUserList[OwlStringExtensions.ToInt(chara_no) - 1]["user_key"]);
		GetComponent<HttpRequester>().Request_Form(text, dictionary, FriendKudasaiCalled, Fail_FriendKudasai);
	}

	private void Fail_FriendKudasai() {
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
	}

	/// <summary>
	/// Reads the code attribute of the first error node in the reply and shows message 131, 132,
	/// 159 or 160 for codes 0 to 3. Other codes show nothing, but loading is closed in every case.
	/// </summary>
	private void FriendKudasaiCalled(XmlDocument xmlData) {
		string value = xmlData.SelectNodes("//error").Item(0).Attributes.GetNamedItem("code").Value;
		switch (value) {
		case "0":
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(131), msystem.TextLoad(3), 0, string.Empty);
			break;
		case "1":
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(132), msystem.TextLoad(3), 0, string.Empty);
			break;
		case "2":
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(159), msystem.TextLoad(3), 0, string.Empty);
			break;
		case "3":
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(160), msystem.TextLoad(3), 0, string.Empty);
			break;
		}
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
	}
}
