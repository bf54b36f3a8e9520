/*
 * Edits which owned seeds are placed in the house list, and in what order. When the dynamic list
 * initialises, the saved "HOUSELIST" entries are loaded into load_house_list and drawn into the
 * fixed slots of GridSetHouse. The owned-seed list is then drawn with each seed marked as selected
 * or already placed. Touching a seed or a house slot records the selection and shows the matching
 * In, Out, Up or Down buttons. HouseIn, HouseOut and the move methods change only the in-memory
 * list and redraw it. HouseConfigConfirm is the single point that saves the list or deletes the
 * saved data.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex.CodeExtensions;
using Syderex.OwlNGUIExtensions;

public class House_EditPanel : MonoBehaviour {
	public OwlNGUIDynamicList ListController;
	public UIGrid GridSetHouse;
	public GameObject SeedListGrid;
	public GameObject HouseListText;
	public SysFontText Label_Subtitle_Seed;
	public SysFontText Label_Subtitle_House;
	
	public GameObject Button_House_In;
	public GameObject Button_House_Out;
	public GameObject Button_House_Up;
	public GameObject Button_House_Down;
	
	/// <summary>
	/// Rows from CreateHaveSeedList, indexed by list item position and read for item_id, sprite,
	/// name and group_name.
	/// </summary>
	private List<Dictionary<string, string>> setList;
	
	/// <summary>
	/// Seed item_ids in house order; an entry's position is the index of the house slot that shows
	/// it.
	/// </summary>
	private List<string> load_house_list;
	private int load_house_count;
	
	private GameObject select_house_list_slot;
	/// <summary>
	/// "0" marks that no seed is selected; HouseIn and HouseListTouch reset it to this.
	/// </summary>
	private string select_seed_id = "0";
	/// <summary>
	/// Holds the selected house slot index as a string, because ShowHouseList names each slot after
	/// its index.
	/// </summary>
	private string select_house_id = "0";
	
	/// <summary>
	/// Number of house slots in the grid, which also caps how many seeds can be placed.
	/// </summary>
	private int GridSetHouseChildCount;
	
	private void Start () {		
		// Both handlers are removed again in OnDestroy.
		ListController.OnListItemUpdated += SlotUpdateHandler;
		ListController.OnListInitialised += SetupListPanel;
	}
	
	private void OnDestroy() {
		ListController.OnListItemUpdated -= SlotUpdateHandler;
		ListController.OnListInitialised -= SetupListPanel;
	}
	
	public void ShowHouseEditPanel () {
		Button_House_In.SetActive(false);
		Button_House_Out.SetActive(false);
		Button_House_Up.SetActive(false);
		Button_House_Down.SetActive(false);
	}
	
	private void SetupListPanel () {
		// The house list must be loaded first, because SlotUpdateHandler reads load_house_list to
		// set each seed's disabled marker.
		LoadHouseListFromLocal();
		ShowSeedList();
	}
	
	private void ShowSeedList () {
		setList = msystem.CreateHaveSeedList(false);
		Label_Subtitle_Seed.Text = string.Format(msystem.TextLoad(498), setList.Count);
		
		// Only items visible right now are filled by the loop below; other items are filled
		// through the OnListItemUpdated handler.
		ListController.Capacity = setList.Count;
		ListController.RefreshListItems();
		
		for (int i=0; i < ListController.Capacity; ++i) {
			if (ListController.IsListItemVisible(i)) {
				SlotUpdateHandler( ListController.GetListItemAt(i), i);
			}
		}
	}
	
	/// <summary>
	/// List items are reused, so every marker is set explicitly on each call. The item is renamed
	/// to its item_id so that SeedListTouch and ChangeStateSeed can find it by name.
	/// </summary>
	public void SlotUpdateHandler ( GameObject target, int i) {
		string item_id = setList[i]["item_id"];
		target.name = setList[i]["item_id"];
		
		// Icon
		target.transform.FindChild("seed_icon").GetComponent<tk2dBaseSprite>().SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, setList[i]["sprite"]);
		// name
		target.transform.FindChild("seed_name").GetComponent<SysFontText>().Text = setList[i]["name"];
		// Group name
		target.transform.FindChild("seed_group").GetComponent<SysFontText>().Text = setList[i]["group_name"];
		
		// Setting Sprite
		if (select_seed_id == item_id) {
			target.transform.FindChild("select").gameObject.SetActive(true);
		} else {
			target.transform.FindChild("select").gameObject.SetActive(false);
		}
		
		// Setting Disable Sprite
		target.transform.FindChild("disable").gameObject.SetActive(load_house_list.Contains(item_id));
	}
	
	
	// *********************************************************************************************************
	// House List
	// *********************************************************************************************************
	private void LoadHouseListFromLocal () {
		// Rebuilt from scratch on each load. Null or empty saved entries are dropped.
		load_house_list = new List<string>();
		
		if (Load.LoadStringArray("HOUSELIST") != null) {
			foreach (string item in Load.LoadStringArray("HOUSELIST")) {
				if (!string.IsNullOrEmpty(item)) { load_house_list.Add(item); }
			}
		}
		
		ShowHouseList();
	}
	
	private void ShowHouseList () {
		load_house_count = msystem.StringArrayCount(load_house_list.ToArray());
		
		// With no placed seeds, a hint text is shown and all edit buttons are hidden.
		if (load_house_count == 0) {
			HouseListText.SetActive(true);
			
			Button_House_In.SetActive(false);
			Button_House_Out.SetActive(false);
			Button_House_Up.SetActive(false);
			Button_House_Down.SetActive(false);
		} else {
			HouseListText.SetActive(false);
		}
		
		Label_Subtitle_House.Text 	= string.Format(msystem.TextLoad(499), load_house_count);
		
		// Slot i shows house entry i and is renamed to "i"; slots past the count are hidden. For
		// example, with 3 entries and 8 slots, slots "0" to "2" are filled and 5 are hidden.
		GridSetHouseChildCount 		= GridSetHouse.transform.childCount;
		for (int i = 0; i < GridSetHouseChildCount; ++i) {
			GameObject child = GridSetHouse.transform.GetChild(i).gameObject;
			
			if (i < load_house_count) {
				child.SetActive(true);
				
				child.name = i.ToString();
				
				// Uses the first db_seed_list row whose item_id matches the entry.
				Dictionary<string, string> item_info = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", load_house_list[i])[0];
				child.transform.FindChild("seed_icon").GetComponent<tk2dBaseSprite>().SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, item_info["sprite"]);
				child.transform.FindChild("seed_name").GetComponent<SysFontText>().Text = item_info["name"];
				child.transform.FindChild("seed_group").GetComponent<SysFontText>().Text = item_info["group_name"];
			} else {
				child.SetActive(false);
			}
		}
		
		// Asks the grid to lay itself out again after slots were shown or hidden.
		GridSetHouse.repositionNow = true;
	}
	
	
	// *********************************************************************************************************
	// Touch Function
	// *********************************************************************************************************
	private void SeedListTouch (GameObject a_SeedList) {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		
		// The touched object's parent is a seed list item, named with its item_id by
		// SlotUpdateHandler.
		select_seed_id = a_SeedList.transform.parent.name;
		select_house_id = string.Empty;
		
		// The In button appears only while a slot is free: with 8 slots and 8 entries it stays
		// hidden.
		if (load_house_count < GridSetHouseChildCount) {
			Button_House_In.SetActive(true);
		}
		
		Button_House_Out.SetActive(false);
		Button_House_Up.SetActive(false);
		Button_House_Down.SetActive(false);
	}
	
	public void HouseListTouch_v2 () {
		Debug.Log("HouseListTouch_v2");
	}
	
	public void HouseListTouch (GameObject a_ngui) {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		
		// The parent is a house slot named with its index, so select_house_id becomes that index.
		select_house_list_slot = a_ngui.transform.parent.gameObject;
		select_seed_id = "0";
		select_house_id = select_house_list_slot.name;
		
		Button_House_In.SetActive(false);
		
		Button_House_Out.SetActive(true);
		Button_House_Up.SetActive(true);
		Button_House_Down.SetActive(true);
	}
	
	
	// *********************************************************************************************************
	// Seed & House State
	// *********************************************************************************************************
	private void HouseIn () {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		
		// A seed already in the list is not added twice; alert 490 is shown instead.
		if (!load_house_list.Contains(select_seed_id)) {
			load_house_list.Add(select_seed_id);
			
			ShowHouseList();
		} else {
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(490), msystem.TextLoad(3), 0, string.Empty);
		}
		
		// Updates the seed row's disabled marker to match the list and clears its select marker.
		ChangeStateSeed(select_seed_id, load_house_list.Contains(select_seed_id));
		select_seed_id = "0";
		Button_House_In.SetActive(false);
	}
	
	private void HouseOut () {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		
		if (load_house_list.Count > 0) {
			if (load_house_list.Contains(load_house_list[select_house_id.ToInt()])) {
				// Clears the seed row's disabled marker before the entry is removed, so the seed
				// can be placed again.
				ChangeStateSeed(load_house_list[select_house_id.ToInt()], false);
				
				load_house_list.RemoveAt(select_house_id.ToInt());
				ShowHouseList();
			}
		}
		
		// This check is true when the selected index now equals the list length, which happens
		// after the last entry is removed. For example, with 3 entries and "2" selected, removal
		// leaves 2 entries, so the buttons are hidden and the slot highlight is cleared.
		if (select_house_id.ToInt() == load_house_list.Count) {
			Button_House_Out.SetActive(false);
			Button_House_Up.SetActive(false);
			Button_House_Down.SetActive(false);
			
			DisableSelectHouse();
		}
	}
	
	private void ChangeStateSeed (string seed_id, bool a_contains) {
		// Only seed rows that exist under SeedListGrid are changed here. Other rows pick up the
		// state the next time SlotUpdateHandler draws them.
		if (SeedListGrid.transform.FindChild(seed_id)) {
			GameObject tmpSeedList = SeedListGrid.transform.FindChild(seed_id).gameObject;
			tmpSeedList.transform.FindChild("select").gameObject.SetActive(false);
			tmpSeedList.transform.FindChild("disable").gameObject.SetActive(a_contains);
		}
	}
	
	private void DisableSelectHouse () {
		GameObject slotParent = select_house_list_slot.transform.parent.gameObject;
			GameObject selectSlot = slotParent.transform.FindChild(select_house_list_slot.name).gameObject;
				selectSlot.transform.FindChild("select").gameObject.SetActive(false);
	}
	
	// House Sort
	private void ReSelectMove (int a_move) {
		GameObject slotParent = select_house_list_slot.transform.parent.gameObject;
		// The neighbour slot is found by its index name: with "2" selected, a move of -1 targets
		// slot "1".
		GameObject targetSlot = slotParent.transform.FindChild((select_house_list_slot.name.ToInt() + a_move).ToString()).gameObject;
		GameObject targetNgui = targetSlot.transform.FindChild("ngui").gameObject;
		
		// House Sort
		string tmpReSortItemId 	= load_house_list[select_house_id.ToInt()];
		// Turns on the neighbour's toggle so the highlight moves with the entry.
		targetSlot.transform.FindChild("ngui").GetComponent<UIToggle>().value = true;
		
		// Swaps the selected entry with its neighbour in the list.
		load_house_list[select_house_id.ToInt()] = load_house_list[select_house_id.ToInt() + a_move];
		load_house_list[select_house_id.ToInt() + a_move] = tmpReSortItemId;
		
		// Re-selects the neighbour slot, so select_house_id and select_house_list_slot follow the
		// moved entry.
		HouseListTouch(targetNgui);
	}
	
	private void HouseMoveUp () {
		// The first entry cannot move up; alert 495 is shown instead.
		if (select_house_id != "0") {
			ReSelectMove( -1 );
			ShowHouseList();
		} else {
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(495), msystem.TextLoad(3), 0, string.Empty);
		}
	}
	
	private void HouseMoveDown () {
		// The last entry cannot move down; the same alert is shown.
		if (select_house_id.ToInt() != load_house_list.Count - 1) {
			ReSelectMove( 1 );
			ShowHouseList();
		} else {
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(495), msystem.TextLoad(3), 0, string.Empty);
		}
	}
	
	
	// *********************************************************************************************************
	// Complete Check
	// *********************************************************************************************************
	private void HouseConfigConfirm () {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		
		// An empty list asks whether to clear the saved data. One to four entries are rejected.
		// Five or more are saved.
		if (load_house_list.Count <= 0) {
			// The dialog calls back ResetHouseData or ContinueEdit by name on this object.
			GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(496), msystem.TextLoad(3), this.gameObject, "ResetHouseData", "ContinueEdit", true, 0f, null);
		} else if (load_house_list.Count > 0 && load_house_list.Count < 5) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(497), msystem.TextLoad(3), 0, string.Empty);
		} else {
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(492), msystem.TextLoad(3), 0, string.Empty);
			ConfirmComplete();
		}
	}
	
	private void ResetHouseData () {
		// Removes the saved list, so no house list is left stored.
		Save.Delete("HOUSELIST");
		GameObject.Find("main_bottom").GetComponent<Menu_Bottom>().ShowMainMenu("menu4", true);
		CloseWin();
	}
	
	private void ConfirmComplete () {
		// The single method here that writes the edited list to "HOUSELIST".
		Save.SaveStringArray("HOUSELIST", load_house_list.ToArray());
		GameObject.Find("main_bottom").GetComponent<Menu_Bottom>().ShowMainMenu("menu4", true);
		CloseWin();
	}
	
	private void ContinueEdit () {
		ShowHouseList();
	}
	
	private void CloseWin () {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	private void ResetBackbutton () {
		Memory.Instance.BackButton = false;
	}
}
