/*
 * Shows the collection reward list with progress for each check target. ShowCollectionReward opens
 * the loading overlay and stores the category. When the list is initialised, reward rows are read
 * and the reward icon atlas is loaded from an asset bundle. Completed collection quests are then
 * requested from the server. On success the completion flags go to Memory, then the list is sized
 * and drawn. On failure an alert is shown and the panel closes. Rows are drawn from getDB, get_col
 * and Memory.Instance.LoadCollectionReward, and this callback chain fills all three before
 * ViewList sets the capacity.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex; // Dx Owl Extensions
using OwlAsset;
using OwlDataAssetComponent;
using Definitions;
using Syderex.OwlNGUIExtensions;
using Syderex.CodeExtensions;

public class CollectionReward_Panel : MonoBehaviour {

	public OwlNGUIDynamicList ListController;

	public GameObject Object_Grid;
	public SysFontText Object_Title_Label;
	public tk2dTextMesh Object_Count_Label;

	private string set_cate;
	/// <summary>
	/// Rows whose get column is "1", keyed by list index. The list capacity is set to its count.
	/// </summary>
	private Dictionary<int, Dictionary<string, string>> getDB;

	// for asset creation
	private int load_group_index;
	private int load_group_count;
	/// <summary>
	/// Atlas for check target sprites, assigned in LoadMandrakeIcon before the quest list is
	/// requested.
	/// </summary>
	private tk2dSpriteCollectionData get_col;

	private Dictionary<int, List<string>> set_getDB = new Dictionary<int, List<string>>();
	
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
	/// The loading overlay opened here is closed in SetMailList, ViewList or Fail_Connect. The
	/// category defaults to "1".
	/// </summary>
	public void ShowCollectionReward(string a_cate = "1")
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		// 0 : character,  1 : mate,  2 : equipment
		set_cate = a_cate;
	}
	
	private void MyListInitialisedHandler()
	{
		getDB = OwlDataAssetManager.Instance.FindData("db_collection_reward", "get", "1");
		
		// The bundle load is asynchronous, and LoadMandrakeIcon continues the chain once it
		// completes.
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_collection_reward.unity3d", LoadMandrakeIcon);
	}
	
	// reward icon asset
	private void LoadMandrakeIcon(AssetBundle tmp_AssetBundle)
    {
        System.Object asset = tmp_AssetBundle.Load("atlas_icon_collection_reward", typeof(tk2dSpriteCollectionData));
        get_col = asset as tk2dSpriteCollectionData;

        List<System.Object> arrTexture = new List<System.Object>();
        List<System.Object> arrMaterial = new List<System.Object>();
        // Loads "atlas{i}" and "atlas{i} material" for i from 0 up to textures.Length minus 1,
        // before the bundle is unloaded. Unload(false) releases the bundle but keeps the assets
        // already loaded from it.
        for (int i = 0; i < get_col.textures.Length; i++)
        {
            arrTexture.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
            arrMaterial.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
        }
        tmp_AssetBundle.Unload(false);

		// collstion quest load
        GetCollectionQuestList();
    }
	
	public void GetCollectionQuestList()
	{
        string url = Memory.Instance.serverUrl + "/ajax_GetCompleteCollectQuestList.aspx";
		
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uuid", Memory.Instance.uuid);
        param.Add("user_key", Memory.Instance.userkey);

        // Sends uuid and user_key. The response is parsed as CompleteCollectQuestList, and
        // SetMailList or Fail_Connect is called.
        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<CompleteCollectQuestList>(url, param, SetMailList, Fail_Connect);
	}

    /// <summary>
    /// On request failure: closes the overlay, shows an alert built from texts 38 and 3, and closes
    /// the window.
    /// </summary>
    private void Fail_Connect(int result, string message)
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
		CloseWin();
    }
	
	private void SetMailList(CompleteCollectQuestList result)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

		// The flags are read in UpdateContentMand at index save_slot minus 1.
		Memory.Instance.LoadCollectionReward = result.ToListFromCompleteChunk();
		ViewList();
	}
	
	/// <summary>
	/// Counts true flags, so [true, false, true] gives 2.
	/// </summary>
	private int GetCompleteCount()
	{
		int cnt = 0;
		for(int i = 0; i < Memory.Instance.LoadCollectionReward.Count; i++)
		{
			if(Memory.Instance.LoadCollectionReward[i] == true)
			{
				cnt++;
			}
		}
		return cnt;
	}
	
	private void ViewList()
	{
		// set top label
		Object_Title_Label.Text = msystem.TextLoad(501);
		// Completed flags over reward row count, for example 2/10.
		Object_Count_Label.text = string.Format("{0}/{1}", GetCompleteCount(), getDB.Count);
		// List-Setup
		ListController.Capacity = getDB.Count;
		// Forced refresh of all the visible list items.
		ListController.RefreshListItems();

		// show menu
		ShowMandrakeCollection(null, null);

		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
	}
	
	public void CloseWin()
	{
		Object_Grid.SetActive(false);
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);			
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");			
	}
	
	private void ResetBackbutton()
	{
		Memory.Instance.BackButton = false;
	}
	
	/// <summary>
	/// Draws the visible items now. The rest are drawn through SlotUpdateHandler, then show_win is
	/// sent.
	/// </summary>
	private void ShowMandrakeCollection(GameObject return_obj = null, string send_msg = null)
	{
		for (int i = 0; i < ListController.Capacity; i++)
		{
			if (ListController.IsListItemVisible(i))
			{	
				UpdateContentMand(ListController.GetListItemAt(i), i);
			}
		}

		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

    public void SlotUpdateHandler(GameObject target, int index)
    {
        UpdateContentMand(target, index);
    }
	
	/// <summary>
	/// Each row has up to three check targets, and check_typeK of "-" hides slot K. isComplete
	/// stays true only if every used target reaches 100 percent. Hidden slots do not affect it.
	/// </summary>
	private void UpdateContentMand(GameObject get_list, int i)
	{
		get_list.transform.FindChild("title").GetComponent<SysFontText>().Text = getDB[i]["title"];

		CollectionReward_Reward item_script = get_list.transform.FindChild("reward").GetComponent<CollectionReward_Reward>();

		bool isComplete = true;
		for(int k = 1; k <= 3; k++)
		{
			if(getDB[i][string.Format("check_type{0}", k)] == "-")
			{
				get_list.transform.FindChild((k).ToString()).gameObject.SetActive(false);
			}
			else
			{
				get_list.transform.FindChild((k).ToString()).gameObject.SetActive(true);

				Dictionary<string, string> tmp_db = msystem.GetMandrakeData(getDB[i][string.Format("check_type{0}", k)], getDB[i][string.Format("check_id{0}", k)]);
				tk2dSprite tmp_spr = get_list.transform.FindChild((k).ToString()).GetComponent<tk2dSprite>();
				tmp_spr.SetSprite(get_col, tmp_db["sprite"]);

				CollectionReward_Slot tmp_slot = get_list.transform.FindChild((k).ToString()).GetComponent<CollectionReward_Slot>();
				tmp_slot.mand_type = getDB[i][string.Format("check_type{0}", k)];
				tmp_slot.mand_id = getDB[i][string.Format("check_id{0}", k)];
				// Number of this target the player owns, compared below with check_cntK.
				int mand_count = msystem.GetMandCount(getDB[i][string.Format("check_type{0}", k)].ToInt(), getDB[i][string.Format("check_id{0}", k)].ToInt());
				tmp_slot.string_info1 = string.Format( msystem.TextLoad(504), mand_count, getDB[i][string.Format("check_cnt{0}", k)]);
				
				// gauge set
				GameObject tmp_gauge = get_list.transform.FindChild((k).ToString()).transform.FindChild("gauge").gameObject;
				tk2dTextMesh gauge_cnt = tmp_gauge.transform.FindChild("cnt").GetComponent<tk2dTextMesh>();
				tk2dClippedSprite gauge_bar = tmp_gauge.transform.FindChild("bar").GetComponent<tk2dClippedSprite>();
				// Zero or fewer owned shows the cover, 0% and an empty bar, and marks the row
				// incomplete.
				if(mand_count <= 0)
				{
					get_list.transform.FindChild((k).ToString()).transform.FindChild("cv").gameObject.SetActive(true);
					gauge_cnt.text = "0%";
					gauge_bar.ClipRect = new Rect(0, 0, 0, 1);
					isComplete = false;
				}
				else
				{
					get_list.transform.FindChild((k).ToString()).transform.FindChild("cv").gameObject.SetActive(false);

					// ratio is owned over required. For example, 3 of 5 gives 0.6, 60% and a bar
					// clipped to 0.6 wide. Only a floored percentage of 100 or more keeps
					// isComplete true, and the label is capped at 100%.
					float ratio = mand_count / getDB[i][string.Format("check_cnt{0}", k)].ToSingle();
					int per = Mathf.FloorToInt(ratio * 100);
					if(per >= 100) 
					{
						per = 100;
					}
					else 
					{
						isComplete = false;
					}
					gauge_cnt.text = string.Format("{0}%", per);
					gauge_bar.ClipRect = new Rect(0, 0, ratio, 1);
				}

			}
		}

		// reward item set
		Transform tmp_trans = get_list.transform.FindChild("reward").transform;
		tk2dTextMesh icon_cnt = tmp_trans.FindChild("count").GetComponent<tk2dTextMesh>();
		SysFontText icon_type = tmp_trans.FindChild("type").GetComponent<SysFontText>();
		tk2dSprite icon_sprite = tmp_trans.FindChild("icon").GetComponent<tk2dSprite>();

		icon_cnt.text = getDB[i]["reward_value"];
		// reward_type picks the label and icon. Types 3 to 5 look up character data with type "0",
		// "1" or "2". Type 6 reads db_combine_mate_list. A type or id not listed leaves the label
		// and icon as they were.
		switch(getDB[i]["reward_type"])
		{
		case "1" : //item
			switch(getDB[i]["reward_id"])
			{
			case "1" : //coin
				icon_type.Text = msystem.TextLoad(87);
				icon_sprite.SetSprite("icon_coin_03");
				break;
			case "2" : //star
				icon_type.Text = msystem.TextLoad(88);
				icon_sprite.SetSprite("icon_star_03");
				break;
			}
			break;
		case "2" : //item
			switch(getDB[i]["reward_id"])
			{
			case "140" : //물마법 코인
				icon_type.Text = msystem.TextLoad(90);
				icon_sprite.SetSprite("icon_water_01");
				break;
			case "141" : //매화나무 티켓
				icon_type.Text = msystem.TextLoad(387);
				icon_sprite.SetSprite("icon_ticket_141");
				break;
			case "142" : //참입클럽 입장권
				icon_type.Text = msystem.TextLoad(388);
				icon_sprite.SetSprite("icon_ticket_142");
				break;
			}
			break;
		case "3" : //character
			Dictionary<string, string> tmp_db = msystem.GetMandrakeData("0", getDB[i]["reward_id"]);
			icon_type.Text = string.Format("{0} {1}", tmp_db["character_title"], tmp_db["character_name"]);
			icon_sprite.SetSprite("UI_present_icon");
			break;
		case "4" : //mate
			Dictionary<string, string> tmp_rare_db = msystem.GetMandrakeData("1", getDB[i]["reward_id"]);
			icon_type.Text = string.Format("{0} {1}", tmp_rare_db["character_title"], tmp_rare_db["character_name"]);
			icon_sprite.SetSprite("UI_present_icon");
			break;
		case "5" : //equipment
			Dictionary<string, string> tmp_mix_db = msystem.GetMandrakeData("2", getDB[i]["reward_id"]);
			icon_type.Text = string.Format("{0} {1}", tmp_mix_db["character_title"], tmp_mix_db["character_name"]);
			icon_sprite.SetSprite("UI_present_icon");
			break;
		case "6" : //unite mate
			Dictionary<string, string> tmp_material_db = OwlDataAssetManager.Instance.FindData("db_combine_mate_list", "id", getDB[i]["reward_id"])[0];
			icon_type.Text = tmp_material_db["name"];
			icon_sprite.SetSprite("UI_present_icon");
			break;
		}

		// set color
		get_list.GetComponent<tk2dSlicedSprite>().color = msystem.SetColor(getDB[i]["color_R"].ToInt(), getDB[i]["color_G"].ToInt(), getDB[i]["color_B"].ToInt());

		// Completion flag from the server list at save_slot minus 1, so save_slot "1" reads index
		// 0. It drives the complete marker.
		bool collComplete = Memory.Instance.LoadCollectionReward[getDB[i]["save_slot"].ToInt() - 1];

		// set complete
		get_list.transform.FindChild("complete").gameObject.SetActive(collComplete);
		// The reward script gets the slot id, the completion flag from the server, and whether all
		// targets reached their counts.
		item_script.collectionRewardId = getDB[i]["save_slot"];
		item_script.collectionComplete = collComplete;
		item_script.collectionTake = isComplete;

		// The reward icon is dimmed to alpha 0.32 until every used target reaches its required
		// count.
		if(!isComplete)
		{
			icon_sprite.color = new Color(1, 1, 1, 0.32f);
		}
		else
		{
			icon_sprite.color = new Color(1, 1, 1, 1.0f);
		}
	}
}
