/*
 * Handles one help row. ShowDetail shows the entry's text with "/n" turned into real line breaks
 * and sets index id minus 1 of "HELPCHECKED" to true. It then reruns the help window's and menu
 * panel's show methods so that badges and counts update.
 */
using UnityEngine;
using Syderex;
using Syderex.CodeExtensions;

public class Menu_Help_Slot : MonoBehaviour {
	public string item_id;
	
	void ShowDetail(){
		GameObject.Find ("mainControl").GetComponent<Main_Control>().TextBox(OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById ("db_help", "text", item_id).Replace("/n", System.Environment.NewLine),msystem.TextLoad(3), 0);
		
		//	check!
		bool[] checked_data = Load.LoadBoolArray("HELPCHECKED");
		checked_data[item_id.ToInt()-1] = true;
		Save.SaveBoolArray("HELPCHECKED", checked_data);
		
		//	refresh
		GameObject.Find("Menu_Help(Clone)").GetComponent<Menu_Help>().ShowHelp();
		GameObject.Find("Menu_Panel(Clone)").GetComponent<Menu_Panel>().ShowMenu();
	}
}
