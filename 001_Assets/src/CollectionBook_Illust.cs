/*
 * Shows the illustration collection as a scrolling list whose rows each hold up to six icons.
 * Start hooks the list's events; when the list initialises, the previous icon bundle is unloaded,
 * a loading indicator appears and the illustration icon bundle is requested. LoadIllustIcon then
 * keeps that bundle in Memory, filters the illustration rows, groups their indices in sixes, sizes
 * the list and fills the visible rows. Later rows are filled through SlotUpdateHandler as they
 * scroll into view. ShowCollectionList_Illust stores the return target and message that unlocked
 * icons receive when they are filled, and sets the title and count labels.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex.OwlNGUIExtensions;

public class CollectionBook_Illust : MonoBehaviour {

	public GameObject Object_Grid;

	public SysFontText Object_Title_Label;

	public tk2dTextMesh Object_Count_Label;

	// Get Database
	private Dictionary<int, Dictionary<string, string>> getDB;

	/// <summary>
	/// List row index to the getDB keys shown in that row. For 14 entries: row 0 holds 0-5, row 1
	/// holds 6-11 and row 2 holds 12-13.
	/// </summary>
	private Dictionary<int, List<int>> setList;

	public OwlNGUIDynamicList ListController;

	private GameObject set_return_obj;

	private string set_send_msg;

	private tk2dSpriteCollectionData icon_illust_col;
	
	// Use this for initialization
	void Start () {
		// Both handlers stay subscribed for the component's lifetime and are removed in OnDestroy.
		ListController.OnListItemUpdated += SlotUpdateHandler;
		ListController.OnListInitialised += MyListInitialisedHandler;
	}

	void OnDestroy() {
		ListController.OnListItemUpdated -= SlotUpdateHandler;
		ListController.OnListInitialised -= MyListInitialisedHandler;
	}
	
	void MyListInitialisedHandler() {
		UnloadAssets();
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_illust.unity3d", LoadIllustIcon);
	}
	
	void UnloadAssets() {
		// Unload(true) also destroys objects loaded from the bundle, so icons still using its
		// atlas lose their sprites.
		if(Memory.Instance.get_AssetBundle_IconIllust != null)
		{
			Memory.Instance.get_AssetBundle_IconIllust.Unload(true);
		}
	}
	
	void LoadIllustIcon(AssetBundle tmp_AssetBundle)
	{
		Object AtlasIllsut = tmp_AssetBundle.Load("atlas_icon_illust", typeof(tk2dSpriteCollectionData));
		icon_illust_col = AtlasIllsut as tk2dSpriteCollectionData;
		List<object> atlas_texture = new List<object>();
		List<object> atlas_material = new List<object>();		
		for(int i = 0; i < icon_illust_col.textures.Length; i++)
		{			
			atlas_texture.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
			atlas_material.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));					
		}	
		
		// Stored so UnloadAssets can release it on the next initialisation or in CloseWin.
		Memory.Instance.get_AssetBundle_IconIllust = tmp_AssetBundle;
		
		Dictionary<int, Dictionary<string, string>> Check_DB;
		Check_DB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_illust_list_v2", "show", "1");
		getDB = new Dictionary<int, Dictionary<string, string>>();
		// Get data from DB
		int data_count = 0;
		for(int i = 0; i < Check_DB.Count; i++)
		{
			// A row is kept if its check_tamhurm value loads above zero or the Content_Free
			// setting is "0". Otherwise it is kept only when show_type is "-", and then it shows
			// as locked.
			if(msystem.LoadTamhumData(Check_DB[i]["check_tamhurm"].ToInt()) > 0 || msystem.SettingDevLoad("Content_Free") == "0")
			{
				getDB.Add(data_count, Check_DB[i]);
				data_count++;
			}
			else
			{
				if(Check_DB[i]["show_type"] == "-")
				{
					getDB.Add(data_count, Check_DB[i]);
					data_count++;	
				}
			}
		}
		
		
		setList = new Dictionary<int, List<int>>();
		List<int> setListObj = new List<int>();
		int setListCount = 0;
		for (int i=0; i<getDB.Count; i++)
		{
			setListObj.Add(i);
			
			// Closes a row after every sixth entry (indices 5, 11, 17 and so on).
			if (i % 6 == 5)
			{
				setList.Add(setListCount, setListObj);
				setListObj = new List<int>();
				setListCount++;
			}
		}
		// Adds the last, partly filled row. With no entries, no row is added and Capacity becomes
		// 0.
		if (setListObj.Count > 0)
		{
			setList.Add(setListCount, setListObj);
		}

		// One list item per row of six, not per illustration.
		ListController.Capacity = setList.Count;
		ListController.RefreshListItems();
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		ShowIllustCollection();
	}
	
	
	
	// Update every item
	public void SlotUpdateHandler(GameObject target, int index) {
		UpdateContentStory(target,index);
	}
	
	private void UpdateContentStory(GameObject target, int i)
	{
		for (int j=0; j<target.transform.childCount; j++)
		{
			GameObject temp = target.transform.GetChild(j).gameObject;

			// j indexes both the child object and the slot in the row, so children past the row's
			// count are hidden.
			if (j<setList[i].Count)
			{
				temp.SetActive(true);
				CollectionBook_Icon temp_icon = temp.GetComponent<CollectionBook_Icon>();
				tk2dBaseSprite temp_sprite = temp.GetComponent<tk2dBaseSprite>();	
							
				// Same test as the filter in LoadIllustIcon, so only rows that passed it there
				// show their real artwork.
				if(msystem.LoadTamhumData(getDB[setList[i][j]]["check_tamhurm"].ToInt()) > 0 || msystem.SettingDevLoad("Content_Free") == "0")
				{			
					temp_icon.touched = true;			
					temp_icon.item_id = getDB[setList[i][j]]["id"].ToInt();
					temp_icon.item_type = "illust";
					// Copies the values last stored by ShowCollectionList_Illust; rows filled
					// before that call keep the old ones.
					temp_icon.return_object = set_return_obj;
					temp_icon.return_sendmsg = set_send_msg;
					temp_icon.close_win = this.gameObject;
						
					temp_sprite.SetSprite(icon_illust_col, getDB[setList[i][j]]["file_name"]);
				}
				else
				{
					temp_icon.touched = false;
					
					// For info2 values other than 1, 2 or 3 the sprite is left unchanged, so a
					// reused slot keeps its previous image.
					if(getDB[setList[i][j]]["info2"] == "1")
					{
						temp_sprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, "mandrake_n_empty");
					}
					else if(getDB[setList[i][j]]["info2"] == "2")
					{
						temp_sprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, "mandrake_r_empty");
					}
					else if(getDB[setList[i][j]]["info2"] == "3")
					{
						temp_sprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, "mandrake_n_empty");
					}
				}
			}
			else
			{
				temp.SetActive(false);
			}
		}
	}

	
	void ShowIllustCollection() {

		// Only visible rows are filled here; the others are filled by SlotUpdateHandler when they
		// appear.
		for (int i=0; i<ListController.Capacity; i++)
		{		
			if (ListController.IsListItemVisible(i))
			{
				UpdateContentStory(ListController.GetListItemAt(i), i);
			}
		}

		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	public void CloseWin()
	{
		Object_Grid.SetActive(false);
		UnloadAssets();
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");		    
	}

	
	void ResetBackbutton()
	{
		Memory.Instance.BackButton = false;		
	}

	public void ShowCollectionList_Illust(GameObject return_obj = null, string send_msg = null)
	{
		set_return_obj = return_obj;
		set_send_msg = send_msg;
		Object_Title_Label.Text = msystem.TextLoad(56);
		Object_Count_Label.text = msystem.GetIllustHaveCount() + "/" + msystem.GetFullIllustCount();
	}
}
