/*
 * Builds the house screen through a chain of asset bundle callbacks. ShowHouse picks the
 * background bundle by server hour, or reuses the one kept in Memory. GetLoadSettingData chooses
 * the character groups, and LoadGroupAsset with LoadAniGroup loads one animation bundle per group
 * in turn. The voice dot steps then load sound clips unless low quality is set, and
 * SettingBuilding lays out houses and characters and closes the loading screen. Each step starts
 * the next only from its callback, so fields such as now_load_group and setShowGroupList carry
 * state between them.
 */
using UnityEngine;
using System.Collections.Generic;
using OwlDataAssetComponent;
using OwlAudioManagerComponent;
using Syderex.CodeExtensions;

public class House_Panel : MonoBehaviour {

	public UIGrid obj_build;
	public GameObject obj_chara;
	public tk2dTiledSprite obj_map;
	public UIWidget obj_drag_area;
	public GameObject obj_Menu;
	//house
	public SysFontText lbl_set_house_count;
        
	private string LoadGroupGrade;

        
        /// <summary>
        /// Background sprite collection; SettingBuilding draws the house sprites from it, so
        /// LoadHouseHiru or LoadHouseYoru must have set it before that step.
        /// </summary>
        private object load_house_col;
        //asset
        private int limit_load_group = 4;
        /// <summary>
        /// Candidate groups: the saved HOUSELIST entries when present, otherwise the distinct
        /// groups of owned normal mandrakes whose get is 1.
        /// </summary>
        private List<string> getGroupList;
        /// <summary>
        /// Groups actually shown; setShowGroupType holds the type for the same index, so the two
        /// lists must always grow together.
        /// </summary>
        private List<string> setShowGroupList;
        private List<string> setShowGroupType;
        /// <summary>
        /// Index of the group whose animation bundle is being loaded; reset in ShowHouse and
        /// advanced by LoadAniGroup.
        /// </summary>
        private int now_load_group = 0;
        /// <summary>
        /// Sprite collection per shown group, written at index now_load_group.
        /// </summary>
        private object[] Asset_ani_group_col;
        private List<List<object>> Asset_ani_group_asset_atlas = new List<List<object>>();
        private List<List<object>> Asset_ani_group_asset_mat = new List<List<object>>();
        /// <summary>
        /// Animation libraries keyed by group name; SettingBuilding reads character libraries from
        /// here, so each group it places must have been loaded.
        /// </summary>
        private Dictionary<string, object> Asset_ani_group_clip = new Dictionary<string, object>();

        //voicedot
        private List<string> load_voice_dot_id;
        /// <summary>
        /// Position in load_voice_dot_id of the bundle being loaded; load_voice_dot_count is the
        /// number to load.
        /// </summary>
        private int load_voice_dot_index;
        private int load_voice_dot_count;
        private string getLoadMixMandrakeGroup;

	public void ShowHouse(){
                Memory.Instance.TownLowQuality = Load.LoadBool("SET_TOWN");
                limit_load_group = Load.LoadInt("HouseGroupCount");
                // A saved count outside 1 to 4 falls back to 4, and low quality then forces 1
                // whatever was saved.
                if( limit_load_group < 1 || limit_load_group > 4 ){
                        limit_load_group = 4;
                }
                if( Memory.Instance.TownLowQuality ){ limit_load_group = 1; }
                GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
                
                // now_load_group must be back at 0 so the group loading chain restarts from the
                // first group.
                now_load_group = 0;
                ResetFocus();
                Set_SubMenu();
                // The background bundle is loaded only while Memory holds none. The hour test
                // treats day_start_time as inclusive and night_start_time as exclusive, so with
                // settings 6 and 18, hour 18 takes the second branch and BGM id 5.
                if( Memory.Instance.get_AssetBundle_HouseBG == null ){
                        if( msystem.SettingLoad("day_start_time").ToInt() <= Memory.Instance.SeverTimeHour && Memory.Instance.SeverTimeHour < msystem.SettingLoad("night_start_time").ToInt() ){
                                Memory.Instance.MainBGM_Play_ID = 0;
                                GetComponent<AssetBundleLoader>().GetSingleAssetBundle("house_hiru.unity3d", LoadHouseHiru);
                        }else{
                                Memory.Instance.MainBGM_Play_ID = 5;
                                GetComponent<AssetBundleLoader>().GetSingleAssetBundle("house_yoru.unity3d", LoadHouseYoru);
                        }
                }else{
                        GetLoadSettingData();
                }
	}

