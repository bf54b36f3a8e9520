/*
 * Fills a detail window for one seed group with its mandrakes, illustrations and stories.
 * ShowHouseInfo stores the group id and the focus object, shows loading and unloads any earlier
 * illustration bundle. It then starts a chain of two bundle loads. LoadIllustIcon keeps the
 * illustration atlas and requests the group's mandrake icon bundle. GetAssetBundleMandrakeIcon
 * fills all three grids, then closes loading and shows the window. CloseWin hides the stored focus
 * object and closes the window.
 */
using UnityEngine;
using System;
using Syderex.CodeExtensions;
using System.Collections.Generic;

public class House_Info : MonoBehaviour {
	public SysFontText Object_titleTxt;
	
	public UIGrid Object_Mand_Grid;
	public UIGrid Object_Illust_Grid;
	public UIGrid Object_Story_Grid;
	
	/// <summary>
	/// The tile's focus object passed in by ShowHouseInfo; CloseWin hides it.
	/// </summary>
	private GameObject get_Toggle;
	private string get_id;
	private tk2dSpriteCollectionData icon_illust_col;
	
	public void ShowHouseInfo (GameObject a_toggle, string a_id) {
		this.GetComponent<PlayMakerFSM>().Fsm.Event("reset_pos");
		
		get_id 		= a_id;
		get_Toggle 	= a_toggle;
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		
		// Unload(true) also destroys the objects already loaded from that bundle.
		if (Memory.Instance.get_AssetBundle_IconIllust != null) {
			Memory.Instance.get_AssetBundle_IconIllust.Unload(true);
		}
		
		// 삽화 가저오기
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_illust.unity3d", new AssetBundleLoader.dlg_LoadAB(LoadIllustIcon));
	}
	
