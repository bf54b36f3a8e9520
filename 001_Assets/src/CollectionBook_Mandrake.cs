/*
 * Shows the mandrake collection as a list where each row has up to six avatar slots, a_id_1 to
 * a_id_6. ShowCollectionList_Mandrake shows the loading indicator and stores the return target.
 * When the list initialises, rows are chosen by the "get" or "friend" column, depending on whether
 * a return object was given, and kept only if at least one slot would show. The icon groups the
 * owned slots need are then gathered. LoadMandrakeIconGroup and LoadMandrakeIcon call each other
 * through the loader callback to load one bundle at a time, advancing load_group_index. ViewList
 * then sets the labels, sizes the list, fills the visible rows and closes the loading indicator.
 */
using UnityEngine;
using Syderex.OwlNGUIExtensions;
using System.Collections.Generic;


public class CollectionBook_Mandrake : MonoBehaviour {
	
	public OwlNGUIDynamicList ListController;

	public GameObject Object_Grid;

	public SysFontText Object_Title_Label;

	public tk2dTextMesh Object_Count_Label;

	private string set_cate;

	/// <summary>
	/// Number of groups in LoadMandGroupList, fixed once collection finishes.
	/// </summary>
	private int load_group_count = 0;

	/// <summary>
	/// Position of the next group to load; LoadMandrakeIcon advances it after each bundle.
	/// </summary>
	private int load_group_index = 0;

	private GameObject set_return_obj;

	private string set_send_msg;

	private Dictionary<int, Dictionary<string, string>> getDB;

	/// <summary>
	/// Group names in first-seen order, with "mix" for every m_type "2" avatar; each appears once,
	/// so each bundle loads once.
	/// </summary>
	private List<string> LoadMandGroupList = new List<string>();

	/// <summary>
	/// Sprite collection per group name, filled by LoadMandrakeIcon and read by UpdateContentMand
	/// with the same keys.
	/// </summary>
	private Dictionary<string, tk2dSpriteCollectionData> LoadMandGroupCol = new Dictionary<string, tk2dSpriteCollectionData>();

	// Use this for initialization
	void Start () {
		ListController.OnListItemUpdated += SlotUpdateHandler;
		ListController.OnListInitialised += MyListInitialisedHandler;
	}

	void OnDestroy() {
		ListController.OnListItemUpdated -= SlotUpdateHandler;
		ListController.OnListInitialised -= MyListInitialisedHandler;
	}
	