        /// <summary>
        /// Hides each menu icon whose open setting is "0", then shifts the grid left 80 units per
        /// count. _so_c starts at 3, so one hidden icon gives x = -160; with all four hidden it
        /// reaches -1 and is clamped to 0.
        /// </summary>
        private void Set_SubMenu(){
                int _so_c = 3;
                if( msystem.SettingLoad("house_submenu_mand_open") == "0" ){
                        obj_Menu.transform.FindChild("Menu_Icon_1").gameObject.SetActive(false);
                        _so_c--;
                }
                if( msystem.SettingLoad("house_submenu_illust_open") == "0" ){
                        obj_Menu.transform.FindChild("Menu_Icon_2").gameObject.SetActive(false);
                        _so_c--;
                }
                if( msystem.SettingLoad("house_submenu_story_open") == "0" ){
                        obj_Menu.transform.FindChild("Menu_Icon_3").gameObject.SetActive(false);
                        _so_c--;
                }
                if( msystem.SettingLoad("house_submenu_mix_open") == "0" ){
                        obj_Menu.transform.FindChild("Menu_Icon_4").gameObject.SetActive(false);
                        _so_c--;
                }
                obj_Menu.GetComponent<UIGrid>().repositionNow = true;
                if( _so_c < 0 ){ _so_c = 0; }
                obj_Menu.transform.localPosition = new Vector3( _so_c*-80, 450, -5 );
        }

        /// <summary>
        /// Takes the background sprite collection from the bundle picked for the day range and
        /// loads each atlas texture and material it lists. It keeps the bundle in Memory so
        /// ShowHouse can reuse it and UnLoadAsset can free it.
        /// </summary>
        private void LoadHouseHiru( AssetBundle tmp_AssetBundle ){
                load_house_col = tmp_AssetBundle.Load("atlas_house_hiru", typeof( tk2dSpriteCollectionData ) );
                tk2dSpriteCollectionData temp_house = load_house_col as tk2dSpriteCollectionData;

                List<object> templist_atlas = new List<object>();
                List<object> templist_mat = new List<object>();

                for( int h = 0; h < temp_house.textures.Length; h++ ){
                        templist_atlas.Add( tmp_AssetBundle.Load("atlas"+h) );
                        templist_mat.Add( tmp_AssetBundle.Load("atlas"+h+" material") );
                }
                Memory.Instance.get_AssetBundle_HouseBG = tmp_AssetBundle;
                GetLoadSettingData();
        }

        /// <summary>
        /// Same steps as LoadHouseHiru, for the bundle picked outside the day range.
        /// </summary>
        private void LoadHouseYoru( AssetBundle tmp_AssetBundle ){
                load_house_col = tmp_AssetBundle.Load("atlas_house_yoru", typeof( tk2dSpriteCollectionData ) );
                tk2dSpriteCollectionData temp_house = load_house_col as tk2dSpriteCollectionData;

                List<object> templist_atlas = new List<object>();
                List<object> templist_mat = new List<object>();

                for( int h = 0; h < temp_house.textures.Length; h++ ){
                        templist_atlas.Add( tmp_AssetBundle.Load("atlas"+h) );
                        templist_mat.Add( tmp_AssetBundle.Load("atlas"+h+" material") );
                }
                Memory.Instance.get_AssetBundle_HouseBG = tmp_AssetBundle;
                GetLoadSettingData();
        }

