/*
 * Handles a tap on a composition cell. If touched is true, it plays sound 2 and opens the owned
 * result's details when have_check is set, or the recipe info otherwise. When touched is false, it
 * only shows the recipe's "dis" text with "/n" turned into line breaks.
 */
using UnityEngine;
using System;
using Syderex.CodeExtensions;

public class combine_list_slot : MonoBehaviour {

	public bool have_check;
	public bool touched;

	public string item_id;
	public int mand_id;

	private void TouchedItem()
	{
		if(touched == true)
		{
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
			
			if(have_check == true)
			{
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_DetailMandrakePanel(2, mand_id);
			}
			else
			{
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Combine_Info(item_id);
			}

		}
		else
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().ViewMsg(
				OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_combine_mand_list", "dis", item_id).Replace("/n", Environment.NewLine), msystem.TextLoad(3), 0);
		}
	}
}
