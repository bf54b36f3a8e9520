/*
 * Runs the treasure-hunt selection window: it fetches the friend count, shows a cached or
 * downloaded event banner, optionally resets the six hunter slots on the server, loads icon
 * atlases for each distinct group, and fills one grid row per slot. When the player confirms a
 * slot, ConfirmSelect simulates the whole hunt locally as a random walk on a 17×17 board with a
 * border, collects rewards from boxes on cells it enters, and posts the totals to the server.
 * ResultTreasureHunt applies the returned rewards, and ShowResultWindow hands the recorded path to
 * the result scene. The fields carry the selected slot, star cost and walk data from the confirm
 * step to the result scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml ;
using System.Xml.Serialization ;
using Syderex.CodeExtensions;
using OwlDataAssetComponent;

public class Tamhum_goguma_main : MonoBehaviour {

	/// <summary>
	/// Its "Texture" variable receives the banner, and its "show_win" event is sent before the slot
	/// list is prepared.
	/// </summary>
	public PlayMakerFSM EventBanner;
	
	public GameObject MandrakeGrid;
	
	/// <summary>
	/// Slot index read from the touched row's name, which ShowMandrakeList sets to the row's child
	/// index; 0 is the player's own slot.
	/// </summary>
	int select_id ;
	
	/// <summary>
	/// Star cost sent as "use_star"; it stays "0" unless the reuse path in ConfirmSelectUseStar
	/// sets it.
	/// </summary>
	string use_star = "0" ;
	
	/// <summary>
	/// One entry per walk step, holding the direction, cell, box id and any item fields; passed to
	/// the result scene.
	/// </summary>
	List < Dictionary<string ,string >> move_direction;
	
	/// <summary>
	/// Step limit for the walk: friendcount + 10 for slot 0, otherwise the grade setting.
	/// </summary>
	int move_count_max;
	
	/// <summary>
	/// "x,y" cells chosen for boxes, also passed to the result scene.
	/// </summary>
	List < string > get_random_box_pos;

	/// <summary>
	/// Starts the window chain; it is also passed as the retry callback of its own request.
	/// </summary>
	public void ShowWindow(){
		string get_host = Memory.Instance.serverUrl + "/ajax_GetFriendList_v2.aspx";
		Dictionary < string, string > post_data_list = new Dictionary < string, string > ();
		post_data_list.Add("uuid" , Memory.Instance.uuid);
		post_data_list.Add("user_key" , Memory.Instance.userkey);
		GetComponent < HttpRequester > ().Request_Form ( get_host , 
															post_data_list , 
															GetFriendList ,
															ShowWindow );
	}
	
	void GetFriendList ( System.Xml.XmlDocument xmlFriendList )
	{
		// Only the first friend_count node is read; the chain continues whether or not the banner
		// is cached.
		Memory.Instance.friendcount = System.Convert.ToInt32(xmlFriendList.SelectNodes ("//friend_count").Item(0).InnerText) ;
		
		// The banner is downloaded once and cached in Memory, so later openings skip straight to
		// ViewListWindow.
		if ( Memory.Instance.TreasuerEventBanner == null ){
			string banner_path = string.Format ("{0}/{1}/{2}.png",Memory.Instance.serverUrl_Resource, msystem.SettingDevLoad ("LogoResourceFolder"), "treasure_banner_1" );
			GetComponent < WebImageDownLoader > ().Load (banner_path, dlg_ReloadTexture, dlg_Fail);
		}else{
			ViewListWindow();
		}
		
	}
	
	void dlg_ReloadTexture ( Texture2D arg_Texture ){
		Memory.Instance.TreasuerEventBanner = arg_Texture;
		ViewListWindow();
	}
	
	void ViewListWindow(){
		// The texture is assigned before "show_win" so the banner is set when the window opens.
		EventBanner.Fsm.Variables.GetFsmTexture ("Texture").Value = Memory.Instance.TreasuerEventBanner;
		EventBanner.Fsm.Event ( "show_win" ) ;
		
		// When the reset flag is set, icons are loaded only after the server accepts the new slot
		// list.
		if ( Memory.Instance.ResetTreasureMandrake ) {
			GameObject.Find ( "mainControl" ).GetComponent < Main_Control > ().ShowLoading (); 
			ResetTreasureHunt ();
		}else{
			ShowMandrakeIconLoad();
		}
	}
	
	void dlg_Fail ( string arg_error ){
		// A failed banner download hides the banner but still opens the window.
		EventBanner.gameObject.SetActive ( false ) ;
		ViewListWindow();
	}
	
	/// <summary>
	/// Shared failure handler for the HTTP requests and for non-success results: it closes the
	/// loading indicator and then the window.
	/// </summary>
	void Fail_Connect ( int result, string error )
	{
		Debug.Log ( string.Format ( "error {0}" , result ) );
		GameObject.Find ( "mainControl" ).GetComponent < Main_Control > ().CloseLoading ();
		CloseWin();
	}
	
	void ResetTreasureHunt () 
	{
		// The list must have at least six entries: slots 1–5 use indexes 0–4 and slot 6 uses index
		// 5.
		List < Dictionary < string , string > > mdlist = msystem.TreasureMandrakeList ();
	
		
		string get_host = Memory.Instance.serverUrl + "/ajax_ResetTreasureHunt.aspx";
		Dictionary < string, string > post_data_list = new Dictionary < string, string > ();
		post_data_list.Add("uuid" , Memory.Instance.uuid);
		post_data_list.Add("user_key" , Memory.Instance.userkey);
		
		for ( int i = 1  ; i <= 5 ; i ++ ){
			// Types are sent shifted by 3, so a local mandType of 1 is posted as "4";
			// ConfirmSelect applies the same shift.
			post_data_list.Add("slot_"+i+"_mandrake_type" ,  ( mdlist[i-1]["mandType"].ToInt() + 3 ).ToString() );
			post_data_list.Add("slot_"+i+"_mandrake_id" , mdlist[i-1]["id"]);
		}
		
		// Slot 6 always posts type "5", whatever its local mandType.
		post_data_list.Add("slot_6_mandrake_type" , "5");
		post_data_list.Add("slot_6_mandrake_id" , mdlist[5]["id"]);
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ResetTreasureHuntResponse>(
				get_host,
				post_data_list,
				delegate(ResetTreasureHuntResponse result) {
					
					GameObject.Find ( "mainControl" ).GetComponent < Main_Control > ().CloseLoading (); 
					
					if ( result.result == (int)GlobalConsts.ErrorNumber.Success ){
						// The local list is saved to Memory only after success, so a failed reset
						// leaves the reset flag set for the next opening.
						Memory.Instance.TreasureMandrakeList = mdlist;
						Memory.Instance.ResetTreasureMandrake = false ;
						Debug.Log ( Memory.Instance.TreasureMandrakeList[0] );
						ShowMandrakeIconLoad();
					}else{
						Fail_Connect ( 0, "error" );
					}
				},
				Fail_Connect
			);
	}	
	
	void SetTreasureHuntResult ( ResetTreasureHuntResponse result ){
		GameObject.Find ( "mainControl" ).GetComponent < Main_Control > ().CloseLoading (); 
		if ( result.result == (int)GlobalConsts.ErrorNumber.Success ){
			Memory.Instance.ResetTreasureMandrake = false ;
			ShowMandrakeIconLoad();
		}else{
			Fail_Connect ( 0, "error" );
		}
	}	

	
	List < string > load_icon_group = new List < string > ();
	Dictionary<string,tk2dSpriteCollectionData> load_icon_col = new Dictionary<string, tk2dSpriteCollectionData>() ;
	
	int load_icon_index ;
	int load_icon_count ;
	
	/// <summary>
	/// Collects each distinct atlas group once, in list order; every mandType "2" entry shares the
	/// single "mix" group.
	/// </summary>
	void ShowMandrakeIconLoad(){
		
		for ( int i = 0 ; i < Memory.Instance.TreasureMandrakeList.Count ; ++ i ){
			string set_group = string.Empty;
			if ( Memory.Instance.TreasureMandrakeList[i]["mandType"] == "2" ){
				set_group = "mix";
			}else{
				set_group = Memory.Instance.TreasureMandrakeList[i]["group"];
			}
			
			if ( !load_icon_group.Contains ( set_group ) ){
				load_icon_group.Add ( set_group );
			}
		}
		
		load_icon_count = load_icon_group.Count;
		CheckFriendIconLoad();
	}
	
	/// <summary>
	/// Runs once per group through LoadFriendsIcon's callback, one bundle at a time, and calls
	/// ShowMandrakeList once load_icon_index reaches load_icon_count.
	/// </summary>
	void CheckFriendIconLoad (){
		
		// Unload(true) also destroys objects already loaded from these cached bundles, not only
		// the bundle data.
		if ( Memory.Instance.get_AssetBundle_MixIcon != null ){
		 	Memory.Instance.get_AssetBundle_MixIcon.Unload(true);
		 }
		 
		 if ( Memory.Instance.get_AssetBundle_IconPotInfo != null ){
		 	Memory.Instance.get_AssetBundle_IconPotInfo.Unload(true);
		 }
		

		if ( load_icon_index < load_icon_count ) {
			if ( load_icon_group[load_icon_index] == "mix"){
				//믹스 로드 
				GetComponent < AssetBundleLoader > ().GetSingleAssetBundle ( "icon_mix.unity3d", LoadFriendsIcon );
			}else if ( load_icon_col.ContainsKey ( string.Format ( "icon_mand_group{0}.unity3d",load_icon_group[load_icon_index])) ){
				// Skips this group without a download and goes straight to the next index.
				Debug.Log ( "Already Contain key" ) ;
				load_icon_index ++ ;
				CheckFriendIconLoad();
			}else{
				GetComponent < AssetBundleLoader > ().GetSingleAssetBundle ( string.Format ( "icon_mand_group{0}.unity3d",load_icon_group[load_icon_index]), LoadFriendsIcon );
			}
		}else{
			ShowMandrakeList();
		}
	}
	
	//자산게시판 Icon 로드
	void LoadFriendsIcon ( AssetBundle tmp_AssetBundle )
	{
		
		
		
		tk2dSpriteCollectionData texCol = null;
		
		// The atlas asset name follows the group: "atlas_icon_mix" for mix, otherwise
		// "atlas_icon_mand_group" plus the group.
		if ( load_icon_group[load_icon_index] == "mix"){
			texCol = tmp_AssetBundle.Load( "atlas_icon_mix" , typeof (tk2dSpriteCollectionData) ) as tk2dSpriteCollectionData;
		}else{
			texCol = tmp_AssetBundle.Load( string.Format ( "atlas_icon_mand_group{0}",load_icon_group[load_icon_index]), typeof (tk2dSpriteCollectionData) ) as tk2dSpriteCollectionData;
		}
		
		// Keyed by group name; ShowMandrakeList looks atlases up by "mix" or by the entry's
		// "group".
		load_icon_col.Add ( load_icon_group[load_icon_index] , texCol );
		
		List < System.Object > texture_buf = new List< System.Object>();
		List < System.Object > material_buf = new List< System.Object>();
		
		// Each atlas texture and material is loaded by name before Unload(false), because that
		// call keeps loaded objects but frees the bundle, so they stay available to the sprite
		// collection.
		for(int num = 0; num < texCol.textures.Length; num++){
			texture_buf.Add( tmp_AssetBundle.Load( string.Format ( "atlas{0}" , num ) ));
			material_buf.Add( tmp_AssetBundle.Load( string.Format ( "atlas{0} material", num) ));
		}
		tmp_AssetBundle.Unload ( false );
        //AssetBundle dispose.
		
		
		load_icon_index ++ ;
		CheckFriendIconLoad();
	}
	
	
	
	
	/// <summary>
	/// Fills each grid child from the list entry with the same index, so the list must have at
	/// least as many entries as the grid has children.
	/// </summary>
	void ShowMandrakeList ()
	{
	
		for ( int i = 0 ; i < MandrakeGrid.transform.childCount; i ++ ){
			GameObject set_target = MandrakeGrid.transform.GetChild(i).gameObject;
			
			
			// The touch handlers turn this name back into select_id through the button's
			// grandparent.
			set_target.name = i.ToString();
			
			// All three status markers start hidden, then at most one is turned on below.
			set_target.transform.FindChild ( "button_reuse" ).gameObject.SetActive( false );
			set_target.transform.FindChild ( "Label_aleady_use" ).gameObject.SetActive( false );
			set_target.transform.FindChild ( "Label_no_have" ).gameObject.SetActive( false );
			
			if ( Memory.Instance.TreasureMandrakeList[i]["mandType"] == "2" ){
				set_target.transform.FindChild ( "icon_mandrake" ).GetComponent < tk2dBaseSprite > ().SetSprite ( load_icon_col [ "mix" ] , Memory.Instance.TreasureMandrakeList[i]["sprite"] );
				// No owned copy beats completion: the use button hides and "Label_no_have" shows
				// even if the slot is already complete.
				if ( msystem.GetMandCount ( 2 , Memory.Instance.TreasureMandrakeList[i]["id"].ToInt() ) <= 0 ){
					set_target.transform.FindChild ( "button_use" ).gameObject.SetActive( false );
					set_target.transform.FindChild ( "Label_no_have" ).gameObject.SetActive( true );
				}else if ( Memory.Instance.TreasureMandrakeList[i]["is_complete"] == "True" ){
					set_target.transform.FindChild ( "button_use" ).gameObject.SetActive( false );
					
					// Row 0, the player's slot, never offers reuse; other rows offer it only when
					// the "treasure_try_again_use" setting is "1".
					if ( i != 0 && msystem.SettingLoad ("treasure_try_again_use") == "1" ){
						set_target.transform.FindChild ( "button_reuse" ).gameObject.SetActive( true );
					}else{
						set_target.transform.FindChild ( "Label_aleady_use" ).gameObject.SetActive( true );
					}
				}
			}else{
				set_target.transform.FindChild ( "icon_mandrake" ).GetComponent < tk2dBaseSprite > ().SetSprite ( load_icon_col [ Memory.Instance.TreasureMandrakeList[i]["group"] ] , Memory.Instance.TreasureMandrakeList[i]["sprite"] );
				
				if ( msystem.GetMandCount ( Memory.Instance.TreasureMandrakeList[i]["mandType"].ToInt() , Memory.Instance.TreasureMandrakeList[i]["id"].ToInt() ) <= 0 ){
					set_target.transform.FindChild ( "button_use" ).gameObject.SetActive( false );
					set_target.transform.FindChild ( "Label_no_have" ).gameObject.SetActive( true );
				}else if ( Memory.Instance.TreasureMandrakeList[i]["is_complete"] == "True" ){
					set_target.transform.FindChild ( "button_use" ).gameObject.SetActive( false );
					
					if ( i != 0 && msystem.SettingLoad ("treasure_try_again_use") == "1" ){
						set_target.transform.FindChild ( "button_reuse" ).gameObject.SetActive( true );
					}else{
						set_target.transform.FindChild ( "Label_aleady_use" ).gameObject.SetActive( true );
					}
				}
			}
			
			
			if ( i == 0 ){
				// The nickname is URL-escaped in Memory, so it is unescaped for display.
				set_target.transform.FindChild ( "slot_name" ).FindChild ( "label_mandname" ).GetComponent< SysFontText >().Text =UnityEngine.WWW.UnEscapeURL ( Memory.Instance.user_nick );
				// Shows the player's step count as friendcount + 10, e.g. 7 friends gives 17;
				// ConfirmSelect uses the same value.
				set_target.transform.FindChild ( "slot_count" ).FindChild ( "label_count" ).GetComponent<SysFontText>().Text = string.Format ( msystem.TextLoad(464) , Memory.Instance.friendcount+ 10 );
			}else{
				set_target.transform.FindChild ( "slot_name" ).FindChild ( "label_mandname" ).GetComponent< SysFontText >().Text = string.Format("{0} {1}",Memory.Instance.TreasureMandrakeList[i]["character_title"],Memory.Instance.TreasureMandrakeList[i]["character_name"]);
				set_target.transform.FindChild ( "slot_count" ).FindChild ( "label_count" ).GetComponent<SysFontText>().Text = string.Format ( msystem.TextLoad(464) , msystem.SettingLoad ( string.Format ( "treasure_move_count_grade{0}", Memory.Instance.TreasureMandrakeList[i]["grade"] ) ) );
			}
			
		}
		
		
		//창 오픈하기.
		GetComponent < PlayMakerFSM > ().Fsm.Event ( "show_win" );
	
	}
	

	

	/// <summary>
	/// Shows a confirm with the step count this slot would get; "ConfirmSelect" and "CancelConfirm"
	/// are passed by name, so renaming those methods needs these strings changed too.
	/// </summary>
	void TouchStartSelect ( GameObject touch )
	{
		select_id = touch.transform.parent.transform.parent.gameObject.name.ToInt () ;
		
		if ( select_id == 0 ){
			GameObject.Find ( "mainControl" ).GetComponent < Main_Control > ().Confirm ( string.Format ( msystem.TextLoad(471), Memory.Instance.friendcount + 10 ) , 
																						msystem.TextLoad(3) , 
																						gameObject,
																						"ConfirmSelect",
																						"CancelConfirm",
																						true) ; 
		}else{
			GameObject.Find ( "mainControl" ).GetComponent < Main_Control > ().Confirm ( string.Format ( msystem.TextLoad(466), msystem.SettingLoad ( string.Format ( "treasure_move_count_grade{0}", Memory.Instance.TreasureMandrakeList[select_id]["grade"] ) ) ) , 
																						msystem.TextLoad(3) , 
																						gameObject,
																						"ConfirmSelect",
																						"CancelConfirm",
																						true) ;
		}
		
	}
	
	/// <summary>
	/// The reuse price list is {"2", cost by grade}; ConfirmSelectUseStar reads index 0 as the
	/// user-data slot and index 1 as the amount.
	/// </summary>
	void TouchReStartSelect ( GameObject touch )
	{
		select_id = touch.transform.parent.transform.parent.gameObject.name.ToInt () ;
		List < string > needMoneyList = new List < string > (); 
		needMoneyList.Add ( "2" );
		needMoneyList.Add ( msystem.SettingLoad ( string.Format ( "treasure_try_again_cost_grade{0}", Memory.Instance.TreasureMandrakeList[select_id]["grade"] ) ) );
		GameObject.Find ( "mainControl" ).GetComponent < Main_Control > ().ConfirmMoney ( needMoneyList  , 
																						msystem.TextLoad(474) , 
																						msystem.TextLoad(3) , 
																						gameObject,
																						"ConfirmSelectUseStar",
																						"CancelConfirm" ); 
	}
	
	/// <summary>
	/// Cancel callback named in the confirm dialogs; it does nothing.
	/// </summary>
	void CancelConfirm()
	{
	}
	
	void ConfirmSelectUseStar ( List < string > setPriceList )
	{
		// Example: a price of {"2","30"} needs user-data slot 2 to hold at least 30, otherwise the
		// shop opens with text 32 (slot + 30).
		if ( msystem.LoadUserData ( ) [ setPriceList[0].ToInt() ] >= setPriceList[1].ToInt() ){
			use_star = setPriceList[1];
			ConfirmSelect();
		}else{
			GameObject.Find ("mainControl").GetComponent < Main_Control > ().GoShop ( msystem.TextLoad( setPriceList[0].ToInt() + 30 ) , msystem.TextLoad(3) , setPriceList[0].ToInt() ) ;
		}
	}
	
	/// <summary>
	/// Plays the whole hunt locally before any request: it builds the board, places boxes, runs the
	/// random walk, totals the rewards and posts them.
	/// </summary>
	void ConfirmSelect (){
		
		if ( select_id == 0 ){
			move_count_max = Memory.Instance.friendcount+10;
		}else{
			move_count_max = msystem.SettingLoad ( string.Format ( "treasure_move_count_grade{0}", Memory.Instance.TreasureMandrakeList[select_id]["grade"] )).ToInt();	
		}	
		
		
		
		int wide = 15;
		int height = 15;
		
		// A one-cell border around the 15×15 area makes edge neighbour checks stay in range.
		int wide_real = wide + 2;
		int height_real = height + 2;
		
		int get_count = 0 ;
		// Random.Range with ints excludes the maximum, so the +1 lets the set number reach
		// treasure_set_max_count.
		string db_set_type = UnityEngine.Random.Range ( 1 , msystem.SettingLoad ( "treasure_set_max_count" ).ToInt() + 1 ).ToString () ;
		Dictionary < int , Dictionary < string ,string > > dbBoxCell = new Dictionary < int, Dictionary<string,string> > ();
		Dictionary < int , Dictionary < string ,string > > dbList = OwlDataAssetManager.Instance.FindData ( "db_treasure_item" , "season_v2" , msystem.SettingLoad ( "treasure_now_season" ) );
		
		// Reads dbList by keys 0 to Count-1 and keeps rows with get "1" in the chosen set,
		// renumbered from 0 in dbBoxCell.
		for ( int i = 0 ; i < dbList.Count ; i ++ ){
			if ( dbList[i]["get"] == "1" && dbList[i]["set"] == db_set_type ){
				dbBoxCell.Add ( get_count , dbList[i]);
				get_count ++ ;
			}
		}
		
		
		// With 17 cells, the integer 17/2 gives 8, so the start is the centre (8,8).
		int px = Mathf.FloorToInt ( wide_real / 2 );
		int py = px;
		
		List < List < int > > map_cell = new List< List < int > >() ;
		List < List < int > > map_item = new List< List < int > >() ;
		
		List < string > map_pos = new List<string>() ;
		string pos_target = string.Empty;
		
		for ( int i = 0 ; i < height_real ; i ++ ){
			
			string yy = string.Empty;
			
			List < int > wide_cell = new List<int> ();
			List < int > wide_item = new List<int> ();
			
			// Cell codes: 0 is border or visited, 1 is open, 2 is the start. Only 1 counts as
			// walkable, so the walk never returns to the start.
			if ( i == 0 || i == height_real-1 ){
				for ( int j = 0; j < wide_real ; j ++ ){
					wide_cell.Add ( 0 );
					wide_item.Add ( 0 );
					yy += "X";
				}
			}else if ( i == py ){
				for ( int j = 0; j < wide_real ; j ++ ){
					if ( j == 0 || j == wide_real-1 ){
						wide_cell.Add(0);
						yy += "X";
					}else if ( j == px ){
						wide_cell.Add(2);
						wide_item.Add ( 0 );
						yy += "S";
					}else{
						yy += "O";
						wide_cell.Add(1);
						pos_target = string.Format ( "{0},{1}", j, i );
						
						// map_pos ends up holding the 224 interior cells (15×15 minus the start)
						// as "x,y" strings.
						if ( !map_pos.Contains ( pos_target ) ){
							map_pos.Add ( pos_target );
						}
						
						
					}
					wide_item.Add ( 0 );
				}
			}else{
				for ( int j = 0; j < wide_real ; j ++ ){
					if ( j == 0 || j == wide_real-1 ){
						wide_cell.Add(0);
						yy += "X";
					}else{
						pos_target = string.Format ( "{0},{1}", j, i );
						if ( !map_pos.Contains ( pos_target ) ){
							map_pos.Add ( pos_target );
						}
						yy += "O";
						wide_cell.Add ( 1 );
					}
					wide_item.Add ( 0 );
				}
			}
			map_cell.Add ( wide_cell );
			map_item.Add ( wide_item );
		}
		
		
		get_random_box_pos = new List < string >();
		
		// Draws distinct cells by rejection, so it finishes only if get_count is at most
		// map_pos.Count.
		for ( int i = 0 ; i < get_count ; ){
			string getrand = map_pos[Random.Range(0,map_pos.Count)];
			
			if ( !get_random_box_pos.Contains ( getrand ) ){
				get_random_box_pos.Add ( getrand ) ;
				i++;
			}
		}
		
		int item_index = 0 ;
		for ( int i = 0 ; i < get_random_box_pos.Count; i ++ ){
			string[] treasurePosArray = get_random_box_pos[i].Split ( ',' );
			// Each chosen cell gets the next box's id from dbBoxCell; 0 means no box.
			map_item [treasurePosArray[0].ToInt()][treasurePosArray[1].ToInt()] = dbBoxCell[item_index]["id"].ToInt();
			item_index ++ ;
		}
		
		
		
		
		
		int push_count = 1;
		
		string get_coin = "0" ;
		string get_star = "0" ;
		string get_mat = "0" ;
		int get_reward_mat_count = 0 ;
		string get_mat_id = "0" ;
		string get_reward_mat_id = "0" ;
		
		
		
		move_direction = new List<Dictionary<string, string>>();
		
		// Each pass takes one step; the walk ends early when all four neighbours are closed, so
		// move_direction may hold fewer than move_count_max entries.
		while ( push_count <= move_count_max ){
			
			List < string > dir_array = new List < string > () ;
			if ( map_cell [py-1] [px] == 1 ){
				dir_array.Add ( "up" );
			}
			if ( map_cell [py+1] [px] == 1 ){
				dir_array.Add ( "down" );
			}
			if ( map_cell [py] [px-1] == 1 ){
				dir_array.Add ( "left" );
			}
			if ( map_cell [py] [px+1] == 1 ){
				dir_array.Add ( "right" );
			}
			
			if ( dir_array.Count == 0 ){
				break ;
			}
			
			string rand_select = dir_array[Random.Range(0,dir_array.Count)];
			
			switch ( rand_select ){
			
				// Up lowers py because rows count down from the top.
				case "up" : py -= 1 ; 
					break ;
			
				case "down" : py += 1 ; 
					break ;
				
				case "left" : px -= 1 ; 
					break ;
					
				case "right" : px += 1 ; 
					break ;
				
			}
			
			// The entered cell is set to 0 so the walk never re-enters it and each box is
			// collected at most once.
			map_cell [py] [px] = 0;
			Dictionary < string, string > move_pos_dic = new Dictionary<string, string>();
			move_pos_dic.Add ( "move_dir" , rand_select ) ;
			move_pos_dic.Add ( "box_pos" , string.Format ( "{0}_{1}", px , py ) ) ;
			move_pos_dic.Add ( "box" , map_item[py][px].ToString() );
			
			if ( map_item[py][px] != 0 ){
				Dictionary < string , string > itemDataBuf = OwlDataAssetManager.Instance.FindData ( "db_treasure_item" , "id", map_item[py][px].ToString() ) [0];
				
				move_pos_dic.Add ( "item_type" , itemDataBuf["type"] );
				move_pos_dic.Add ( "item_id" , itemDataBuf["item_id"] );
				move_pos_dic.Add ( "item_cnt" , itemDataBuf["item_cnt"] );
				
				switch ( itemDataBuf["type"] ){
					case "1" :	//coin , star
						switch ( itemDataBuf["item_id"] ){
							case "1" :
								// Totals are kept as strings and re-parsed on each addition.
								get_coin = ( get_coin.ToInt() + itemDataBuf["item_cnt"].ToInt() ).ToString();
								break ;
							case "2" :
								get_star = ( get_star.ToInt() + itemDataBuf["item_cnt"].ToInt() ).ToString();
								break ;
						}
						break ;
						
					case "2" : //상자 아이템 
						// Only the last type 2 box's id is kept, but counts from all type 2 boxes
						// are added together.
						get_mat_id = itemDataBuf["item_id"];
						get_mat = ( get_mat.ToInt () + itemDataBuf["item_cnt"].ToInt() ).ToString();
						break ;
						
					case "6" :	//합성 재료
						
						get_reward_mat_id = itemDataBuf["item_id"];
						
						// Material counts are added only while the player holds fewer than
						// "combine_getmate_limit"; the id is still recorded even when the count is
						// skipped.
						if ( Memory.Instance.MaterialData.Get( get_reward_mat_id.ToInt()) < msystem.SettingLoad ("combine_getmate_limit").ToInt() ){
							get_reward_mat_count = get_reward_mat_count + itemDataBuf["item_cnt"].ToInt();
						}
						
						break;
				}
					
			}
			
			move_direction.Add ( move_pos_dic ) ;
			push_count ++ ;
		}
		
		GameObject.Find ( "mainControl" ).GetComponent < Main_Control > ().ShowLoading () ;
		
		
		string get_host = Memory.Instance.serverUrl + "/ajax_CompleteTreasureHunt.aspx";
		Dictionary < string, string > post_data_list = new Dictionary < string, string > ();
		post_data_list.Add("uuid" , Memory.Instance.uuid);
		post_data_list.Add("user_key" , Memory.Instance.userkey);
		post_data_list.Add ( "treasure_hunt_slot_idx" , Memory.Instance.TreasureMandrakeList[select_id]["slot_idx"] );
		post_data_list.Add ( "treasure_hunt_mandrake_type" , ( ( Memory.Instance.TreasureMandrakeList[select_id]["mandType"].ToInt() + 3 ) ).ToString() );
		post_data_list.Add ( "treasure_hunt_mandrake_id" , Memory.Instance.TreasureMandrakeList[select_id]["id"] );
		post_data_list.Add ( "use_star" , use_star );
		// Money is box coins plus a per-step bonus: 20 steps, a setting of 5 and one 100-coin box
		// give 200.
		post_data_list.Add ( "reward_money" , string.Format ( "{0}", get_coin.ToInt() + ( move_direction.Count * ( msystem.SettingLoad ( "treasure_move_get_coin" ) ).ToInt() ) ) );
		post_data_list.Add ( "reward_star" , get_star );
		post_data_list.Add ( "reward_inventory_item_id" , get_mat_id );
		post_data_list.Add ( "reward_inventory_item_count" , get_mat );
		post_data_list.Add ( "reward_material_item_id" , get_reward_mat_id );
		post_data_list.Add ( "reward_material_item_count" , get_reward_mat_count.ToString() );
		post_data_list.Add ( "reward_mandrake_composite_id" , "0" );
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<CompleteTreasureHuntResponse>(
				get_host,
				post_data_list,
				ResultTreasureHunt,
				Fail_Connect
			);		
	}
	
	
	void ResultTreasureHunt ( CompleteTreasureHuntResponse result )
	{
		
		GameObject.Find ( "mainControl" ).GetComponent < Main_Control > ().CloseLoading () ;
		if ( result.result == (int)GlobalConsts.ErrorNumber.Success ){
			// The server's use_star value is applied to the star user data with false, and the top
			// bar is refreshed before the rewards are added.
			msystem.ChangeUserData( (int)GlobalConsts.ItemType_1_ItemNumber.Star, result.use_star , false );
			GameObject.Find ( "main_top" ).GetComponent < Menu_Top > ().ShowUserInfo( false );
			
			
			msystem.ChangeUserData ( 1, result.reward_money , true ) ;
			msystem.ChangeUserData ( 2, result.reward_star , true ) ;

			// An id of 0 means no reward of that kind was given.
			if ( result.reward_inventory_item_id != 0 ){
				msystem.ChangeItemCount ( result.reward_inventory_item_id , true , result.reward_inventory_item_count );
			}
			
			if ( result.reward_material_item_id != 0 ){
				Memory.Instance.MaterialData.Inc ( result.reward_material_item_id , result.reward_material_item_count );
							
			}
			
			
			ShowResultWindow() ;
			
			
			// Unity defers Destroy until the frame ends, so this write still runs after
			// ShowResultWindow.
			Memory.Instance.TreasureMandrakeList[select_id]["is_complete"] = "True";
		}else{
			Fail_Connect ( result.result , "error" );
		}
		
	}
	

	void ShowResultWindow () 
	{
		// The result scene gets the path, slot, step limit and box cells collected by
		// ConfirmSelect.
		Destroy ( gameObject ) ;
		GameObject.Find ( "sceneControl" ).GetComponent<sceneControl>().Open_Tamhum_Goguma_Result ( move_direction , select_id , move_count_max , get_random_box_pos ) ;
	}
	
	void CloseWin ()
	{
		GameObject.Find ( "soundControl" ).gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		
		// Refreshes the label on the treasure main screen only when that instance exists.
		if ( GameObject.Find ( "Tamhum_Main(Clone)" ) ){
			GameObject.Find ( "Tamhum_Main(Clone)" ).gameObject.GetComponent < Tamhum_goguma > ().SetNewLabel () ;
		}
		
		GetComponent<PlayMakerFSM>().Fsm.Event ( "close_win" );
		
	}
	
	/// <summary>
	/// Clears the shared back-button flag in Memory.
	/// </summary>
	void ResetBackbutton (){
		Memory.Instance.BackButton = false ;
	}
}