        private void GetLoadSettingData(){
                string[] _group_setting = Load.LoadStringArray("HOUSELIST");
                getGroupList = new List<string>();
                // With no saved HOUSELIST, a group becomes a candidate only if at least one of its
                // normal mandrakes is owned, and each group is added once.
                if( _group_setting == null ){
                        
                        Dictionary<int, Dictionary<string, string>> get_db = OwlDataAssetManager.Instance.FindData( "db_mand_list_normal", "get", "1" );
                        
                        for( int n = 0; n < get_db.Count; n++ ){
                                if( msystem.GetMandCount( 0, get_db[n]["id"].ToInt() ) > 0 ){
                                        if ( !getGroupList.Contains( get_db[n]["group"] )){
                                                getGroupList.Add( get_db[n]["group"] );
                                        }
                                }
                        }
                }else{
                       
                       
                        // Saved entries are taken in their saved order, skipping null or empty
                        // ones.
                        foreach( string set_group in _group_setting ){
                                if( string.IsNullOrEmpty(set_group) == false ){
                                        getGroupList.Add( set_group );
                                }
                        }
                }
                setShowGroupList = new List<string>();
                setShowGroupType = new List<string>();
                
                Dictionary<int, Dictionary<string, string>> get_avata = OwlDataAssetManager.Instance.FindData( "db_avata_icon_list", "id", Memory.Instance.user_avataid );
                Dictionary<string, string> _chara = msystem.GetMandrakeData( get_avata[0]["m_type"], get_avata[0]["m_id"] );
                // The avatar's own group goes in first unless its m_type is "2", so it is shown
                // and counts toward limit_load_group.
                if( get_avata[0]["m_type"] != "2" ){
                        setShowGroupList.Add( _chara["group"] );
                         setShowGroupType.Add( "normal" );
                }

                // With fewer candidates than the limit, all are taken, skipping the avatar group
                // already added. For example, limit 4 with groups A and B and an avatar group C
                // gives C, A, B. Either branch yields at most limit_load_group groups, so never
                // more than 4.
                if( getGroupList.Count < limit_load_group ){
                        for( int n = 0; n < getGroupList.Count; n++ ){
                                if (!setShowGroupList.Contains(getGroupList[n] ) ){
                                        setShowGroupList.Add( getGroupList[n] );
                                        setShowGroupType.Add( "normal" );
                                }
                        }
                }else{
                        // Random picks are retried until a group not yet listed is drawn, and stop
                        // once the list reaches the limit.
                        while( setShowGroupList.Count < limit_load_group ){
                                string n_group = getGroupList[Random.Range(0,getGroupList.Count)];
                                if (!setShowGroupList.Contains(n_group) ){
                                        setShowGroupList.Add( n_group );
                                        setShowGroupType.Add( "normal" );
                                }
                        }
                }
                // One slot per shown group plus one extra, filled by LoadAniGroup.
                Asset_ani_group_col = new object[setShowGroupList.Count + 1];
                LoadGroupAsset();
        }


        /// <summary>
        /// Requests the next group's bundle, whose callback returns here. When all groups are done,
        /// low quality goes straight to SettingBuilding and skips loading voice sounds.
        /// </summary>
        private void LoadGroupAsset(){
                if( now_load_group < setShowGroupList.Count ){
                        GetComponent<AssetBundleLoader>().GetSingleAssetBundle("ani_group_"+setShowGroupList[now_load_group]+".unity3d", LoadAniGroup);
                }else{
                        if( Memory.Instance.TownLowQuality ){
                                SettingBuilding();
                        }else{
                                LoadVoiceDotAsset();
                        }
                }
        }

