/*
 * Fills the material inventory grid with the db_combine_mate_list rows whose "get" column is "1",
 * one grid child per row in index order. Grid children without a row are hidden, and rows beyond
 * the child count are not shown. Each shown cell gets its icon, held count, name and the material
 * id on its combine_inven_slot. Closing destroys the combine panel and reopens the combine main
 * screen.
 */
using UnityEngine;
using System.Collections.Generic; 
using Syderex.CodeExtensions;

public class combine_inven : MonoBehaviour {
	
	public UIGrid Object_Grid;
	
	public void ShowMaterialInven()
	{
		Dictionary<int, Dictionary<string,string>> getDB;
		
		getDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_combine_mate_list", "get", "1");

		for(int i = 0; i < Object_Grid.transform.childCount; ++i)
		{
			GameObject target = Object_Grid.transform.GetChild(i).gameObject;
			// Child i shows the row stored under key i.
			if(i < getDB.Count)
			{
				target.SetActive(true);
				
				// Material Icon, Count, Title 
				tk2dBaseSprite cell_icon = target.transform.FindChild("icon").GetComponent<tk2dBaseSprite>();
				cell_icon.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, getDB[i]["icon"] );

				target.transform.FindChild("count").GetComponent<tk2dTextMesh>().text = Memory.Instance.MaterialData.Get(getDB[i]["id"].ToInt()).ToString();
				
				// The count turns red once it reaches the combine_getmate_limit setting; for
				// example, with a limit of 99 and 99 held, it is red.
				if(Memory.Instance.MaterialData.Get(getDB[i]["id"].ToInt()) >= msystem.SettingLoad("combine_getmate_limit").ToInt())
				{
					target.transform.FindChild("count").GetComponent<tk2dTextMesh>().color = msystem.SetColor(255, 0, 0);	
				}
				else
				{
					target.transform.FindChild("count").GetComponent<tk2dTextMesh>().color = msystem.SetColor(255, 255, 255);	
				}
				
				target.transform.FindChild("title").GetComponent<SysFontText>().Text = getDB[i]["name"];
				
				
				// default data
				target.GetComponent<combine_inven_slot>().material_id = getDB[i]["id"];
			}
			else
			{
				target.SetActive(false);
			}
		}
		
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	private void CloseWin()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject tmpComb = GameObject.Find("Combine_Panel(Clone)");
		if(tmpComb != null)
		{
			Destroy(tmpComb);
		}
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Combine_Main();
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	private void ResetBackbutton()
	{
		Memory.Instance.BackButton = false;
	}
}