	public void ShowCollectionList_Mandrake(string a_cate = "1", GameObject return_obj = null, string send_msg = null)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		set_return_obj = return_obj;
		set_send_msg = send_msg;
		set_cate = a_cate;
	}

	Dictionary<int, List<string>> set_getDB = new Dictionary<int, List<string>>();

	
	void MyListInitialisedHandler() {
		getDB = new Dictionary<int, Dictionary<string, string>>();
		Dictionary<int, Dictionary<string, string>> Check_DB = new Dictionary<int, Dictionary<string, string>>();
		// set_return_obj holds whatever ShowCollectionList_Mandrake last stored and is null if it
		// has not run.
		if(set_return_obj == null)
			Check_DB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_dogam_mand_list_v2", "get", "1");
		else
			Check_DB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_dogam_mand_list_v2", "friend", "1");

		// Get data from DB
		int data_count = 0;
		for(int i = 0 ; i < Check_DB.Count; i++)
		{
			int show_count = 0;
			for(int j = 1; j <= 6; j++)
			{
				// "-" marks an empty slot, which is skipped here and hidden in UpdateContentMand.
				if(Check_DB[i][string.Format("a_id_{0}", j)] != "-")
				{
					// Takes the first avatar row whose id matches the slot's a_id value.
					Dictionary<string, string> getDB_avata_list = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", Check_DB[i][string.Format("a_id_{0}", j)])[0];
					int mand_count = msystem.GetMandCount(getDB_avata_list["m_type"].ToInt(), getDB_avata_list["m_id"].ToInt());

					// s_type "-" always counts; "1" counts only when at least one is owned; other
					// values never count. For example, one "-" slot plus one unowned "1" slot
					// gives show_count 1, so the row is kept.
					if(Check_DB[i][string.Format("s_type_{0}", j)] == "-")
					{
						show_count++;
					}
					else if(Check_DB[i][string.Format("s_type_{0}", j)] == "1" && mand_count > 0)
					{
						show_count++;
					}
				}
			}
			
			if(show_count > 0)
			{
				getDB.Add(data_count, Check_DB[i]);
				data_count++;
			}
		}

		// Gathers groups only for slots shown with real icons, the same owned or Content_Free "0"
		// test used in UpdateContentMand, so each lookup there finds a loaded collection.
		for(int i = 0 ; i < getDB.Count; i++)
		{
			for(int j = 1; j <= 6; j++)
			{
				if(getDB[i][string.Format("a_id_{0}", j)] != "-")
				{
					Dictionary<string, string> getDB_avata_list = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", getDB[i][string.Format("a_id_{0}", j)])[0];
					int mand_count = msystem.GetMandCount(getDB_avata_list["m_type"].ToInt(), getDB_avata_list["m_id"].ToInt());
					
					if(mand_count > 0 || msystem.SettingDevLoad("Content_Free") == "0")
					{	
						if(getDB_avata_list["m_type"] == "2")
						{
							if(LoadMandGroupList.Contains("mix") == false)
								LoadMandGroupList.Add("mix");
						}
						else
						{
							// Non-mix avatars take their bundle group from the mandrake data's
							// "group" field.
							Dictionary<string, string> getMandData = msystem.GetMandrakeData(getDB_avata_list["m_type"], getDB_avata_list["m_id"]);
							if(LoadMandGroupList.Contains(getMandData["group"]) == false)
								LoadMandGroupList.Add(getMandData["group"]);
						}
					}
 				}
			}
		}

		load_group_count = LoadMandGroupList.Count;
		LoadMandrakeIconGroup();
	}

	void LoadMandrakeIconGroup()
	{
		// These Memory bundles are unloaded on every step of the loading chain.
		if(Memory.Instance.get_AssetBundle_MixIcon != null)
			Memory.Instance.get_AssetBundle_MixIcon.Unload(true);

		if(Memory.Instance.get_AssetBundle_IconPotInfo != null)
			Memory.Instance.get_AssetBundle_IconPotInfo.Unload(true);

		// Ends the chain when every group is loaded or none was needed, then builds the list. For
		// groups ["3","mix"], icon_mand_group3 loads, then icon_mix, then ViewList runs.
		if(load_group_index < load_group_count && LoadMandGroupList.Count > 0)
		{
			if(LoadMandGroupList[load_group_index] == "mix")
			{
				GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_mix.unity3d", LoadMandrakeIcon);
			}
			else
			{
				GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("icon_mand_group{0}.unity3d", LoadMandGroupList[load_group_index]), LoadMandrakeIcon);
			}
		}
		else
		{
			ViewList();
		}
	}
	
	
	void LoadMandrakeIcon(AssetBundle tmp_AssetBundle)
	{
		Object Atlas_off;
		
		// Reads the same load_group_index that picked the bundle, so the atlas name matches it.
		if(LoadMandGroupList[load_group_index] == "mix")
			Atlas_off = tmp_AssetBundle.Load("atlas_icon_mix", typeof(tk2dSpriteCollectionData));
		else
			Atlas_off = tmp_AssetBundle.Load(string.Format("atlas_icon_mand_group{0}", LoadMandGroupList[load_group_index]), typeof(tk2dSpriteCollectionData));

		tk2dSpriteCollectionData atlas_col  = Atlas_off as tk2dSpriteCollectionData;


		LoadMandGroupCol.Add(LoadMandGroupList[load_group_index], atlas_col);

		List<object> atlas_texture = new List<object>();
		List<object> atlas_material = new List<object>();		
		for(int i = 0; i < atlas_col.textures.Length; i++)
		{
			atlas_texture.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
			atlas_material.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));					
		}

		// Unload(false) frees the bundle but keeps loaded assets, so the stored collection stays
		// usable.
		tmp_AssetBundle.Unload(false);
		load_group_index++;

		// Moves on to the next group; the chain continues through the loader callback.
		LoadMandrakeIconGroup();
	}






	public void CloseWin()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");		    
	}

	void ResetBackbutton()
	{
		Memory.Instance.BackButton = false;		
	}

	void ShowMandrakeCollection(GameObject return_obj = null, string send_msg = null)
	{
		// Only visible rows are filled here; the rest are filled through SlotUpdateHandler.
		for (int i=0; i<ListController.Capacity; i++)
		{
			if (ListController.IsListItemVisible(i))
			{
				UpdateContentMand(ListController.GetListItemAt(i), i);
			}
		}
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	// Update every item
	public void SlotUpdateHandler(GameObject target, int index) {
		UpdateContentMand(target, index);
	}
	
	
	private void UpdateContentMand(GameObject get_list, int i)
	{
		for (int j=1; j<=6; j++)
		{
			// Each list item must have children named "1" to "6", matching the slot numbers.
			GameObject temp = get_list.transform.FindChild(j.ToString()).gameObject;

			if(getDB[i][string.Format("a_id_{0}", j)] != "-")
			{
				temp.SetActive(true);
				Dictionary<string, string> getDB_avata_list = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", getDB[i][string.Format("a_id_{0}", j)])[0];
				Dictionary<string, string> getMandData = msystem.GetMandrakeData(getDB_avata_list["m_type"], getDB_avata_list["m_id"]);

				CollectionBook_Icon temp_icon = temp.GetComponent<CollectionBook_Icon>();
				tk2dBaseSprite temp_sprite = temp.GetComponent<tk2dBaseSprite>();
				temp_icon.item_id = getDB[i][string.Format("a_id_{0}", j)].ToInt();
				temp_icon.mandrake_id = getDB_avata_list["m_id"].ToInt();
				temp_icon.mandrake_type = getDB_avata_list["m_type"].ToInt();
				temp_icon.item_type = "mand";			
				temp_icon.return_object = set_return_obj;
				temp_icon.return_sendmsg = set_send_msg;
				temp_icon.close_win = this.gameObject;

				// Same owned or Content_Free test used when gathering groups, so the
				// LoadMandGroupCol lookups below have matching keys.
				if(msystem.GetMandCount(getDB_avata_list["m_type"].ToInt(), getDB_avata_list["m_id"].ToInt()) > 0 || msystem.SettingDevLoad("Content_Free") == "0")
				{					
					temp_icon.touched = true;
					if(getDB_avata_list["m_type"] == "2")
					{
						temp_sprite.SetSprite(LoadMandGroupCol["mix"], getDB_avata_list["icon"]);
					}
					else
					{
						temp_sprite.SetSprite(LoadMandGroupCol[getMandData["group"]], getDB_avata_list["icon"]);
					}
				}
				else
				{
					temp_icon.touched = false;
					
					// Unowned s_type "1" slots are hidden completely; other unowned slots show a
					// placeholder chosen by m_type.
					if(getDB[i][string.Format("s_type_{0}", j)] == "1")
					{
						temp.SetActive(false);
					}
					else if(getDB_avata_list["m_type"] == "0")
					{
						temp_sprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, "mandrake_n_empty");
					}
					else if(getDB_avata_list["m_type"] == "1")
					{
						temp_sprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, "mandrake_r_empty");
					}
					else if(getDB_avata_list["m_type"] == "2")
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
		// Makes the grid lay out its children again after some were hidden or shown.
		get_list.GetComponent<UIGrid>().repositionNow = true;
	}
	
	void ViewList()
	{
		Object_Title_Label.Text = msystem.TextLoad(55);
		Object_Count_Label.text = msystem.GetAllMandrakeCount() + "/" + msystem.GetAllMandrakeTotalCount();	
		
		// One list item per kept row; getDB's keys run 0..n-1, which matches the list indices.
		ListController.Capacity = getDB.Count;		
		ListController.RefreshListItems();	

		ShowMandrakeCollection(set_return_obj, set_send_msg);

		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
	}

}