        /// <summary>
        /// Stores the group's sprite collection and its clip animation under the group name, then
        /// loads the atlases and materials the collection lists. The bundle goes into one of four
        /// Memory slots chosen by load order, so UnLoadAsset can free it.
        /// </summary>
        private void LoadAniGroup( AssetBundle tmp_AssetBundle ){
                Asset_ani_group_col[now_load_group] = tmp_AssetBundle.Load("ani_group_"+setShowGroupList[now_load_group], typeof(tk2dSpriteCollectionData));
                Asset_ani_group_clip.Add( setShowGroupList[now_load_group], tmp_AssetBundle.Load("clip", typeof(tk2dSpriteAnimation)) );

                tk2dSpriteCollectionData temp_group = Asset_ani_group_col[now_load_group] as tk2dSpriteCollectionData;
                List<object> temp_group_atlas = new List<object>();
                List<object> temp_group_mat = new List<object>();

                for( int h = 0; h < temp_group.textures.Length; h++ ){
                        temp_group_atlas.Add( tmp_AssetBundle.Load("atlas"+h) );
                        temp_group_mat.Add( tmp_AssetBundle.Load("atlas"+h+" material") );
                }
                Asset_ani_group_asset_atlas.Add( temp_group_atlas );
                Asset_ani_group_asset_mat.Add( temp_group_mat );

                switch( now_load_group ){
                case 0:
                Memory.Instance.get_AssetBundle_AniGroup_1 = tmp_AssetBundle;
                break;
                case 1:
                Memory.Instance.get_AssetBundle_AniGroup_2 = tmp_AssetBundle;
                break;
                case 2:
                Memory.Instance.get_AssetBundle_AniGroup_3 = tmp_AssetBundle;
                break;
                case 3:
                Memory.Instance.get_AssetBundle_AniGroup_4 = tmp_AssetBundle;
                break;
                }
                // Advancing before the next call moves the chain on; without it the same group
                // would be requested again.
                now_load_group++;
                LoadGroupAsset();
        }


        //DOT voice

        private void LoadVoiceDotAsset(){
                // Starts from an empty clip table. It gathers the distinct voice dot bundle names
                // of each normal and rare mandrake in the shown groups whose get is not "0",
                // skipping "-".
                Memory.Instance.VoiceDot.Clear();
                load_voice_dot_id = new List<string>();
                load_voice_dot_index = 0;
                load_voice_dot_count = 0;

                for( int a = 0; a < setShowGroupList.Count; a++ ){
                        Dictionary<int, Dictionary<string, string>> n_db = OwlDataAssetManager.Instance.FindData( "db_mand_list_normal", "group", setShowGroupList[a] );
                        
                        for( int n = 0; n < n_db.Count; n++ ){
                                if( n_db[n]["get"] != "0" ){
                                        if ( !load_voice_dot_id.Contains( n_db[n]["voice_dot_asset"] ) && n_db[n]["voice_dot_asset"] != "-" ){
                                                load_voice_dot_id.Add( n_db[n]["voice_dot_asset"] );
                                        }
                                }
                        }
                        
                        Dictionary<int, Dictionary<string, string>> r_db = OwlDataAssetManager.Instance.FindData( "db_mand_list_rare", "group", setShowGroupList[a] );
                        
                        for( int r = 0; r < r_db.Count; r++ ){
                                if( r_db[r]["get"] != "0" ){
                                        if ( !load_voice_dot_id.Contains( r_db[r]["voice_dot_asset"] ) && r_db[r]["voice_dot_asset"] != "-" ){
                                                load_voice_dot_id.Add( r_db[r]["voice_dot_asset"] );
                                        }
                                }
                        }
                }
                // The count fixed here is where CheckVoiceHarvestAsset stops; with no names it
                // goes straight to SettingBuilding.
                load_voice_dot_count = load_voice_dot_id.Count;
                CheckVoiceHarvestAsset();
        }


        /// <summary>
        /// Requests bundles one at a time in list order; each LoadVoiceDot callback advances the
        /// index and calls back here.
        /// </summary>
        private void CheckVoiceHarvestAsset(){
                if( load_voice_dot_index < load_voice_dot_count ){
                        GetComponent<AssetBundleLoader>().GetSingleAssetBundle(load_voice_dot_id[load_voice_dot_index]+".unity3d", LoadVoiceDot);
                }else{
                        SettingBuilding();
                }
        }

