/*
 * Runs a scripted tutorial that acts out garden, exploration, seed shop and pot-info actions with
 * preset values. It first loads three voice asset bundles one after another, caching their clips
 * in Memory.Instance.VoiceTutorial. It then asks Main_Control to play the step held in
 * Memory.Instance.Tutorail_step. Main_Control calls back GetTutorialEnd, which spawns a touch
 * focus; FocusTouch then changes panels and labels, raises the step number and starts the next
 * step. Step 10 detours through a story panel whose StoryEnd callback resumes at step 11. After
 * step 16, a chain of server requests gives pots 1 to 3 cooltimes, then GameStart unloads the
 * voice bundles and loads the main scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using Syderex.CodeExtensions;

/// <summary>
/// The Inspector-assigned fields are scene objects driven by the tutorial; most panels are shown
/// and hidden by setting localScale to (1,1,1) or (0,0,1) rather than by SetActive.
/// </summary>
public class Tutorial_Scene : MonoBehaviour
{
	// Focus
	public GameObject obj_TouchFocus;
	
	// GardenMain
	public GameObject panel_flower_info;		// GardenFlower_Info
	public SysFontText panel_flower_info_title;	// GardenTitle
	public tk2dBaseSprite obj_flower;			// GardenFlower
	public tk2dBaseSprite obj_pot_icon;			// GardenPot
	public GameObject obj_flower_time;			// GarenCoolTime
	public GameObject obj_fx_mandrake;			// GardenMandraveWindow
	public AudioClip sound_fx_mandrake;			// MandrakeSoundFx
	public tk2dTextMesh label_mandrake_count;	// Counter_Mandrake
	public tk2dTextMesh label_have_coin;		// Counter_Coin
	public tk2dTextMesh label_have_star;		// Counter_Star
	public GameObject menu_bottom;				// Bottom Menu Bar
	
	// TamhumPanel
	public GameObject panel_garden_pot;		//Panel_GardenPotWindow
	public GameObject panel_tamhum_map;		//Panel_TamhumWindow_Map
	public GameObject panel_tamhum_list;	//Panel_TamhumWindow_List
	public GameObject grid_tamhum_list;		//Panel_TamhumWindow_List
	public GameObject panel_friend_select;	//Panel_TamhumWindow_ListTouch
	public SysFontText my_nickname;			//Label_MyNickName
	public SysFontText my_mandname;			//Label_MyMandrakeName 
	public tk2dBaseSprite my_avataicon ;	//Icon_MyAvata
	public tk2dTextMesh my_reducetime;		//Icon_MyReduceTime
	public SysFontText friend_nickname;		//Label_FriendNickName
	public SysFontText friend_mandname;		//Label_FriendMandrakeName
	public tk2dBaseSprite friend_avataicon;	//Icon_FriendAvata
	public tk2dTextMesh friend_reducetime;	//Icon_FriendReducetime
	public GameObject check_friend;			//Checker Friend
	public GameObject panel_tamhum_gogo;	//Panel_TamhumWindow_Confirm
	public GameObject panel_tamhum_complete;//Panel_TamhumWindow_Complete
	public GameObject panel_story_view;		//Storyview
	/// <summary>
	/// Holds the focus most recently created by Gen_Focus; each call overwrites it without
	/// destroying the previous one.
	/// </summary>
	private GameObject get_TouchFocus;

	// PotWindow
	public GameObject panel_Shop_PotList;
	/// <summary>
	/// Set by Open_Shop_PotList during step 12 and destroyed when step 13's focus is touched.
	/// </summary>
	private GameObject get_panel_seedlist;
	public GameObject panel_PotInfo;
	public SysFontText PotInfo_titleTxt; 
	public GameObject PotInfo_Mand_Grid;
	
	public tk2dBaseSprite PotInfo_SeedIcon;
	public tk2dBaseSprite PotInfo_SeedGrade;
	
	void Start ()
	{
		// Resets the step to 1 and gives VoiceTutorial a new, empty dictionary before loading
		// starts, because the three load callbacks add into it.
		Memory.Instance.Tutorail_step = 1;
		Memory.Instance.VoiceTutorial = new Dictionary<string, AudioClip>();
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		// Starts a chain: each bundle callback starts the next load, and the third callback closes
		// the loading screen and starts the tutorial.
		this.GetComponent<AssetBundleLoader>().GetSingleAssetBundle("voice_tutorial_1.unity3d", new AssetBundleLoader.dlg_LoadAB(LoadPart1Complete));
	}

	void LoadPart1Complete(AssetBundle tmp_AssetBundle){
		// Rows of db_tutorial_detail whose voice_part is "1"; the index loop assumes the rows are
		// keyed 0 to Count-1.
		Dictionary<int, Dictionary<string, string>> voiceTmp = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_tutorial_detail", "voice_part", "1");
		for (int i = 0; i < voiceTmp.Count; i++){
			// A voice name already present is skipped, so a clip listed twice, or listed again in
			// a later part, is loaded only once and Add never throws.
			if (!Memory.Instance.VoiceTutorial.ContainsKey(voiceTmp[i]["voice"])){
				Memory.Instance.VoiceTutorial.Add(voiceTmp[i]["voice"], tmp_AssetBundle.Load(voiceTmp[i]["voice"]) as AudioClip);
			}
		}
		// The bundle is kept in Memory so GameStart can unload it after the tutorial.
		Memory.Instance.get_AssetBundle_TutoVoice_1 = tmp_AssetBundle;

		this.GetComponent<AssetBundleLoader>().GetSingleAssetBundle("voice_tutorial_2.unity3d", new AssetBundleLoader.dlg_LoadAB(LoadPart2Complete));
	}
	void LoadPart2Complete(AssetBundle tmp_AssetBundle){
		// Same as part 1 for voice_part "2"; clips already added by part 1 are skipped.
		Dictionary<int, Dictionary<string, string>> voiceTmp = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_tutorial_detail", "voice_part", "2");
		for (int i = 0; i < voiceTmp.Count; i++){
			if (!Memory.Instance.VoiceTutorial.ContainsKey(voiceTmp[i]["voice"])){
				Memory.Instance.VoiceTutorial.Add(voiceTmp[i]["voice"], tmp_AssetBundle.Load(voiceTmp[i]["voice"]) as AudioClip);
			}
		}
		Memory.Instance.get_AssetBundle_TutoVoice_2 = tmp_AssetBundle;
		this.GetComponent<AssetBundleLoader>().GetSingleAssetBundle("voice_tutorial_3.unity3d", new AssetBundleLoader.dlg_LoadAB(LoadPart3Complete));
	}
	void LoadPart3Complete(AssetBundle tmp_AssetBundle){
		// Same as part 1 for voice_part "3"; only after all three bundles are in does the loading
		// screen close and step 1 begin.
		Dictionary<int, Dictionary<string, string>> voiceTmp = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_tutorial_detail", "voice_part", "3");
		for (int i = 0; i < voiceTmp.Count; i++){
			if (!Memory.Instance.VoiceTutorial.ContainsKey(voiceTmp[i]["voice"])){
				Memory.Instance.VoiceTutorial.Add(voiceTmp[i]["voice"], tmp_AssetBundle.Load(voiceTmp[i]["voice"]) as AudioClip);
			}
		}
		Memory.Instance.get_AssetBundle_TutoVoice_3 = tmp_AssetBundle;
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		StartTutorial();
	}
	
	// ##################################################################################
	//                                  Tutorial Function
	// ##################################################################################
	void StartTutorial(int z_depth=80)
	{
		// Main_Control plays the tutorial for the current Tutorail_step and reports back by the
		// method name "GetTutorialEnd" on this object; z_depth defaults to 80, and StoryEnd passes
		// 6.
		GameObject.Find("mainControl").GetComponent<Main_Control>().Tutorial(Memory.Instance.Tutorail_step, this.gameObject, "GetTutorialEnd", z_depth);
	}
	
	/// <summary>
	/// Receives the finished step id; for steps 1 to 15 it places a focus at a fixed screen
	/// position that routes the touch to FocusTouch with the same id. Step 16 begins the exit
	/// sequence instead, and any other id does nothing.
	/// </summary>
	void GetTutorialEnd(int tuto_id)
	{
		switch(tuto_id)
 		{
		case 1:
			Gen_Focus(new Vector3(-270, -20, 0), "FocusTouch", tuto_id.ToString());
			break;
		case 2:
			Gen_Focus(new Vector3(150, 200, 0), "FocusTouch", tuto_id.ToString());
			break;
		case 3:
			Gen_Focus(new Vector3(-270, -20, 0), "FocusTouch", tuto_id.ToString());
			break;
		case 4:
			Gen_Focus(new Vector3(-60, -509, 0), "FocusTouch", tuto_id.ToString());
			// Step 4's focus targets the bottom menu, so the menu is opened along with it.
			menu_bottom.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
			break;
		case 5:
			Gen_Focus(new Vector3(0, 50, 0), "FocusTouch", tuto_id.ToString());
			break;
		case 6:
			Gen_Focus(new Vector3(198, 197, 0), "FocusTouch", tuto_id.ToString());
			break;
		case 7:
			Gen_Focus(new Vector3(224, 200, 0), "FocusTouch", tuto_id.ToString());
			break;
		case 8:
			Gen_Focus(new Vector3(0, -440, 0), "FocusTouch", tuto_id.ToString());
			break;
		case 9:
			Gen_Focus(new Vector3(170, -360, 0), "FocusTouch", tuto_id.ToString());
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(4);
			// Step 9 sets the star counter to "30" together with a sound effect.
			label_have_star.text = "30";
			break;
		case 10:
			Gen_Focus(new Vector3(0, -180, 0), "FocusTouch", tuto_id.ToString());
			break;
		case 11:
			Gen_Focus(new Vector3(-300, -509, 0), "FocusTouch", tuto_id.ToString());
			break;
		case 12:
			Gen_Focus(new Vector3(-180, -95, 0), "FocusTouch", tuto_id.ToString());
			break;
		case 13:
			Gen_Focus(new Vector3(153, -340, 0), "FocusTouch", tuto_id.ToString());
			break;
		case 14:
			Gen_Focus(new Vector3(-180, -95, 0), "FocusTouch", tuto_id.ToString());
			break;
		case 15:
			Gen_Focus(new Vector3(0, 46, 0), "FocusTouch", tuto_id.ToString());
			break;			
		case 16:
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(7);
			// The loading screen shown here stays up while the cooltime requests run;
			// CheckCoolTime's chain ends in GameStart, which loads the next scene.
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			CheckCoolTime();
			break;
		}
	}

	/// <summary>
	/// Handles a touch on the focus for a step: it acts out that step's effect, sets Tutorail_step
	/// to the next number and restarts the tutorial. Steps 9 and 10 differ: 9 jumps straight to
	/// GetTutorialEnd(10), and 10 opens a story panel.
	/// </summary>
	void FocusTouch(string t_tuto_id)
	{
		switch(t_tuto_id.ToInt())
		{
		case 1:
			// Shows the name from the first db_seed_list row for item_id "1" in the flower info
			// panel.
			panel_flower_info_title.Text = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", "1")[0]["name"];
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
			panel_flower_info.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
			
			Memory.Instance.Tutorail_step = 2;
			StartTutorial();
			break;
		case 2:
			panel_flower_info.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
			// Step 2 closes the info panel, switches the flower sprite, plays the watering effect,
			// hides the flower timer and shows the pot icon.
			obj_flower.SetSprite("flower_0_4");
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(6);
			GameObject.Find("effectControl").GetComponent<effectControl>().Fx_WaterCanUse(obj_flower.transform, 40);
			obj_flower_time.SetActive(false);
			obj_pot_icon.gameObject.SetActive(true);
			
			Memory.Instance.Tutorail_step = 3;
			StartTutorial();
			break;
		case 3:
			// Step 3 harvests: the mandrake counter becomes "1" and the flower returns to sprite
			// flower_0_1 with its timer visible again.
			label_mandrake_count.text = "1";
			GameObject.Find("effectControl").GetComponent<effectControl>().Fx_Dust(obj_flower.transform.position);
			obj_fx_mandrake.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
			
			// PlayClip returns a handle, and that handle is used to set the clip's volume to the
			// stored SE volume.
			int player_manage_number = SoundManager.GetSingleton().PlayClip(sound_fx_mandrake);
			SoundManager.GetSingleton().SetVolume(player_manage_number, Memory.Instance.VolumeSE);
			
			obj_flower.SetSprite("flower_0_1");
			obj_flower_time.SetActive(true);
			obj_pot_icon.gameObject.SetActive(false);
			
			Memory.Instance.Tutorail_step = 4;
			StartTutorial();
			break;
		case 4:
			// Hides the garden pot panel by zero scale and shows the exploration map.
			panel_garden_pot.transform.localScale = new Vector3(0, 0, 1);
			panel_tamhum_map.transform.localScale = new Vector3(1, 1, 1);
			panel_tamhum_map.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
			Memory.Instance.Tutorail_step = 5;
			StartTutorial();
			break;
		case 5:
			panel_tamhum_map.transform.localScale = new Vector3(0, 0, 1);
			// The list rows are filled before the panel is scaled up and opened.
			ViewTamhumList();
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
			panel_tamhum_list.transform.localScale = new Vector3(1, 1, 1);
			panel_tamhum_list.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
			
			Memory.Instance.Tutorail_step = 6;
			StartTutorial();
			break;
		case 6:
			panel_tamhum_list.transform.localScale = new Vector3(0, 0, 1);
			// Fills both the player and the friend slot before the selection panel appears.
			ShowFriendInfo();
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
			
			panel_friend_select.transform.localScale = new Vector3(1, 1, 1);
			panel_friend_select.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
			
			Memory.Instance.Tutorail_step = 7;
			StartTutorial();
			break;
		
		case 7:
			check_friend.SetActive(true);
			Memory.Instance.Tutorail_step = 8;
			StartTutorial();
			break;
		
		case 8:
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(5);
			// Step 8 sets the coin counter to "0", hides the friend selection and refills the
			// friend info before showing the confirm panel.
			label_have_coin.text = "0";
			
			panel_friend_select.transform.localScale = new Vector3(0, 0, 1);
			ShowFriendInfo();
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
			panel_tamhum_gogo.transform.localScale = new Vector3(1, 1, 1);
			Memory.Instance.Tutorail_step = 9;
			StartTutorial();
			break;
		
		case 9:
			// Tamhum Complete Pannel Setting
			panel_tamhum_complete.transform.localScale = new Vector3(1, 1, 1);
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
			panel_tamhum_complete.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
			
			// Step 9 does not go through Main_Control: it calls GetTutorialEnd(10) directly, so
			// step 10's focus appears at once, and Tutorail_step stays 9 until StoryEnd sets it to
			// 11.
			GetTutorialEnd(10);
			break;
		
		case 10:
			// Tamhum Complete
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(5);
			obj_flower.SetSprite("flower_0_2");
			label_have_star.text = "2";
			
			// These four panels are not used again; only the map is kept and restored to full
			// scale behind the story panel.
			Destroy(panel_tamhum_complete);
			Destroy(panel_friend_select);
			Destroy(panel_tamhum_gogo);
			Destroy(panel_tamhum_list);
			panel_tamhum_map.transform.localScale = new Vector3(1, 1, 1);
			// Story 1 ends by calling StoryEnd, which continues the tutorial at step 11.
			Open_StoryPanel(1);
			
			break;
		case 11:
			panel_garden_pot.transform.localScale = new Vector3(1, 1, 1);
			// The map is destroyed here, and the pot icon switches to the seeding sprite to point
			// at the next action.
			Destroy(panel_tamhum_map);
			obj_pot_icon.SetSprite("UI_Pot_Seeding");
			obj_pot_icon.gameObject.SetActive(true);
			
			Memory.Instance.Tutorail_step = 12;
			StartTutorial();
			break;
		case 12:
			Open_Shop_PotList(0);
			Memory.Instance.Tutorail_step = 13;
			StartTutorial();
			break;
		case 13:
			// Removes the seed list instance created in step 12 before the message box is shown.
			Destroy(get_panel_seedlist);
			obj_pot_icon.gameObject.SetActive(false);
			// Shows a message box whose texts come from TextLoad ids 291 and 3.
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(291), msystem.TextLoad(3), 0, string.Empty);
			
			Memory.Instance.Tutorail_step = 14;
			StartTutorial();
			break;
		case 14:
			// The pot info panel is scaled up before Open_Garden_PotInfo fills it and sends
			// show_win.
			panel_PotInfo.transform.localScale = new Vector3(1, 1, 1);
			Open_Garden_PotInfo();
			
			Memory.Instance.Tutorail_step = 15;
			StartTutorial();
			break;
		case 15:
			// Step 15 sets the counters to fixed values: 50 coins and 20 stars.
			label_have_coin.text = "50";
			label_have_star.text = "20";
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
			panel_PotInfo.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
			
			Memory.Instance.Tutorail_step = 16;
			StartTutorial();
			break;
		}
	}
	
	/// <summary>
	/// Called by name from Story_Panel when story 1 finishes; it resumes the tutorial at step 11
	/// with z_depth 6 instead of the default 80.
	/// </summary>
	void StoryEnd()
	{
		Memory.Instance.Tutorail_step = 11;
		StartTutorial(6);
	}
	
	/// <summary>
	/// Creates a focus at the given world position and hands it this object, the callback name and
	/// the step id as a string; FocusTouch takes that id back as a string.
	/// </summary>
	void Gen_Focus(Vector3 gen_pos, string Touch_msg, string Tuto_id){
		get_TouchFocus = Instantiate(obj_TouchFocus, gen_pos, Quaternion.identity)as GameObject;
		get_TouchFocus.GetComponent<Tutorial_Focus>().ShowFocus(this.gameObject, Touch_msg, Tuto_id);
	}

	void ViewTamhumList()
	{
		// Rows of db_tutorial_tamhum_list whose get is "1"; the loop reads rows 0 to 3, so it
		// needs at least four such rows and at least four children in the grid.
		Dictionary<int, Dictionary<string, string>> select = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_tutorial_tamhum_list", "get", "1");
		
		for(int i=0; i<4; i++)
		{
			GameObject newlist = grid_tamhum_list.transform.GetChild(i).gameObject;
			
			// Label Setting
			newlist.transform.FindChild("Label_title").GetComponent<SysFontText>().Text = select[i]["name"];
			// The reward text stores line breaks as the literal "/n", which becomes a real newline
			// here.
			newlist.transform.FindChild("Label_reward").GetComponent<SysFontText>().Text = select[i]["reward_text"].Replace("/n", System.Environment.NewLine);
			
			Dictionary<string, string> tmpManData = msystem.GetMandrakeData("0", select[i]["go_mand_id"]);
			string tmpManName = tmpManData["character_title"] +" "+tmpManData["character_name"];
			// The mandrake's title and name, joined by a space, are inserted into the format
			// string from TextLoad(267).
			newlist.transform.FindChild("Label_text").GetComponent<SysFontText>().Text =string.Format(msystem.TextLoad(267), tmpManName);
			
			tk2dBaseSprite mand_icon = newlist.transform.FindChild("Sprite_Mandrake").GetComponent<tk2dBaseSprite>();
			GameObject btn_label = newlist.transform.FindChild("Button_Start").gameObject;
			
			// A row with open "1" gets the mandrake sprite, the start label and pink colours; any
			// other value gets the lock sprite, a different label and greys.
			if(select[i]["open"]=="1") {
				mand_icon.SetSprite(msystem.LoadMandrakeSpriteName(0, select[i]["go_mand_id"].ToInt()));
				btn_label.transform.FindChild("Label").GetComponent<SysFontText>().Text = msystem.TextLoad(219);
				newlist.transform.FindChild("Condition_Frame").GetComponent<tk2dBaseSprite>().color = msystem.SetColor(231, 144, 156);
				newlist.transform.FindChild("Sprite_BG").GetComponent<tk2dBaseSprite>().color = msystem.SetColor(255, 214, 221);
			}
			else {
				mand_icon.SetSprite("mandrake_lock");
				btn_label.transform.FindChild("Label").GetComponent<SysFontText>().Text = msystem.TextLoad(220);
				newlist.transform.FindChild("Condition_Frame").GetComponent<tk2dBaseSprite>().color = msystem.SetColor(144, 144, 144);
				newlist.transform.FindChild("Sprite_BG").GetComponent<tk2dBaseSprite>().color = msystem.SetColor(201, 201, 201);
			}

			GameObject tmp_condition = newlist.transform.FindChild("Condition_Frame").gameObject;
			tk2dBaseSprite icon_price = tmp_condition.transform.FindChild("Icon_price").GetComponent<tk2dBaseSprite>();
			icon_price.SetSprite(msystem.GetIconFromPriceType(select[i]["start_price_type"]));
			tmp_condition.transform.FindChild("Label_price").GetComponent<tk2dTextMesh>().text = select[i]["start_price"];
			tmp_condition.transform.FindChild("Label_friend").GetComponent<tk2dTextMesh>().text = select[i]["friend"];

			tk2dBaseSprite icon_time = tmp_condition.transform.FindChild("Icon_time").GetComponent<tk2dBaseSprite>();

			// Values above 60 are divided by 60 and rounded up with the hour icon: 90 gives 1.5,
			// shown as "2". A value of 60 or less is shown unchanged with the minute icon.
			if(select[i]["time"].ToInt() > 60){
				int time_hour = Mathf.CeilToInt(select[i]["time"].ToInt() / 60f) ;
				tmp_condition.transform.FindChild("Label_time").GetComponent<tk2dTextMesh>().text = time_hour.ToString();
				icon_time.SetSprite("UI_time_h");
			}
			else{
				tmp_condition.transform.FindChild("Label_time").GetComponent<tk2dTextMesh>().text = select[i]["time"];
				icon_time.SetSprite("UI_time_m");
			}	
		}
	}
	
	void ShowFriendInfo()
	{
		// The first avatar row matching the player's avatar id gives the mandrake type and id for
		// the name and the icon; the nickname is URL-unescaped before display.
		Dictionary<string, string> tmp_my = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", Memory.Instance.user_avataid)[0];
		Dictionary<string, string> my_ManData = msystem.GetMandrakeData(tmp_my["m_type"],tmp_my["m_id"]);
		my_nickname.Text = WWW.UnEscapeURL(Memory.Instance.user_nick);
		my_mandname.Text = my_ManData["character_title"]+" "+my_ManData["character_name"];
		my_avataicon.SetSprite(tmp_my["icon"]);
		// Both reduce-time labels are fixed at "-1".
		my_reducetime.text = "-1";
		
		// The friend slot always uses avatar row "3" and the name from TextLoad(286).
		Dictionary<string, string> tmp_friend = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", "3")[0];
		Dictionary<string, string> friend_ManData = msystem.GetMandrakeData(tmp_friend["m_type"],tmp_friend["m_id"]);
		friend_nickname.Text = msystem.TextLoad(286);
		friend_mandname.Text = friend_ManData["character_title"]+" "+friend_ManData["character_name"];
		friend_avataicon.SetSprite(tmp_friend["icon"]);
		friend_reducetime.text = "-1";
	}
	
	void Open_StoryPanel(int item_id, int after_illust_id = 0)
	{
		// The story panel is created at z -50 and told to call StoryEnd on this object;
		// after_illust_id defaults to 0.
		GameObject tmp_stroy_panel = Instantiate(panel_story_view, new Vector3(0, 0 ,-50), Quaternion.identity) as GameObject;
		tmp_stroy_panel.GetComponent<Story_Panel>().ShowStoryTypeMsg(item_id, after_illust_id, this.gameObject, "StoryEnd");

	}
	
	void Open_Shop_PotList(int pot_id)
	{
		// Created at z 260 and kept in get_panel_seedlist so that step 13 can destroy it.
		get_panel_seedlist = Instantiate(panel_Shop_PotList, new Vector3(0, 0, 260), Quaternion.identity)as GameObject;
		get_panel_seedlist.GetComponent<Tutorial_SeedList>().ShowWindow();
	}
	
    void Open_Garden_PotInfo()
 	{
		// Pot info always describes the first db_seed_list row with item_id "1"; its name fills
		// the format string from TextLoad(83).
		Dictionary<string, string> select_flower = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", "1")[0];
		PotInfo_titleTxt.Text = string.Format(msystem.TextLoad(83), select_flower["name"]);
		
		// Seed icon & grade setting //
		PotInfo_SeedIcon.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, select_flower["sprite"]);
		// The grade sprite name is built from random_set: a value of "3" gives "UI_grade_star_3".
		PotInfo_SeedGrade.SetSprite(string.Format("UI_grade_star_{0}", select_flower["random_set"]));

		// Grid children are matched by index to the list for "1": an owned mandrake shows its
		// sprite, an unowned one shows an empty sprite chosen by type ("0" or any other), and
		// children beyond the list are deactivated.
		Dictionary<int, Dictionary<string, string>> manlist = msystem.MandrakeListCreate("1");
		for(int i = 0; i < PotInfo_Mand_Grid.transform.childCount; i++){
			GameObject tmp_gameobj = PotInfo_Mand_Grid.transform.GetChild(i).gameObject;
			
			if(i < manlist.Count){
				tk2dBaseSprite ManIcon = tmp_gameobj.GetComponent<tk2dBaseSprite>();
				int total_mand_count = msystem.GetMandCount(manlist[i]["type"].ToInt(), manlist[i]["id"].ToInt());
				if(total_mand_count > 0){					
					ManIcon.SetSprite(msystem.LoadMandrakeSpriteName(manlist[i]["type"].ToInt(), manlist[i]["id"].ToInt()));
				}
				else{
					if(manlist[i]["type"] == "0"){
						ManIcon.SetSprite("mandrake_n_empty");
					}
					else {
						ManIcon.SetSprite("mandrake_r_empty");
					}
				}
			}
			else{
				tmp_gameobj.SetActive(false);
			}
	 	}
	 	
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
	 	panel_PotInfo.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	void CheckCoolTime()
	{
		// Posts the device UUID and user key; a reply goes to LoadCooltimeData, and an error goes
		// to Fail_CooltimeData, which sends this same request again.
		string tmp_url = Memory.Instance.serverUrl + "/ajax_GetCooltimeData_v2.aspx";
		Dictionary<string, string> tmp_form = new Dictionary<string, string>();
		tmp_form.Add("UUID", Memory.Instance.uuid);
		tmp_form.Add("user_key", Memory.Instance.userkey);
		GetComponent<HttpRequester>().Request_Form(tmp_url, tmp_form, new HttpRequester.delegate_RecProc(LoadCooltimeData), new HttpRequester.delegate_ErrorHandler(Fail_CooltimeData));
	}
	
	void Fail_CooltimeData()
	{
		CheckCoolTime();
	}
	
	void LoadCooltimeData(System.Xml.XmlDocument xmldata)
	{
		// Every row element anywhere in the reply is stored through SaveCoolTimeFromServer, with
		// its id turned into an int.
		XmlNodeList node = xmldata.SelectNodes("//row");
		
		for(int i=0; i< node.Count; i++)
		{
			string str_id = node.Item(i).Attributes.GetNamedItem("id").Value;
			string endtime = node.Item(i).Attributes.GetNamedItem("endtime_scalar_origin").Value;
			string rest_time = node.Item(i).Attributes.GetNamedItem("resttime_scalar").Value;
			string str_item_id = node.Item(i).Attributes.GetNamedItem("item_id").Value;
			
			msystem.SaveCoolTimeFromServer(str_id.ToInt(), rest_time, endtime, str_item_id);
		}
		
		// Pots 1, 2 and 3 are checked in that order, and only the first one with no cooltime gets
		// a creation request. Its success handler calls CheckCoolTime again, so each pass adds at
		// most one cooltime, and GameStart runs only once all three exist.
		if(msystem.LoadCoolTime(Memory.Instance.pot_id[1]) == null) {
			SetPot1CoolTime();
		}
		else if(msystem.LoadCoolTime(Memory.Instance.pot_id[2]) == null) {
			SetPot2CoolTime();
		}
		else if(msystem.LoadCoolTime(Memory.Instance.pot_id[3]) == null) {
			SetPot3CoolTime();
		}
		else {
			GameStart();
		}
	}
	
	void SetPot1CoolTime()
	{
		// Pot 1's endtime is the shop_seed_cooltime setting times 60: a setting of "10" is sent as
		// "600". Pots 2 and 3 send "1". All three send item 1001 with zero star and money.
		string tmp_url = Memory.Instance.serverUrl + "/ajax_AddNewCoolTime.aspx";
		Dictionary<string, string> tmp_form = new Dictionary<string, string>();
		tmp_form.Add("user_key", Memory.Instance.userkey);
		tmp_form.Add("uuid", Memory.Instance.uuid);
		tmp_form.Add("id", Memory.Instance.pot_id[1].ToString());
		tmp_form.Add("item_id", "1001");
		tmp_form.Add("star", "0");
		tmp_form.Add("money", "0");
		tmp_form.Add("endtime", (msystem.SettingLoad("shop_seed_cooltime").ToInt()*60).ToString());
		// Sent through the shared UnDisposableObjectsManager requester rather than this object's
		// HttpRequester, with a structured AddNewCoolTimeResult reply.
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AddNewCoolTimeResult>(tmp_url, tmp_form,
			new HttpRequester_ForStructure.Response_Success_Function<AddNewCoolTimeResult>(SetPotCoolTimeAccept),
			new HttpRequester_ForStructure.Response_Error_Function(Fail_SetCoolTime)
			);
	}
	
	void SetPot2CoolTime()
	{
		string tmp_url = Memory.Instance.serverUrl + "/ajax_AddNewCoolTime.aspx";
		Dictionary<string, string> tmp_form = new Dictionary<string, string>();
		tmp_form.Add("user_key", Memory.Instance.userkey);
		tmp_form.Add("uuid", Memory.Instance.uuid);
		tmp_form.Add("id", Memory.Instance.pot_id[2].ToString());
		tmp_form.Add("item_id", "1001");
		tmp_form.Add("star", "0");
		tmp_form.Add("money", "0");
		tmp_form.Add("endtime", "1");
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AddNewCoolTimeResult>(tmp_url, tmp_form,
			new HttpRequester_ForStructure.Response_Success_Function<AddNewCoolTimeResult>(SetPotCoolTimeAccept),
			new HttpRequester_ForStructure.Response_Error_Function(Fail_SetCoolTime)
			);
	}	

	void SetPot3CoolTime()
	{
		string tmp_url = Memory.Instance.serverUrl + "/ajax_AddNewCoolTime.aspx";
		Dictionary<string, string> tmp_form = new Dictionary<string, string>();
		tmp_form.Add("user_key", Memory.Instance.userkey);
		tmp_form.Add("uuid", Memory.Instance.uuid);
		tmp_form.Add("id", Memory.Instance.pot_id[3].ToString());
		tmp_form.Add("item_id", "1001");
		tmp_form.Add("star", "0");
		tmp_form.Add("money", "0");
		tmp_form.Add("endtime", "1");
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<AddNewCoolTimeResult>(tmp_url, tmp_form,
			new HttpRequester_ForStructure.Response_Success_Function<AddNewCoolTimeResult>(SetPotCoolTimeAccept),
			new HttpRequester_ForStructure.Response_Error_Function(Fail_SetCoolTime)
			);
	}
	
	/// <summary>
	/// Any creation failure restarts from CheckCoolTime, so cooltimes are reloaded from the server
	/// before the next attempt.
	/// </summary>
	void Fail_SetCoolTime(int result, string msg)
	{
		CheckCoolTime();
	}

	void SetPotCoolTimeAccept(AddNewCoolTimeResult result)
	{
		if (result.is_success){
			// The result's endtime is passed as both the rest time and the end time; after saving,
			// CheckCoolTime runs again to decide on the next pot.
			msystem.SaveCoolTimeFromServer(result.id, result.endtime.ToString(), result.endtime.ToString(), result.item_id.ToString());
			CheckCoolTime();
		}
		else{
			// A reply marked as failed takes the same path as a request error.
			Fail_SetCoolTime(0, "error");
		}
	}
	
	void GameStart()
	{
        // Unload Voice Clips
        if (Memory.Instance.VoiceTutorial != null){
            // Clips are cleared from the dictionary before the bundles are unloaded; Unload(true)
            // also destroys assets loaded from each bundle.
            Memory.Instance.VoiceTutorial.Clear();
        }
        
		if (Memory.Instance.get_AssetBundle_TutoVoice_1 != null) {
			Memory.Instance.get_AssetBundle_TutoVoice_1.Unload(true);
		}
		
		
		if (Memory.Instance.get_AssetBundle_TutoVoice_2 != null) {
			Memory.Instance.get_AssetBundle_TutoVoice_2.Unload(true);
		}
		
		
		if (Memory.Instance.get_AssetBundle_TutoVoice_3 != null) {
			Memory.Instance.get_AssetBundle_TutoVoice_3.Unload(true);
		}
		
		// Loads the main scene asynchronously once all three pots have cooltimes.
		Application.LoadLevelAsync("4_main");
	}	
}
