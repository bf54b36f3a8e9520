/*
 * Shows one house tile for a seed group and opens its detail window when touched. ViewInfo stores
 * the group id and fills the group name. It also builds one line per mandrake in the group: the
 * character name if any are owned, otherwise text 226 formatted with the entry's "no" value.
 * TouchedHouse calls ResetFocus on the house panel, turns on this tile's focus object, plays a
 * sound and opens the info window with that focus object.
 */
using UnityEngine;
using Syderex.CodeExtensions;
using System.Collections.Generic;

public class House_House : MonoBehaviour {
	public string group_id;
	public GameObject obj_Focus;
	public SysFontText label_group;
	public SysFontText label_chr_name;
	
	public void ViewInfo (string group, Color str_color) {
		group_id 			= group;
		// Takes the group name from the first db_seed_list row whose item_id equals the group.
		label_group.Text 	= OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", group)[0]["group_name"];
		
		
		Dictionary<int, Dictionary<string, string>> mandList = msystem.GetMandGroupList(group, "normal");
		string lbl_mand_name = string.Empty;
		
		for (int i = 0; i < mandList.Count; ++i) {
			// A count above zero counts as owned and shows the real name.
			if (msystem.GetMandCount(mandList[i]["m_type"].ToInt(), mandList[i]["id"].ToInt()) > 0) {
				lbl_mand_name += mandList[i]["character_name"] + System.Environment.NewLine;
			} else {
				lbl_mand_name += string.Format(msystem.TextLoad(226), mandList[i]["no"]) + System.Environment.NewLine;
			}
		}
		
		label_chr_name.FontColor = str_color;
		label_chr_name.Text = lbl_mand_name;
	}
	
	private void TouchedHouse () {
		// ResetFocus runs before this tile's focus object is turned on.
		GameObject.Find("House_Panel(Clone)").gameObject.GetComponent<House_Panel>().ResetFocus();
		obj_Focus.SetActive(true);
		
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_HouseInfo(obj_Focus, group_id);
	}
}