        /// <summary>
        /// Adds a clip for each obtainable normal and rare mandrake that uses this bundle, keyed by
        /// its voice_dot name. A name already in the table keeps its existing clip.
        /// </summary>
        private void LoadVoiceDot( AssetBundle tmp_AssetBundle ){
                
                Dictionary<int, Dictionary<string, string>> n_db = OwlDataAssetManager.Instance.FindData( "db_mand_list_normal", "voice_dot_asset", load_voice_dot_id[load_voice_dot_index] );
                
                for( int n = 0; n < n_db.Count; n++ ){
                        if( n_db[n]["get"] != "0" ){
                                if( Memory.Instance.VoiceDot.ContainsKey( n_db[n]["voice_dot"] ) == false ){
                                        Memory.Instance.VoiceDot.Add( n_db[n]["voice_dot"], tmp_AssetBundle.Load(n_db[n]["voice_dot"]) as AudioClip );
                                }
                        }
                }

                Dictionary<int, Dictionary<string, string>> r_db = OwlDataAssetManager.Instance.FindData( "db_mand_list_rare", "voice_dot_asset", load_voice_dot_id[load_voice_dot_index] );
                
                for( int r = 0; r < r_db.Count; r++ ){
                        if( r_db[r]["get"] != "0" ){
                                if( Memory.Instance.VoiceDot.ContainsKey( r_db[r]["voice_dot"] ) == false ){
                                        Memory.Instance.VoiceDot.Add( r_db[r]["voice_dot"], tmp_AssetBundle.Load(r_db[r]["voice_dot"]) as AudioClip );
                                }
                        }
                }
                // Unload(false) releases the bundle but keeps the clips just loaded, which stay
                // reachable through Memory.Instance.VoiceDot.
                tmp_AssetBundle.Unload( false );
                load_voice_dot_index++;
                CheckVoiceHarvestAsset();
        }