	private void LoadIllustIcon (AssetBundle tmp_AssetBundle) {
		// Loads each atlas page texture and its material by name, "atlas0", "atlas0 material" and
		// so on, one pair per texture in the collection.
		object tmpIconIllust 			= tmp_AssetBundle.Load("atlas_icon_illust", typeof(tk2dSpriteCollectionData));
		this.icon_illust_col 			= tmpIconIllust as tk2dSpriteCollectionData;
		List<object> list_icon_tex 		= new List<object>();
		List<object> list_icon_mat 		= new List<object>();
		
		for (int i = 0; i < this.icon_illust_col.textures.Length; ++i) {
			list_icon_tex.Add(tmp_AssetBundle.Load (string.Format("atlas{0}", i)));
			list_icon_mat.Add(tmp_AssetBundle.Load (string.Format("atlas{0} material", i)));
		}
		// Unload(false) frees the bundle but keeps the collection, textures and materials loaded
		// above.
		tmp_AssetBundle.Unload(false);
		
		// Chains the second load. For example, get_id "3" requests "icon_mand_group3.unity3d", and
		// its callback loads "atlas_icon_mand_group3".
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("icon_mand_group{0}.unity3d", get_id), new AssetBundleLoader.dlg_LoadAB(GetAssetBundleMandrakeIcon));
	}
	
	private void GetAssetBundleMandrakeIcon (AssetBundle tmp_AssetBundle) {
		object tmpMandrakeIcon 			= tmp_AssetBundle.Load(string.Format("atlas_icon_mand_group{0}", get_id), typeof(tk2dSpriteCollectionData));
		tk2dSpriteCollectionData tmpIcon 	= tmpMandrakeIcon as tk2dSpriteCollectionData;
		List<object> list_icon_tex 		= new List<object>();
		List<object> list_icon_mat 		= new List<object>();
		
		for (int i = 0; i < tmpIcon.textures.Length; ++i) {
			list_icon_tex.Add(tmp_AssetBundle.Load (string.Format("atlas{0}", i)));
			list_icon_mat.Add(tmp_AssetBundle.Load (string.Format("atlas{0} material", i)));
		}
		
		tmp_AssetBundle.Unload(false);
		
		// DB From A_ID
		Dictionary<string, string> seed_info	= OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", get_id)[0];
		Object_titleTxt.Text				= seed_info["discript_1"];
		
		// *********************************************************************************************************
		// Mandrake
		// *********************************************************************************************************
		Dictionary<int, Dictionary<string, string>> tmpMandList = msystem.MandrakeListCreate(get_id);
		
		// Each grid has a fixed number of child slots; slots past the list length are hidden.
		for (int i = 0; i < Object_Mand_Grid.transform.childCount; i++) {
			GameObject child = Object_Mand_Grid.transform.GetChild(i).gameObject;
			if (i < tmpMandList.Count) {
				child.SetActive(true);
				tk2dBaseSprite childIco = child.GetComponent<tk2dBaseSprite>();
	
				// An owned mandrake gets its real icon and becomes touchable. An unowned one gets
				// an empty placeholder: the "n" version for type "0", the "r" version otherwise.
				int check_Count 		= msystem.GetMandCount(tmpMandList[i]["type"].ToInt(), tmpMandList[i]["id"].ToInt());
				
				if (check_Count > 0) {
					childIco.SetSprite(tmpIcon, msystem.LoadMandrakeSpriteName(tmpMandList[i]["type"].ToInt(), tmpMandList[i]["id"].ToInt()));
					child.GetComponent<CollectionBook_Icon>().item_id 			= tmpMandList[i]["id"].ToInt();
					child.GetComponent<CollectionBook_Icon>().mandrake_id 		= tmpMandList[i]["id"].ToInt();
					child.GetComponent<CollectionBook_Icon>().mandrake_type 	= tmpMandList[i]["type"].ToInt();
					child.GetComponent<CollectionBook_Icon>().item_type 		= "mand";
					child.GetComponent<CollectionBook_Icon>().touched 			= true;
				} else {
					child.GetComponent<CollectionBook_Icon>().touched = false;
					if (tmpMandList[i]["type"] == "0") {
						childIco.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, "mandrake_n_empty");
					} else {
						childIco.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, "mandrake_r_empty");
					}
				}
			} else {
				child.SetActive(false);
			}
		}
		Object_Mand_Grid.GetComponent<UIGrid>().repositionNow = true;
		
		
		// *********************************************************************************************************
		// Illust
		// *********************************************************************************************************
		Dictionary<int, Dictionary<string, string>> tmpIllstList = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_illust_list_v2", "group", get_id);
		
		for (int i = 0; i < Object_Illust_Grid.transform.childCount; i++) {
			GameObject child_i = Object_Illust_Grid.transform.GetChild(i).gameObject;
	
			if (i < tmpIllstList.Count) {
				child_i.SetActive(true);
				tk2dBaseSprite childIco_i = child_i.GetComponent<tk2dBaseSprite>();
	
				// A LoadTamhumData result above zero means unlocked, which shows the illustration
				// icon and makes it touchable.
				if (msystem.LoadTamhumData(tmpIllstList[i]["check_tamhurm"].ToInt()) > 0) {
					child_i.GetComponent<CollectionBook_Icon>().item_id 	= tmpIllstList[i]["id"].ToInt();
					child_i.GetComponent<CollectionBook_Icon>().item_type 	= "illust";
					child_i.GetComponent<CollectionBook_Icon>().touched 	= true;
					childIco_i.SetSprite(this.icon_illust_col, tmpIllstList[i]["file_name"]);
				} else {
					child_i.GetComponent<CollectionBook_Icon>().touched = false;

						 // For locked illustrations, info2 values "1" and "3" show the n
						 // placeholder and "2" shows the r placeholder. Any other value leaves the
						 // sprite as it was.
						 if (tmpIllstList[i]["info2"] == "1") 	{
							childIco_i.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, "mandrake_n_empty");
						} else if (tmpIllstList[i]["info2"] == "2") {
							childIco_i.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, "mandrake_r_empty");
						} else if (tmpIllstList[i]["info2"] == "3") {
							childIco_i.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, "mandrake_n_empty");
						}
				}
			} else {
				child_i.SetActive(false);
			}
		}
		
		
		// *********************************************************************************************************
		// Story
		// *********************************************************************************************************
		Dictionary<int, Dictionary<string, string>> tmpStoryList = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_story_list", "group", get_id);
		
		for (int i = 0; i < Object_Story_Grid.transform.childCount; i++) {
			GameObject child_s = Object_Story_Grid.transform.GetChild(i).gameObject;
	
			if (i < tmpStoryList.Count) {
				child_s.SetActive(true);
				tk2dBaseSprite childIco_s = child_s.GetComponent<tk2dBaseSprite>();
				// Resets the slot to the icon collection first, because the name-only SetSprite
				// calls below look up sprites in the slot's current collection.
				childIco_s.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, 0);
	
				if (msystem.LoadTamhumData(tmpStoryList[i]["check_tamhurm"].ToInt()) > 0) {
					child_s.transform.FindChild("title").gameObject.SetActive(true);
					child_s.GetComponent<CollectionBook_Icon>().item_id 	= tmpStoryList[i]["id"].ToInt();
					child_s.GetComponent<CollectionBook_Icon>().item_type 	= "story";
					child_s.GetComponent<CollectionBook_Icon>().touched 	= true;
					child_s.transform.FindChild("title").GetComponent<tk2dTextMesh>().text = tmpStoryList[i]["icon_title"];
					
							 // Story types "0" to "4" map to the n, r, a, b and c story sprites;
							 // "_1" is the unlocked form and "_0" the locked one.
							 if (tmpStoryList[i]["type"] == "0") 	childIco_s.SetSprite("story_n_1");
						else if (tmpStoryList[i]["type"] == "1") 	childIco_s.SetSprite("story_r_1");
						else if (tmpStoryList[i]["type"] == "2") 	childIco_s.SetSprite("story_a_1");
						else if (tmpStoryList[i]["type"] == "3") 	childIco_s.SetSprite("story_b_1");
						else if (tmpStoryList[i]["type"] == "4") 	childIco_s.SetSprite("story_c_1");
				} else {
					child_s.transform.FindChild("title").gameObject.SetActive(false);
					child_s.GetComponent<CollectionBook_Icon>().touched = false;
					
							 if (tmpStoryList[i]["type"] == "0") 	childIco_s.SetSprite("story_n_0");
						else if (tmpStoryList[i]["type"] == "1") 	childIco_s.SetSprite("story_r_0");
						else if (tmpStoryList[i]["type"] == "2") 	childIco_s.SetSprite("story_a_0");
						else if (tmpStoryList[i]["type"] == "3") 	childIco_s.SetSprite("story_b_0");
						else if (tmpStoryList[i]["type"] == "4") 	childIco_s.SetSprite("story_c_0");
				}
			} else {
				child_s.SetActive(false);
			}
		}
		
		// Loading is closed and the window is shown only after all three grids are filled.
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	public void CloseWin () {
		get_Toggle.SetActive(false);
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
}
