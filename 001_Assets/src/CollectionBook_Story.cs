/*
 * Builds a scrolling list of story collection entries for one category and draws it through the
 * dynamic list component's events. The category is stored first. When the list reports it is
 * initialised, the matching table rows are read and filtered by unlock state. They are then
 * flattened into getDB: a title row each time the group changes, followed by icon rows, all keyed
 * by list index. Both the initial pass over visible items and the list's item-update event draw
 * from getDB, so it must be built before any item is drawn. Choosing another category destroys
 * this panel and has the scene controller open a new one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System;
using Syderex; // Dx Owl Extensions
using OwlAsset;
using OwlDataAssetComponent;
using Definitions;
using SmartLocalization;
using Syderex.OwlNGUIExtensions;
using Syderex.CodeExtensions;

public class CollectionBook_Story : MonoBehaviour {

	public OwlNGUIDynamicList ListController;

	public GameObject Object_Grid;

	public SysFontText Object_Title_Label;
	public tk2dTextMesh Object_Count_Label;

	public GameObject CategoriMenu;

	private string set_cate;
	private Dictionary<int, List<string>> set_getDB = new Dictionary<int, List<string>>();
	/// <summary>
	/// Display rows keyed from 0 upward in list order. Each has "type" set to "title" (with a
	/// "title" text) or "icon" (with "show_type" and keys "1" to "8" holding story ids or "-"). The
	/// list capacity is set to its count.
	/// </summary>
	private Dictionary<int, Dictionary<string, string>> getDB;
	
	/// <summary>
	/// The handlers added here are removed in OnDestroy, so a destroyed panel is not called back by
	/// the list.
	/// </summary>
	void Start () {
		ListController.OnListItemUpdated += SlotUpdateHandler;
		ListController.OnListInitialised += MyListInitialisedHandler;
	}
	
	void OnDestroy()
	{
		ListController.OnListItemUpdated -= SlotUpdateHandler;
		ListController.OnListInitialised -= MyListInitialisedHandler;		
	}
	
	/// <summary>
	/// Only stores the category. It is read when the list raises its initialised event, so it has
	/// to be set before then.
	/// </summary>
	public void ShowCollectionList_Story(string a_cate)
	{
		//cate : 0(all), 1(normal), 2(hard), 3(special), 4(main)
		set_cate = a_cate;
	}
	
	private void MyListInitialisedHandler()
	{
		
		getDB = new Dictionary<int, Dictionary<string, string>>();
		Dictionary<int, Dictionary<string, string>> tmp = new Dictionary<int, Dictionary<string, string>>();
		// Category "0" takes every row whose get column is "1" instead of filtering on the cate
		// column.
		if(set_cate == "0")
		{
			tmp = OwlDataAssetManager.Instance.FindData("db_dogam_story_list_v3", "get", "1");
		}
		else
		{
			tmp = OwlDataAssetManager.Instance.FindData("db_dogam_story_list_v3", "cate", set_cate);			
		}

		string group_name = string.Empty;
		int listIndex = 0;
		Dictionary<string, string> title_db = null;
		for(int i = 0; i < tmp.Count; i++)
		{
			bool showFlag = false;
			// A row with show_type "1" is shown only if at least one of its eight non-"-" slots
			// holds a story that passes the unlock check. Rows with any other show_type are always
			// shown.
			if(tmp[i]["show_type"] == "1")
			{
				for(int k = 1; k <= 8; k++)
				{
					if(tmp[i][(k).ToString()] != "-")
					{
						Dictionary<string, string> story_db = OwlDataAssetManager.Instance.FindData("db_story_list", "id", tmp[i][(k).ToString()])[0];
						// Unlock check used throughout this file: the story's check_tamhurm value
						// gives a LoadTamhumData result above zero, or the Content_Free dev
						// setting equals "0".
						if(msystem.LoadTamhumData(story_db["check_tamhurm"].ToInt()) > 0 || msystem.SettingDevLoad("Content_Free") == "0")
						{
							showFlag = true;
						}
					}
				}
			}
			else
			{
				showFlag = true;
			}
			
			if(showFlag)
			{
				// A group differing from the last shown row inserts a title row before the icon
				// row. For example, shown groups A, A, B give title, icon, icon, title, icon at
				// indices 0 to 4. The first shown row always gets a title because group_name
				// starts empty.
				if(group_name != tmp[i]["group"])
				{
					title_db = new Dictionary<string, string>();
					title_db.Add("type", "title");
					title_db.Add("title", tmp[i]["name"]);
					getDB.Add(listIndex, title_db);
					listIndex++;
					
					title_db = new Dictionary<string, string>();
					title_db.Add("type", "icon");
					title_db.Add("show_type", tmp[i]["show_type"]);
					// For show_type "1", a slot whose story fails the unlock check is stored as
					// "-", so the renderer hides it. Other show types copy all eight slots as they
					// are.
					for(int k = 1; k <= 8; k++)
					{
						if(tmp[i]["show_type"] == "1")
						{
							if(tmp[i][(k).ToString()] != "-")
							{
								Dictionary<string, string> story_db = OwlDataAssetManager.Instance.FindData("db_story_list", "id", tmp[i][(k).ToString()])[0];
								if(msystem.LoadTamhumData(story_db["check_tamhurm"].ToInt()) > 0 || msystem.SettingDevLoad("Content_Free") == "0")
								{
									title_db.Add((k).ToString(), tmp[i][(k).ToString()]);
								}
								else
								{
									title_db.Add((k).ToString(), "-");
								}
							}
							else
							{
								title_db.Add((k).ToString(), tmp[i][(k).ToString()]);							
							}
						}
						else
						{
							title_db.Add((k).ToString(), tmp[i][(k).ToString()]);							
						}
					}
					getDB.Add(listIndex, title_db);
					listIndex++;
				}
				else
				{
					// Same slot building as the branch above, for a row in the current group, so
					// no title row is added.
					title_db = new Dictionary<string, string>();
					title_db.Add("type", "icon");
					title_db.Add("show_type", tmp[i]["show_type"]);
					for(int k = 1; k <= 8; k++)
					{
						if(tmp[i]["show_type"] == "1")
						{
							if(tmp[i][(k).ToString()] != "-")
							{
								Dictionary<string, string> story_db = OwlDataAssetManager.Instance.FindData("db_story_list", "id", tmp[i][(k).ToString()])[0];
								if(msystem.LoadTamhumData(story_db["check_tamhurm"].ToInt()) > 0 || msystem.SettingDevLoad("Content_Free") == "0")
								{
									title_db.Add((k).ToString(), tmp[i][(k).ToString()]);
								}
								else
								{
									title_db.Add((k).ToString(), "-");
								}
							}
							else
							{
								title_db.Add((k).ToString(), tmp[i][(k).ToString()]);							
							}
						}
						else
						{
							title_db.Add((k).ToString(), tmp[i][(k).ToString()]);							
						}
					}
					getDB.Add(listIndex, title_db);
					listIndex++;
				}
				// group_name is updated only for shown rows, so a hidden row between two rows of
				// one group does not trigger a second title.
				group_name = tmp[i]["group"];	
			}
		}
		
		
		// set top label
		Object_Title_Label.Text = msystem.TextLoad(57);
		// Shows collected over total story counts from msystem. These do not depend on the
		// selected category.
		Object_Count_Label.text = string.Format("{0}/{1}", msystem.GetStoryCount(), msystem.GetFullStoryCount());
		// List-Setup
		ListController.Capacity = getDB.Count;
		// Forced refresh of all the visible list items.
		ListController.RefreshListItems();
		
		// show menu
		ShowStoryCollection();
	}

	public void CloseWin()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);			
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	private void ResetBackbutton()
	{
		Memory.Instance.BackButton = false;
	}
	
	/// <summary>
	/// Button names map to categories, with Button_5 mapping to "event". Pressing the current
	/// category does nothing. Any other destroys this panel and asks sceneControl to open a fresh
	/// one with the new category, so list state is not carried across categories.
	/// </summary>
	private void ViewCate(GameObject btn_name)
	{
		switch(btn_name.name)
		{
		case "Button_0" : //all
			if(set_cate != "0")
			{
				Destroy(gameObject);			
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Story("0");	
			}
			break;
		case "Button_1" : //normal
			if(set_cate != "1")
			{
				Destroy(gameObject);			
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Story("1");	
			}
			break;
		case "Button_2" : //hard
			if(set_cate != "2")
			{
				Destroy(gameObject);			
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Story("2");	
			}
			break;
		case "Button_3" : //special
			if(set_cate != "3")
			{
				Destroy(gameObject);			
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Story("3");	
			}
			break;
		case "Button_4" : //main
			if(set_cate != "4")
			{
				Destroy(gameObject);			
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Story("4");
			}
			break;
		case "Button_5" : //event
			if(set_cate != "event")
			{
				Destroy(gameObject);			
				GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Story("event");	
			}
			break;
		}
	}
			
	/// <summary>
	/// Draws only the items visible now. The others are drawn through SlotUpdateHandler when the
	/// list raises its item-update event. It then sets the category toggle and sends show_win to
	/// the state machine.
	/// </summary>
	private void ShowStoryCollection()
	{
		for (int i = 0; i < ListController.Capacity; i++)
		{
			if (ListController.IsListItemVisible(i))
			{
				UpdateContentStory(ListController.GetListItemAt(i), i);
			}
		}
		
		// Set Category menu
		SetCategoriMenu();		

		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	/// <summary>
	/// Turns on the toggle matching set_cate. Any other value leaves all toggles unchanged.
	/// </summary>
	private void SetCategoriMenu()
	{
		switch(set_cate)
		{
			case "0":
				CategoriMenu.transform.FindChild("Button_0").GetComponent<UIToggle>().value = true;
			break;
			case "1":
				CategoriMenu.transform.FindChild("Button_1").GetComponent<UIToggle>().value = true;
			break;
			case "2":
				CategoriMenu.transform.FindChild("Button_2").GetComponent<UIToggle>().value = true;
			break;
			case "3":
				CategoriMenu.transform.FindChild("Button_3").GetComponent<UIToggle>().value = true;
			break;
			case "4":
				CategoriMenu.transform.FindChild("Button_4").GetComponent<UIToggle>().value = true;
			break;
			case "event":
				CategoriMenu.transform.FindChild("Button_5").GetComponent<UIToggle>().value = true;
			break;
		}
	}
	
    public void SlotUpdateHandler(GameObject target, int index)
    {
        UpdateContentStory(target, index);
    }
	
	/// <summary>
	/// List items are reused, so each branch sets the active state of every child it owns. A title
	/// row hides all eight grid slots. An icon row hides the title and shows or hides each slot
	/// from its stored id.
	/// </summary>
	private void UpdateContentStory(GameObject get_list, int i)
	{
		if(getDB[i]["type"] == "title")
		{
			get_list.transform.FindChild("title").gameObject.SetActive(true);
			get_list.transform.FindChild("title").GetComponent<SysFontText>().Text = getDB[i]["title"];

			for(int k = 1; k <= 8; k++)
			{
				get_list.transform.FindChild("grid").transform.FindChild((k).ToString()).gameObject.SetActive(false);
			}
		}
		else if(getDB[i]["type"] == "icon")
		{
			get_list.transform.FindChild("title").gameObject.SetActive(false);

			for(int k = 1; k <= 8; k++)
			{
				GameObject tmp_obj = get_list.transform.FindChild("grid").transform.FindChild((k).ToString()).gameObject;
				if(getDB[i][(k).ToString()] != "-")
				{
					Dictionary<string, string> story_db = OwlDataAssetManager.Instance.FindData("db_story_list", "id", getDB[i][(k).ToString()])[0];
					
					CollectionBook_Icon tmp_icon = tmp_obj.GetComponent<CollectionBook_Icon>();
					tk2dBaseSprite tmp_bsp = tmp_obj.GetComponent<tk2dBaseSprite>();
					// Points the sprite back at the icon collection from Memory, at sprite 0,
					// before a named sprite is chosen. This keeps a reused slot from keeping its
					// previous image when the type matches no case below.
					tmp_bsp.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, 0);
					tmp_icon.touched = false;
					tmp_icon.item_id = story_db["id"].ToInt();
					tmp_icon.item_type = "story";
					// Unlocked stories get the "_1" sprite for their type, are marked touched, and
					// show their icon_title in cnt. Locked stories get the "_0" sprite and hide
					// cnt.
					if(msystem.LoadTamhumData(story_db["check_tamhurm"].ToInt()) > 0 || msystem.SettingDevLoad("Content_Free") == "0")
					{
						tmp_icon.touched = true;
						switch(story_db["type"])
						{
						case "0":
							tmp_bsp.SetSprite("story_n_1");
							break;
						case "1":
							tmp_bsp.SetSprite("story_r_1");
							break;
						case "2":
							tmp_bsp.SetSprite("story_a_1");
							break;
						case "3":
							tmp_bsp.SetSprite("story_b_1");
							break;
						case "4":
							tmp_bsp.SetSprite("story_c_1");
							break;
						}
						
						tmp_obj.transform.FindChild("cnt").gameObject.SetActive(true);
						tmp_obj.transform.FindChild("cnt").GetComponent<tk2dTextMesh>().text = story_db["icon_title"];
					}
					else
					{
						switch(story_db["type"])
						{
						case "0":
							tmp_bsp.SetSprite("story_n_0");
							break;
						case "1":
							tmp_bsp.SetSprite("story_r_0");
							break;
						case "2":
							tmp_bsp.SetSprite("story_a_0");
							break;
						case "3":
							tmp_bsp.SetSprite("story_b_0");
							break;
						case "4":
							tmp_bsp.SetSprite("story_c_0");
							break;
						}
						tmp_obj.transform.FindChild("cnt").gameObject.SetActive(false);
					}
					tmp_obj.SetActive(true);
				}
				else
				{
					tmp_obj.SetActive(false);
				}
			}
			// Asks the UIGrid to lay out its children again after slots were shown or hidden.
			get_list.transform.FindChild("grid").GetComponent<UIGrid>().repositionNow = true;
		}
	}
}