        /// <summary>
        /// Runs last in the load chain and places houses and characters from the assets loaded
        /// before it.
        /// </summary>
        public void  SettingBuilding(){
                string[] _group_setting = Load.LoadStringArray("HOUSELIST");

		// _count_seed counts all owned seeds from CreateHaveSeedList and goes to the edit button
		// even when HOUSELIST picks a different set.
		List<Dictionary<string, string>> _LIST = msystem.CreateHaveSeedList(true);
		
		int _count_seed = _LIST.Count;
		List<Dictionary<string, string>> _LIST_R = new List<Dictionary<string, string> >();

                // Without a saved list, each owned seed gets a house; otherwise each saved item id
                // is looked up in db_seed_list and its first row is used.
                if( _group_setting == null ){
                        _LIST_R = _LIST;
                }else{
                       
                       
                        foreach( string set_item in _group_setting ){
                                if( string.IsNullOrEmpty(set_item) == false ){
                                        _LIST_R.Add( OwlDataAssetManager.Instance.FindData("db_seed_list","item_id",set_item)[0] );
                                }
                        }
                }
                
                int _c = _LIST_R.Count;
		// At most 20 houses are placed. Width is 170 per house plus one spare slot and a margin of
		// 100, with a floor of 720. So 5 houses give 6*170+100 = 1120, 2 give 610 raised to 720,
		// and 20 or more give 3670.
		if( _c >= 20 ){ _c = 20; }
		int _map_size = (_c+1) * 170 + 100;
		if( _map_size < 720 ){ _map_size = 720;	}
		

		Color _FontColor = msystem.SetColor( 47, 47, 47 );


		// Same hour test as ShowHouse. Outside the day range, the second background sprite and a
		// lighter label color are used.
		if( msystem.SettingLoad("day_start_time").ToInt() <= Memory.Instance.SeverTimeHour && Memory.Instance.SeverTimeHour < msystem.SettingLoad("night_start_time").ToInt() ){
                        Memory.Instance.MainBGM_Play_ID = 0;
			obj_map.SetSprite("house_bg_0");
		}else{
                        Memory.Instance.MainBGM_Play_ID = 5;
			obj_map.SetSprite("house_bg_1");
			_FontColor = msystem.SetColor( 253, 255, 133 );
		}


		// Integer division halves the width for the tiled sprite, so 1120 gives 560; the height
		// stays 510.
		obj_map.dimensions = new Vector2( _map_size/2, 510 );

		//マップループドラッグエリア設定
		obj_drag_area.width = _map_size;
		// The collider spans the full map width, centered at half of it so its left edge sits at
		// the widget origin; width 1120 gives center 560.
		BoxCollider _map_box = obj_drag_area.GetComponent<BoxCollider>();
		_map_box.center = new Vector3( _map_size/2, -576, 0 );
		_map_box.size = new Vector3( _map_size, 1152, 0 );



		// Child index serves as house index: the first _c children show a seed's house and later
		// ones are hidden. The child named EditMenu only receives the owned seed count.
		for( int i = 0; i < obj_build.transform.childCount; i++){
			GameObject _obj = obj_build.transform.GetChild(i).gameObject;
			if( _obj.name != "EditMenu" ){
				tk2dBaseSprite _build = _obj.GetComponent<tk2dBaseSprite>();
				if( i < _c ){
					_build.GetComponent<House_House>().ViewInfo( _LIST_R[i]["item_id"], _FontColor );
					// The sprite name joins the seed's house column with its current house level,
					// looked up in load_house_col.
					_build.SetSprite( load_house_col as tk2dSpriteCollectionData, "house_"+_LIST_R[i]["house"]+"_"+msystem.GetHouseLevel(_LIST_R[i]["item_id"]) );
				}else{
					_build.gameObject.SetActive(false);
				}
			}else{
				_obj.GetComponent<House_HouseEditButton>().have_seed_count = _count_seed;
			}
		}
		// Shows the number of placed houses through text 499.
		lbl_set_house_count.Text = string.Format( msystem.TextLoad(499), _c );
		

		obj_build.repositionNow = true;



		//マンドラキャラ
		List<int> mand_type = new List<int>();
		List<string> mand_id = new List<string>();
        List<string> mand_group = new List<string>();
            // Builds three parallel lists of characters to place. For a normal group, the group
            // value serves as an item_id in db_seed_list, and its mid_1 to mid_3 columns give
            // mandrake ids. An id is kept if it is not "0", is owned at least once and is not
            // already listed.
            for( int s = 0; s < setShowGroupList.Count; s++ ){
                        if( setShowGroupType[s] == "normal" ){
                                Dictionary<int, Dictionary<string, string>> grade_db = OwlDataAssetManager.Instance.FindData( "db_seed_list", "item_id", setShowGroupList[s] );
                                for( int g = 1; g < 4; g++ ){
                        	        if( grade_db[0]["mid_"+g] != "0"){
                                                if( msystem.GetMandCount( 0, grade_db[0]["mid_"+g].ToInt() ) > 0 ){
                                                if(!mand_id.Contains(grade_db[0]["mid_"+g])){
                                                        mand_id.Add( grade_db[0]["mid_"+g] );
                                                        mand_type.Add( 0 );
                                                        mand_group.Add( setShowGroupList[s] );
                                                }
                                        }}
                                }
                        }else if( setShowGroupType[s] == "mix" ){
                                if( getLoadMixMandrakeGroup != null ){
                                        Dictionary<int, Dictionary<string, string>> mix_db = OwlDataAssetManager.Instance.FindData( "db_mand_list_mix", "anime_asset", getLoadMixMandrakeGroup );
                                        for( int m = 0; m < mix_db.Count; m++ ){
                                                if( msystem.GetMandCount( 2, mix_db[m]["id"].ToInt() ) > 0 ){
                                                        mand_id.Add( mix_db[m]["id"] );
                                                        mand_type.Add( 2 );
                                                        mand_group.Add( "0" );
                                                }
                                        }
                                }
                        }
		}
		for( int i = 0; i < obj_chara.transform.childCount; i++){
			GameObject _obj = obj_chara.transform.GetChild(i).gameObject;
			if( i < mand_id.Count ){
				// Characters spread evenly over the map width minus 80; width 1120 with four
				// characters puts them at x = 0, 260, 520 and 780.
				_obj.transform.localPosition = new Vector3( (_map_size-80f) / mand_id.Count * i, _obj.transform.localPosition.y, _obj.transform.localPosition.z );
				_obj.GetComponent<House_Chara>().house_size = _map_size-80;
				_obj.GetComponent<House_Chara>().mandrake_type = mand_type[i];
				_obj.GetComponent<House_Chara>().mandrake_id = mand_id[i];

                                Dictionary<string, string> get_data = msystem.GetMandrakeData( mand_type[i].ToString(), mand_id[i] );
                                if( mand_type[i] == 0 ){
                              
                                        // The library comes from Asset_ani_group_clip, so the
                                        // group's bundle must have loaded in LoadAniGroup. The FSM
                                        // gets the library name plus stop, move and touch clips
                                        // built from anime_clip with suffixes _1, _2 and _3.
                                        _obj.GetComponent<tk2dSpriteAnimator>().Library = Asset_ani_group_clip[mand_group[i]] as tk2dSpriteAnimation;
                                        _obj.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_lib").Value = "ani_group_"+mand_group[i];
                                        _obj.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_stop").Value = get_data["anime_clip"]+"_1";
                                        _obj.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_move").Value = get_data["anime_clip"]+"_2";
                                        _obj.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_touch").Value = get_data["anime_clip"]+"_3";
                                }else if( mand_type[i] == 2 ){

                                        // Type 2 characters key the library and ani_lib by the
                                        // mandrake's anime_asset rather than by a group name.
                                        _obj.GetComponent<tk2dSpriteAnimator>().Library = Asset_ani_group_clip[get_data["anime_asset"]] as tk2dSpriteAnimation;
                                        _obj.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_lib").Value = get_data["anime_asset"];
                                        _obj.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_stop").Value = get_data["anime_clip"]+"_1";
                                        _obj.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_move").Value = get_data["anime_clip"]+"_2";
                                        _obj.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_touch").Value = get_data["anime_clip"]+"_3";
                                }
				_obj.GetComponent<House_Chara>().mandrake_voice = get_data["voice_dot"];
				_obj.GetComponent<House_Chara>().PlayAction();
			}else{
				// Character objects beyond the list length are hidden.
				_obj.SetActive(false);
			}
		}

		// The window opens only here, at the end of the load chain; the loading screen opened in
		// ShowHouse closes after it.
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");

		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
	}
	
