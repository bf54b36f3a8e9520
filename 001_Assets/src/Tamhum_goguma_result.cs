/*
 * Plays back a treasure-hunt walk that has already been decided, then shows what it earned.
 * ShowWindow takes the list of steps, lays out the tiles and boxes, and starts loading the
 * character's animation bundle. When the bundle arrives, LoadAniGroup opens the window and starts
 * the player FSM. After that, each NextMoveDirect / ChageTile pair moves one step, collects coins
 * and boxes, and updates the counters. When the steps run out, ViewBoxReward fills the reward
 * grid. CloseWin unloads the bundle that LoadAniGroup stored in Memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Syderex;
using Syderex.CodeExtensions;
using UnityEngine;
using OwlDataAssetComponent;

public class Tamhum_goguma_result : MonoBehaviour {
	/// <summary>
	/// Pre-computed steps, one per move. Each entry is read by "move_dir", "box", "box_pos",
	/// "item_type", "item_id" and "item_cnt".
	/// </summary>
	private List<Dictionary<string, string>> MoveList = new List<Dictionary<string, string>>();
	
	public PlayMakerFSM EventBanner;
	public tk2dSpriteAnimator player_chara;

	public GameObject TileGroup;
	public GameObject ObjectGroup;
	
	public tk2dTextMesh GetCoinCount;
	public tk2dTextMesh RestWalkCount;
	public tk2dTextMesh GetBoxCount;
	
	public GameObject Fx_Box;
	public GameObject Fx_Coin;
	
	public GameObject ResultWindow;
	public GameObject ResultGrid;
	public GameObject ResultViewButton;
	public UIScrollBar ResultViewScrollBar;
	public GameObject ResultBoxNaiText;
	
	private GameObject[] Tiles;
	private GameObject[] Objects;
	/// <summary>
	/// Index of the next step in MoveList and the number of steps finished. It also indexes Tiles,
	/// so TileGroup needs at least MoveList.Count children.
	/// </summary>
	private int move_count = 0;
	private int origin_walk_count;
	/// <summary>
	/// Passed to the player FSM on each step. ShowResult drops it to 0, and sound_play to false, so
	/// the rest of the walk runs without delay, sounds or effects.
	/// </summary>
	private float move_speed = 1.0f;
	private bool sound_play = true;
	
	private PlayMakerFSM player_fsm;
	
	private int select_id = 0;
	private object LoadCollectionData = null;
	private object LoadSpriteAnimation = null;
	
	private int get_move_coin = 0;
	private int get_box_index = 0;
	/// <summary>
	/// Rewards collected from boxes during the walk. ViewBoxReward appends the coin total last.
	/// </summary>
	private List<Dictionary<string, string>> getBoxResult = new List<Dictionary<string, string>>();	
	
	/// <summary>
	/// Chooses the bundle layout in LoadAniGroup. It starts as the entry's mandType, but
	/// LoadCharaAsset can replace it with the parent's mandType.
	/// </summary>
	private string load_mand_type;
	
	public void UnLoadAsset(){
		if (Memory.Instance.get_AssetBundle_AniGroup_1 != null){
			// Unload(true) also destroys the objects loaded from the bundle, so the animation
			// library must not be in use afterwards.
			Memory.Instance.get_AssetBundle_AniGroup_1.Unload(true);
		}
		
		LoadCollectionData = null;
		LoadSpriteAnimation = null;
	}
	
	/// <summary>
	/// The order matters: the main label is refreshed and the window closed before the bundle is
	/// unloaded, and the main BGM resumes last.
	/// </summary>
	private void CloseWin(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		if (GameObject.Find("Tamhum_Main(Clone)")){
			GameObject.Find("Tamhum_Main(Clone)").gameObject.GetComponent<Tamhum_goguma>().SetNewLabel();
		}
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
		
		UnLoadAsset();
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_ResumeMain();
		GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
	}
	
	private void ResetBackbutton(){
		Memory.Instance.BackButton = false;
	}
	
	public void ShowWindow(List<Dictionary<string, string>> a_result, int a_select_id, int a_origin_walk_count, List<string> temp_box_layer){
		// Turns the main BGM channel almost silent before starting the result BGM, and CloseWin
		// later resumes the main BGM.
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().SetVolume(Memory.Instance.MainBGM_Chanel, 0.0001f, 0.0f);
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_ID(4);
		
		MoveList = a_result;
		origin_walk_count = a_origin_walk_count;
		this.select_id = a_select_id;
		ResultBoxNaiText.SetActive(false);
		
		this.player_fsm = player_chara.GetComponent<PlayMakerFSM>();
		
		ShowEventBanner();
		// Loading is asynchronous. The window only opens, and the walk only starts, when
		// LoadAniGroup runs as the callback.
		LoadCharaAsset();
		
		//Tiles
		Tiles = new GameObject[TileGroup.transform.childCount];
		for (int i=0; i<TileGroup.transform.childCount; i++){
			Tiles[i] = TileGroup.transform.GetChild(i).gameObject;
			// Each tile is renamed to its index, which is also the step number that ChageTile uses
			// for it.
			Tiles[i].name = i.ToString();
		}

		//Objects
		Objects = new GameObject[20];
		string[] box_pos;
		for (int i=0; i<temp_box_layer.Count; i++){
			box_pos = temp_box_layer[i].Split(',');
			Objects[i] = ObjectGroup.transform.GetChild(i).gameObject;
			// Each entry in temp_box_layer is split as "a,b". For "3,2" the box is named "2_3" and
			// placed at (80, -96, -0.03). ChageTile finds a box by MoveList's "box_pos" string, so
			// that string must match this name.
			Objects[i].name = string.Format("{0}_{1}", box_pos[1], box_pos[0]);
			Objects[i].transform.localPosition = new Vector3(box_pos[1].ToInt() * 40, box_pos[0].ToInt() * -32, box_pos[0].ToInt() * -0.01f);
			Objects[i].transform.localScale = new Vector3(1, 1, 1);
		}
		
		GetCoinCount.text = "0";
		// Coins earned per step, read from settings. RefrashCount multiplies it by move_count.
		get_move_coin = msystem.SettingLoad("treasure_move_get_coin").ToInt();
		
		RefrashCount();
	}
	
	private void ShowEventBanner(){
		if (Memory.Instance.TreasuerEventBanner != null){
			EventBanner.Fsm.Variables.GetFsmTexture("Texture").Value = Memory.Instance.TreasuerEventBanner;
			EventBanner.Fsm.Event("show_win");
		}
	}
	
	private void LoadCharaAsset(){
		load_mand_type = Memory.Instance.TreasureMandrakeList[select_id]["mandType"];
		
		// Special (mandType "2") mandrakes either use their own anime_asset, or inherit the
		// parent's data. Other types load ani_group_{group}.unity3d directly.
		if (load_mand_type == "2"){	//special mandrake	
			if (Memory.Instance.TreasureMandrakeList[select_id]["attribute"] == "1"){ 	//only special
				GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", Memory.Instance.TreasureMandrakeList[select_id]["anime_asset"]), LoadAniGroup);
			}else if (Memory.Instance.TreasureMandrakeList[select_id]["attribute"] != "1"){//not only special
				// The parent's values are written back into the shared TreasureMandrakeList entry,
				// so they stay there after this window closes.
				Dictionary<string, string> temp = msystem.GetMandrakeData(Memory.Instance.TreasureMandrakeList[select_id]["parent_type"], Memory.Instance.TreasureMandrakeList[select_id]["parent_id"]);
				if (Memory.Instance.TreasureMandrakeList[select_id]["parent_type"] == "2"){ //special - new_special
					Memory.Instance.TreasureMandrakeList[select_id]["anime_asset"] = temp["anime_asset"];
					Memory.Instance.TreasureMandrakeList[select_id]["anime_clip"] = temp["anime_clip"];
					GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", Memory.Instance.TreasureMandrakeList[select_id]["anime_asset"]), LoadAniGroup);
				}else { //normal
					// A normal parent switches load_mand_type so LoadAniGroup uses the ani_group_
					// naming. For group "7" the bundle is ani_group_7.unity3d.
					load_mand_type = temp["mandType"];
					Memory.Instance.TreasureMandrakeList[select_id]["group"] = temp["group"];
					Memory.Instance.TreasureMandrakeList[select_id]["anime_clip"] = temp["anime_clip"];
					GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("ani_group_{0}.unity3d", Memory.Instance.TreasureMandrakeList[select_id]["group"]), LoadAniGroup);
				}
			}
		}else{
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("ani_group_{0}.unity3d", Memory.Instance.TreasureMandrakeList[select_id]["group"]), LoadAniGroup);
		}
	}
	
	private void LoadAniGroup(AssetBundle tmp_AssetBundle){
		// The three FSM clip names share one prefix with suffixes _1 stop, _2 move and _3 touch.
		// For anime_clip "m12" they are m12_1, m12_2 and m12_3.
		player_fsm.Fsm.Variables.GetFsmString("ani_stop").Value = string.Format("{0}_1", Memory.Instance.TreasureMandrakeList[select_id]["anime_clip"]);
		player_fsm.Fsm.Variables.GetFsmString("ani_move").Value = string.Format("{0}_2", Memory.Instance.TreasureMandrakeList[select_id]["anime_clip"]);
		player_fsm.Fsm.Variables.GetFsmString("ani_touch").Value = string.Format("{0}_3", Memory.Instance.TreasureMandrakeList[select_id]["anime_clip"]);
		
		if (load_mand_type == "2"){
			LoadCollectionData = tmp_AssetBundle.Load(string.Format("{0}", Memory.Instance.TreasureMandrakeList[select_id]["anime_asset"]), typeof(tk2dSpriteCollectionData));
			player_fsm.Fsm.Variables.GetFsmString("ani_lib").Value = string.Format("{0}", Memory.Instance.TreasureMandrakeList[select_id]["anime_asset"]);
		}else{
			LoadCollectionData = tmp_AssetBundle.Load(string.Format("ani_group_{0}", Memory.Instance.TreasureMandrakeList[select_id]["group"]), typeof(tk2dSpriteCollectionData));
			player_fsm.Fsm.Variables.GetFsmString("ani_lib").Value = string.Format("ani_group_{0}", Memory.Instance.TreasureMandrakeList[select_id]["group"]);
		}

		LoadSpriteAnimation = tmp_AssetBundle.Load("clip", typeof(tk2dSpriteAnimation));
		
		List<object> atlas = new List<object>();
		List<object> atlas_material = new List<object>();
		tk2dSpriteCollectionData tmp_t = LoadCollectionData as tk2dSpriteCollectionData;
		// Loads "atlasN" and "atlasN material" for each texture in the collection, N = 0, 1, and
		// so on.
		for(int i = 0; i < tmp_t.textures.Length; ++i){
			atlas.Add (tmp_AssetBundle.Load (string.Format("atlas{0}", i)));
			atlas_material.Add (tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
		}
		// Kept in Memory so UnLoadAsset can release it later.
		Memory.Instance.get_AssetBundle_AniGroup_1 = tmp_AssetBundle;
		
		player_chara.Library = LoadSpriteAnimation as tk2dSpriteAnimation;
		
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		// Fired only after the library is assigned, so the player FSM never starts without its
		// animations.
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
		player_fsm.Fsm.Event("start");
	}
	
	private void ShowResult(){
		ResultViewButton.transform.localScale = new Vector3(0,0,0);
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		move_speed = 0.0f;
		sound_play = false;
	}
	
	/// <summary>
	/// Runs once the last step is done. The coin total becomes one more reward row, added after any
	/// box rewards.
	/// </summary>
	private void ViewBoxReward(){
		Dictionary<string, string> tmp = new Dictionary<string, string>();
		tmp.Add("item_type", "0");
		tmp.Add("item_id", "1");
		tmp.Add("item_cnt", GetCoinCount.text);
		getBoxResult.Add(tmp);
		
		if (getBoxResult.Count <= 0){
			ResultBoxNaiText.SetActive(true);
		}
		
		// Rows beyond the reward count are hidden, so the grid needs at least as many children as
		// rewards to show them all.
		for(int i = 0; i < ResultGrid.transform.childCount; ++i) {
			GameObject tmp_grid = ResultGrid.transform.GetChild(i).gameObject;
			
			if (i < getBoxResult.Count){
				switch(getBoxResult[i]["item_type"])
				{
				case "0":	//coin
					tmp_grid.transform.FindChild("name_label").GetComponent<SysFontText>().Text = msystem.TextLoad(481);
					tmp_grid.transform.FindChild("icon_item").GetComponent<tk2dSprite>().SetSprite("icon_coin_04");
					break;
				case "1":	//item
					switch (getBoxResult[i]["item_id"]){
					case "1":		//스페셜 씨앗
						tmp_grid.transform.FindChild("name_label").GetComponent<SysFontText>().Text = msystem.TextLoad(87);
						break;
					case "2":		//특별한 씨앗
						tmp_grid.transform.FindChild("name_label").GetComponent<SysFontText>().Text = msystem.TextLoad(88);
						break;
					}
					// The icon key is item_type*100 followed by item_id as text: type "1", id "2"
					// gives "1002", and type "2", id "140" gives "200140".
					tmp_grid.transform.FindChild("icon_item").GetComponent<tk2dSprite>().SetSprite(
						OwlDataAssetManager.Instance.FindData("db_mail_icon_setting", "new_fid", string.Format("{0}{1}", (getBoxResult[i]["item_type"].ToInt()*100), getBoxResult[i]["item_id"]))[0]["icon"]
					);
					break;
				case "2":	//food
					switch (getBoxResult[i]["item_id"]){
					case "140":	//spring
						tmp_grid.transform.FindChild("name_label").GetComponent<SysFontText>().Text = msystem.TextLoad(90);
						break;
					case "141":	//peas
						tmp_grid.transform.FindChild("name_label").GetComponent<SysFontText>().Text = msystem.TextLoad(387);
						break;
					case "142":	//goguma
						tmp_grid.transform.FindChild("name_label").GetComponent<SysFontText>().Text = msystem.TextLoad(388);
						break;
					}
					tmp_grid.transform.FindChild("icon_item").GetComponent<tk2dSprite>().SetSprite(
						OwlDataAssetManager.Instance.FindData("db_mail_icon_setting", "new_fid", string.Format("{0}{1}", (getBoxResult[i]["item_type"].ToInt()*100), getBoxResult[i]["item_id"]))[0]["icon"]
					);
					break;
				case "6":	//material
					tmp_grid.transform.FindChild("icon_item").GetComponent<tk2dSprite>().SetSprite(
						Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, OwlDataAssetManager.Instance.GetDataById("db_combine_mate_list", "icon", getBoxResult[i]["item_id"])
					);
					tmp_grid.transform.FindChild("name_label").GetComponent<SysFontText>().Text = OwlDataAssetManager.Instance.GetDataById("db_combine_mate_list", "name", getBoxResult[i]["item_id"]);
					break;
				}
				tmp_grid.transform.FindChild("count_label").GetComponent<tk2dTextMesh>().text = getBoxResult[i]["item_cnt"];
			}else{
				tmp_grid.SetActive(false);
			}
		}
		// Makes UIGrid lay out the remaining visible rows again, and the scrollbar is set to 1.
		ResultGrid.GetComponent<UIGrid>().repositionNow = true;
		ResultViewScrollBar.value = 1;
		
		Hashtable args = new Hashtable();
		args.Add("x",1);
		args.Add("y",1);
		args.Add("delay",4.0f);
		args.Add("time",0.3f);
		args.Add("easetype","easeInOutQuad");
		args.Add("onstart","ViewResultSoundPlay");
		args.Add("onstarttarget",this.gameObject);

		// The window scales up to 1 after a 4 s delay over 0.3 s. iTween calls ViewResultSoundPlay
		// by name on this object when the tween starts.
		iTween.ScaleTo(ResultWindow, args);
	}
	
	public void ViewResultSoundPlay(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(7);
	}
	
	private void ShowFxBox(float x, float y, float z){
		// Skipped after ShowResult, so a sped-up walk spawns no effects.
		if (sound_play){
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(6);
			GameObject goguma_EaseObject = (GameObject) Instantiate(Fx_Box, new Vector3(x, y, z), Quaternion.identity);
			goguma_EaseObject.GetComponent<PlayMakerFSM>().Fsm.Event("start_move");
		}
	}
	
	private void ShowFxCoin(float x, float y, float z){
		if (sound_play){
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(4);
			GameObject goguma_EaseObject = (GameObject) Instantiate(Fx_Coin, new Vector3(x, y, z), Quaternion.identity);
			goguma_EaseObject.GetComponent<PlayMakerFSM>().Fsm.Event("start_move");
		}
	}
	
	private void NextMoveDirect(){
		// Sends the step's "move_dir" value as the FSM event name, or "play_end" once all steps
		// have played.
		if (move_count < MoveList.Count){
			player_fsm.Fsm.Variables.GetFsmFloat("speed").Value = move_speed;
			player_fsm.Fsm.Event(MoveList[move_count]["move_dir"].ToString());
		}else{
			player_fsm.Fsm.Event("play_end");

			ResultViewButton.transform.localScale = new Vector3(0,0,0);
			ViewBoxReward();
		}
	}
	
	private void RefrashCount(){
		// Coins are derived from steps taken, not collected per tile. For example, 5 steps at 10
		// coins each shows "50", and the walk label reads "5 / 12".
		GetCoinCount.text = (move_count * get_move_coin).ToString();
		RestWalkCount.text = string.Format("{0} / {1}", move_count, origin_walk_count);
		GetBoxCount.text = get_box_index.ToString();
	}
	
	/// <summary>
	/// Handles landing on a step. It plays a coin effect, collects the box if "box" is not "0",
	/// moves the step's tile under the player and scales it in, then advances move_count.
	/// </summary>
	private void ChageTile(){
		ShowFxCoin(player_chara.transform.position.x, player_chara.transform.position.y, -50);
		if (MoveList[move_count]["box"] != "0"){
			get_box_index ++;
			
			// The box is looked up by name under ObjectGroup, using the "{1}_{0}" names set in
			// ShowWindow.
			tk2dSpriteAnimator box_ani = ObjectGroup.transform.FindChild(MoveList[move_count]["box_pos"]).GetComponent<tk2dSpriteAnimator>();
			Vector3 box_pos = box_ani.transform.position;
			ShowFxBox(box_pos.x, box_pos.y, -50);
			
			Dictionary<string, string> tmp = new Dictionary<string, string>();
			tmp.Add("item_type", MoveList[move_count]["item_type"]);
			tmp.Add("item_id", MoveList[move_count]["item_id"]);
			tmp.Add("item_cnt", MoveList[move_count]["item_cnt"]);
			getBoxResult.Add(tmp);

			box_ani.Play("box_1");
		}
		
		Tiles[move_count].transform.localPosition = player_chara.transform.localPosition;
		Hashtable args = new Hashtable();
		args.Add("x",1);
		args.Add("y",1);
		args.Add("time",0.6f);
		args.Add("easetype","easeOutElastic");
		iTween.ScaleTo(Tiles[move_count], args);	//생성시 크기 1
		move_count ++;
		
		RefrashCount();
	}
}
