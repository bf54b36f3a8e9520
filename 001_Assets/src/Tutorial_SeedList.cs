/*
 * Fills an 18-cell seed grid from the seed table rows whose show column is "1", then plays a sound
 * effect, opens the detail panel on the first row and fires the window's show event. Each cell
 * gets a grade star, or none, and an icon. ShowInfo reads the rows cached in getDB by ShowWindow,
 * so it depends on ShowWindow having loaded them first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using OwlDataAssetComponent;

public class Tutorial_SeedList : MonoBehaviour
{
	public GameObject Object_Grid;
	public GameObject Object_Detail_view;
	public GameObject random_seeding_price_icon;
	public GameObject random_seeding_price_value;
	
	/// <summary>
	/// Keyed by row index; both methods read keys 0 to 17, so a lookup with fewer rows throws
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<int,Dictionary<string ,string>> getDB = new Dictionary<int, Dictionary<string, string>>();
	
	public void ShowWindow(){
		getDB = OwlDataAssetManager.Instance.FindData("db_seed_list","show","1");
		// Grid child i shows table row i, so the grid needs at least 18 children.
		for(int i=0;i<18;i++){
			GameObject obj_grid = Object_Grid.transform.GetChild(i).gameObject;
			// A random_set of "-" hides the star; any other value names the sprite, e.g. "3" gives
			// "UI_grade_star_3".
			if( getDB[i]["random_set"] == "-" ){
				obj_grid.transform.FindChild("grade").gameObject.SetActive(false);
			}else{
				obj_grid.transform.FindChild("grade").gameObject.SetActive(true);
				obj_grid.transform.FindChild("grade").GetComponent<tk2dBaseSprite>().SetSprite( string.Format("UI_grade_star_{0}",getDB[i]["random_set"]) );
			}
			tk2dBaseSprite iconSprite = obj_grid.transform.FindChild("0_icon").GetComponent<tk2dBaseSprite>();
			iconSprite.SetSprite( Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData , getDB[i]["sprite"]);
			
		}
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		
		// The detail panel always opens on row 0.
		ShowInfo(0);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	private void ShowInfo(int potid){
		Object_Detail_view.transform.FindChild("discript2").GetComponent<SysFontText>().Text = msystem.TextLoad(35);
		Object_Detail_view.transform.FindChild("name").GetComponent<SysFontText>().Text = getDB[potid]["name"];
		// The literal two characters "/n" in the table text become real line breaks.
		Object_Detail_view.transform.FindChild("discript1").GetComponent<SysFontText>().Text = getDB[potid]["discript_1"].Replace("/n",System.Environment.NewLine);
		tk2dBaseSprite priceSprite = random_seeding_price_icon.GetComponent<tk2dBaseSprite>();
		// The icon is picked from the buy_type text and shown next to buy_price.
		priceSprite.SetSprite( msystem.GetIconFromPriceType(getDB[potid]["buy_type"]) );
		random_seeding_price_value.GetComponent<tk2dTextMesh>().text = getDB[potid]["buy_price"];
		
		tk2dBaseSprite potSprite = Object_Detail_view.transform.FindChild("icon").GetComponent<tk2dBaseSprite>();
		potSprite.SetSprite( Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData , getDB[potid]["sprite"]);
		Object_Detail_view.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

}
