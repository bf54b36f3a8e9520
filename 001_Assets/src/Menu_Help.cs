/*
 * Shows the help window. Rows from "db_help" whose "show" is 1 are written into the grid's
 * existing child slots, and unused slots are hidden. A slot shows its "new" badge until its entry
 * is marked read in the "HELPCHECKED" bool array, indexed by id minus 1. The window can also
 * confirm and restart the tutorial scene.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex;
using Syderex.CodeExtensions;

public class Menu_Help : MonoBehaviour {
	public SysFontText Obj_Title_Text;
	public UIGrid Obj_List_Grid;
	
	public void ShowHelp(){
		GameObject.Find ("soundControl").GetComponent<System_Sound> ().PlaySE_ID (9);
		
		//	ASSETBUNDLE
		LoadList();
		
		base.GetComponent<PlayMakerFSM>().Fsm.Event ("show_win");
	}
	
	//	load dictionary
	public void LoadList(){

		// Rows are read as GetList[i], so they are expected under keys 0 to Count-1.
		Dictionary<int, Dictionary<string, string>> GetList = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData ("db_help", "show", "1");
		for(int i = 0; i < Obj_List_Grid.transform.childCount; i++){
			//	default set
			GameObject Obj = Obj_List_Grid.transform.GetChild(i).gameObject;
			
			// Slots beyond the row count are hidden. For example, 8 slots and 5 rows hide slots 5
			// to 7.
			if(i < GetList.Count) {
				//	check or not checked
				Obj.transform.FindChild("new").gameObject.SetActive(!Load.LoadBoolArray("HELPCHECKED")[GetList[i]["id"].ToInt()-1]);
				Obj.transform.FindChild("title").GetComponent<SysFontText>().Text = GetList[i]["title"];

				// ShowDetail on the slot uses this id to fetch the text and mark it read.
				Obj.GetComponent<Menu_Help_Slot>().item_id = GetList[i]["id"];

			} else {
				Obj.SetActive(false);
			}
		}
		Obj_Title_Text.Text = string.Format(msystem.TextLoad(162), msystem.GetHelpCount());
	}
	
    void CloseWin() {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (1);
		GetComponent<PlayMakerFSM>().Fsm.Event ("close_win");
    }
	
	void ResetBackbutton () {
		Memory.Instance.BackButton = false;
	}

	//	revival tutorial
	void RevivalTutorial(){
		// The dialog calls back by name.
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(312), msystem.TextLoad(3), gameObject, "RevivalTutorialConfirm", "RevivalTutorialCancel", true, 0);
	}

	void RevivalTutorialCancel(){

	}

	void RevivalTutorialConfirm(){
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);
		//	go to tutorial
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		// Loading starts after the overlay is shown.
		Application.LoadLevelAsync("3_tutorial");
	}
	
	
}