	/// <summary>
	/// Plays sound 2, then opens the screen matching the touched icon's name; any other name only
	/// plays the sound.
	/// </summary>
	public void TouchedMenu( GameObject arg_Btn){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		
		switch( arg_Btn.name ){
		case "Menu_Icon_1":
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Mand("1",null,null);
		break;
		case "Menu_Icon_2":
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Illust(null,null);
		break;
		case "Menu_Icon_3":
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Story("0");
		break;
		case "Menu_Icon_4":
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_House_Mix();
		break;
		}
	}
	
	/// <summary>
	/// Hides the first child of each child named house; children with other names are left as they
	/// are.
	/// </summary>
	public void ResetFocus(){
		for( int i = 0; i < obj_build.transform.childCount; i++){
			GameObject _o = obj_build.transform.GetChild(i).gameObject;
			if( _o.name == "house" ){
				_o.transform.GetChild(0).gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Clears the voice clip table and calls Unload(true) on each bundle slot Memory holds, which
	/// also destroys assets loaded from them. The voice dot bundle list is then emptied.
	/// </summary>
	public void UnLoadAsset(){
		Memory.Instance.VoiceDot.Clear();
		if( Memory.Instance.get_AssetBundle_HouseBG != null ){
			Memory.Instance.get_AssetBundle_HouseBG.Unload(true);
		}
		if( Memory.Instance.get_AssetBundle_AniGroup_1 != null ){
			Memory.Instance.get_AssetBundle_AniGroup_1.Unload(true);
		}
		if( Memory.Instance.get_AssetBundle_AniGroup_2 != null ){
			Memory.Instance.get_AssetBundle_AniGroup_2.Unload(true);
		}
		if( Memory.Instance.get_AssetBundle_AniGroup_3 != null ){
			Memory.Instance.get_AssetBundle_AniGroup_3.Unload(true);
		}
		if( Memory.Instance.get_AssetBundle_AniGroup_4 != null ){
			Memory.Instance.get_AssetBundle_AniGroup_4.Unload(true);
		}
		if( Memory.Instance.get_AssetBundle_AniGroup_5 != null ){
			Memory.Instance.get_AssetBundle_AniGroup_5.Unload(true);
		}
		if( Memory.Instance.get_AssetBundle_VoiceDot.Count > 0 ){
			for( int i = 0; i < Memory.Instance.get_AssetBundle_VoiceDot.Count; i++ ){
				Memory.Instance.get_AssetBundle_VoiceDot[i].Unload(true);
			}
			Memory.Instance.get_AssetBundle_VoiceDot.Clear();
			Memory.Instance.VoiceDot.Clear();
		}
	}

}
