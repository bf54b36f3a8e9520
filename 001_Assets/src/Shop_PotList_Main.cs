/*
 * Builds and runs the seed list of the pot shop window. ShowWindow loads the pot's cool-time
 * record and fills the grid's pre-made slots in a fixed order: shown random seeds, then the event
 * manager's seeds, then shown normal seeds. It then hides the leftover slots and shows the
 * selected seed in the detail panel. m_SeedCounter is both the count of filled slots and the index
 * of the next free one, so it is reset at the start of each ShowWindow.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Syderex.CodeExtensions;

public class Shop_PotList_Main : MonoBehaviour {

	public GameObject Object_Grid;

	public GameObject Object_Detail_view;

	//ArrowInfo
	public GameObject Object_Arrow_Left;

	public GameObject Object_Arrow_Right;

	public GameObject Object_Detail3;

	public GameObject Object_Banner;

	public UIScrollBar ScrollBar;
	
	public UIDraggablePanel m_DragPanel;

	//Param
	public int Set_Pot_ID;
	
	private string Select_slot_id;
	/// <summary>
	/// Pot cool-time record read by AddSeed: index 4 equal to "0" together with index 3 equal to a
	/// seed's item_id marks that seed as growing.
	/// </summary>
	private string[] LoadPotCoolTimeData;
	private int m_SeedCounter;
	/// <summary>
	/// Slot toggles keyed by seed id; the first slot registered for an id is kept, and later slots
	/// with the same id are not stored.
	/// </summary>
	private Dictionary<string, UIToggle> seedSlots;
	
	public void ShowWindow(int pot_id , string select_id = "0") {
		m_SeedCounter = 0;
		Set_Pot_ID = pot_id;
		Select_slot_id = select_id;
		LoadPotCoolTimeData = msystem.LoadCoolTime (Memory.Instance.pot_id[Set_Pot_ID]);
		DateTime coolTime = DateTime.Parse (LoadPotCoolTimeData [2]); 
		TimeSpan cTime = coolTime - DateTime.Now;

		CreateSeedBoard();
		
		//select initial data
		GameObject tmp_obj_slot = Object_Grid.transform.GetChild (0).gameObject;
		// Turns on the first slot's toggle as the initial selection.
		tmp_obj_slot.transform.Find ("ngui_slot").GetComponent<UIToggle> ().value = true;

		// Resets the scroll panel's clip rectangle to its fixed starting area.
		m_DragPanel.panel.clipRange = new Vector4(0, -4, 610, 322);
	}
	
	public void HideBanner() {
		Object_Banner.SetActive(false);
	}

	public void CloseWin() {
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	public void OnScroll() {
		// Arrows hide at the ends: below 0.01 only the right arrow shows, above 0.99 only the left
		// one shows, and at a value such as 0.5 both show.
		if( ScrollBar.value < 0.01 )  {
			Object_Arrow_Left.SetActive(false);			
			Object_Arrow_Right.SetActive(true);
		}
		else if( ScrollBar.value > 0.99 ) {
			Object_Arrow_Left.SetActive(true);
			Object_Arrow_Right.SetActive(false);		
		}
		else {
			Object_Arrow_Left.SetActive(true);
			Object_Arrow_Right.SetActive(true);		
		}
	}

	//=== Help Function =====================================================

	void CreateSeedBoard() {
	
		// The call order fixes the slot order, since each AddSeed takes the next grid child.
		AddRandomSeed();
		AddEventSeed();
		AddNormalSeed();
		HideUnusedSlots();
	

		Object_Grid.GetComponent<UIGrid>().repositionNow = true;

		// Shows the selected seed's detail before the window itself opens.
		Object_Detail_view.GetComponent<Shop_PotList_Detail>().ShowInfo( Set_Pot_ID , Select_slot_id  , false );
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void AddRandomSeed() {
		// Random seeds are the rows whose random_set is "-"; only those with show "1" get a slot.
		var		rtnDic =	OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "random_set", "-");
		int		randomSeedCount = rtnDic.Count;
		for  (int i = 0 ; i < randomSeedCount ; i++)
		{
			if( rtnDic[i]["show"].Equals("1") )
				AddSeed( rtnDic[i] , false );
		}
	}

	void AddEventSeed() {
		var		eventSeedStateList	= UnDisposableObjectsManager.m_obj_EventManager.GetComponent<EventManager>().m_list_evtstate_Seed;
		for  (int i = 0 ; i < eventSeedStateList.Count ; i++)
		{
			// Each event entry maps to the first seed row whose item_id matches its excute_id; no
			// match throws.
			var rtnDic = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", "" + eventSeedStateList[i].excute_id );
			var eventSeed = rtnDic[0];
			AddSeed( eventSeed , true );
		}
	}

	void AddNormalSeed() {
		var		viewDBCount = 	OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDBDataCount("db_seed_list");
		for  (int i = 0 ; i < viewDBCount ; i++)
		{
			// Rows are fetched by their index as a string key, from 0 to the table's row count
			// minus one.
			var rtnDic = 	OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataRow("db_seed_list", i.ToString() ); 

			// Skips random rows and hidden rows.
			if( rtnDic["random_set"].Equals("-") == false &&  rtnDic["show"].Equals("1") )
				AddSeed(rtnDic);
		}
	}

	void HideUnusedSlots() {
		for( int i=0; i<Object_Grid.transform.childCount; ++i ) {
			if( i >= m_SeedCounter )
				Object_Grid.transform.GetChild(i).gameObject.SetActive( false );
		}
	}

	void AddSeed( Dictionary<string, string> arg_SeedInfo, bool arg_Event = false ) {

		if( seedSlots == null )
			seedSlots = new Dictionary<string, UIToggle>();

		// Uses the next unused grid child; the grid must have at least as many children as seeds
		// shown, or GetChild throws.
		GameObject inst_Btn = Object_Grid.transform.GetChild(m_SeedCounter).gameObject;
		inst_Btn.SetActive(true);
		inst_Btn.transform.FindChild("complete").gameObject.SetActive(false);

		if( seedSlots.ContainsKey( arg_SeedInfo["id"] ) == false )
			seedSlots.Add( arg_SeedInfo["id"], inst_Btn.transform.FindChild("ngui_slot").GetComponent<UIToggle>() );

		if( Select_slot_id.ToInt() == m_SeedCounter ) {
		}

		if ( LoadPotCoolTimeData [4] == "0" && LoadPotCoolTimeData [3] == arg_SeedInfo["item_id"] ) {
			inst_Btn.transform.FindChild("now_growing").gameObject.SetActive(true);
		} else {
			inst_Btn.transform.FindChild("now_growing").gameObject.SetActive(false);
		}

		// No grade star is shown for random rows, for seed_grade "0" or for random_set "0".
		// Otherwise the star sprite follows random_set, so random_set "3" gives UI_grade_star_3.
		if( arg_SeedInfo["random_set"] == "-" ) {
			inst_Btn.transform.FindChild("grade").gameObject.SetActive(false);		
		}
		else if( arg_SeedInfo["seed_grade"] == "0" ) {
			inst_Btn.transform.FindChild("grade").gameObject.SetActive(false);	
		}
		else if (string.Format("UI_grade_star_{0}", arg_SeedInfo["random_set"]).CompareTo ("UI_grade_star_0") == 0) {
			inst_Btn.transform.FindChild("grade").gameObject.SetActive(false);		 
		} else {


			// check seed item complete
			var rtnDic_group = msystem.MandrakeListCreate (arg_SeedInfo["item_id"]);
			int mCount = 0;
			for (int i = 0; i < rtnDic_group.Count; i++) {
				int m_have_count = msystem.GetMandCount (rtnDic_group [i] ["type"].ToInt (), rtnDic_group [i] ["id"].ToInt ());
				if (m_have_count > 0) {
					mCount++;
				}
			}
			// The complete badge shows when every group entry is owned; a group with no entries
			// also counts as complete, since 0 equals 0.
			if (rtnDic_group.Count == mCount) {
				inst_Btn.transform.FindChild ("complete").gameObject.SetActive (true);	
			}

			
			// create seed grade
			inst_Btn.transform.FindChild("grade").gameObject.SetActive(true);
			inst_Btn.transform.FindChild("grade").GetComponent<tk2dBaseSprite>().SetSprite( string.Format("UI_grade_star_{0}", arg_SeedInfo["random_set"]) );
		}


		if( arg_SeedInfo["item_id"] == "0" ) {
			inst_Btn.transform.FindChild("have_bg").gameObject.SetActive(false);
		}
		else {
			inst_Btn.transform.FindChild("have_bg").gameObject.SetActive(false);		
			inst_Btn.transform.FindChild("have_bg").GetComponent<tk2dBaseSprite>().SetSprite( Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, "seed_have" );
		}
		
		// Event seeds always get the event tag. Other seeds use their hot column, and an unknown
		// tag hides the icon.
		if( arg_Event ) {
			inst_Btn.transform.FindChild("state_icon").gameObject.SetActive(true);
			inst_Btn.transform.FindChild("state_icon").GetComponent<tk2dBaseSprite>().SetSprite( Hot_icon_name("event") );
		}
		else if( Hot_icon_name(arg_SeedInfo["hot"]) == "-" ) {
			inst_Btn.transform.FindChild("state_icon").gameObject.SetActive(false);
		}
		else {
			inst_Btn.transform.FindChild("state_icon").gameObject.SetActive(true);
			inst_Btn.transform.FindChild("state_icon").GetComponent<tk2dBaseSprite>().SetSprite( Hot_icon_name(arg_SeedInfo["hot"]) );
		}
		
		//seed_icon
		tk2dBaseSprite tmp_Item_sprite = inst_Btn.transform.FindChild("0_icon").GetComponent<tk2dBaseSprite>();
		tmp_Item_sprite.SetSprite( Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, arg_SeedInfo["sprite"]);
		
		//hook event
		inst_Btn.GetComponent<Shop_PotList_Item>().item_id = arg_SeedInfo["id"];
		inst_Btn.GetComponent<Shop_PotList_Item>().pot_id = Set_Pot_ID;
		inst_Btn.GetComponent<Shop_PotList_Item>().m_Event = arg_Event;		

		// Advances to the next slot; HideUnusedSlots relies on this count.
		m_SeedCounter++;
	}
	
	/// <summary>
	/// Maps a hot tag to its shop sprite name, with "-" meaning no icon.
	/// </summary>
	string Hot_icon_name(string a_str) {
	
		switch(a_str) {
		case "update":
			return "UI_shop_update";
		case "new":
			return "UI_shop_new";
		case "best":
			return "UI_shop_best";
		case "hot":
			return "UI_shop_hot";
		case "event":
			return "UI_shop_event";
		case "sale":
			return "UI_shop_sale";
		case "live":
			return "UI_shop_liveup";
		default:
			return "-";		
		}	
	}
	
	
	/// <summary>
	/// Unloads the icon bundle kept by Shop_PotList_Item, including the assets loaded from it, and
	/// clears the back-button flag.
	/// </summary>
	void ResetBackbutton() {
		if (Memory.Instance.get_AssetBundle_IconPotInfo != null) {
			Memory.Instance.get_AssetBundle_IconPotInfo.Unload (true);
		}		
		Memory.Instance.BackButton = false;
	}
	
}
