/*
 * Builds the mixed-mandrake house screen through a chain of asset bundle callbacks, each of which
 * starts the next load: the mix icon atlas, the house objects, the house blocks, a chosen set of
 * animation groups, then voice clips unless low quality is on, and finally the layout of
 * characters and blocks. ShowHouse must start the chain, because it resets the group index and the
 * group limit that the later steps read. Loaded bundles are parked in Memory.Instance fields so
 * that UnLoadAsset can release them when CloseWin runs.
 */
using UnityEngine;
using Syderex.CodeExtensions;

public class House_Panel_Mix : MonoBehaviour
{
    public int temp_house_count;
    public GameObject obj_chara;
    public tk2dTiledSprite obj_map;
    public UIWidget obj_drag_area;
	public tk2dTextMesh obj_gradeText;
	/// <summary>
	/// Sprite collection from the house object bundle; SettingBuilding uses it for the character
	/// sprites shown on blocks.
	/// </summary>
	private object load_object_col;
	/// <summary>
	/// Sprite collection from the house block bundle; SettingBuilding uses it for each block's own
	/// sprite.
	/// </summary>
	private object load_block_col;

	/// <summary>
	/// Distinct anime_asset group names of the mix mandrakes the player owns.
	/// </summary>
	private System.Collections.Generic.List<string> getGroupList;
	/// <summary>
	/// Groups actually loaded and shown, at most limit_load_group of them, picked from
	/// getGroupList.
	/// </summary>
	private System.Collections.Generic.List<string> setShowGroupList;
	/// <summary>
	/// Index into setShowGroupList of the group whose bundle is loading; LoadAniGroup advances it.
	/// </summary>
	private int now_load_group;
	/// <summary>
	/// Maximum number of animation groups to load; ShowHouse lowers it to 1 in low quality mode.
	/// </summary>
	private int limit_load_group = 3;
	private object[] Asset_ani_group_col;
	private string getLoadMixMandrakeGroup;
	private System.Collections.Generic.List<System.Collections.Generic.List<object>> Asset_ani_group_asset_atlas = new System.Collections.Generic.List<System.Collections.Generic.List<object>>();
	private System.Collections.Generic.List<System.Collections.Generic.List<object>> Asset_ani_group_asset_mat = new System.Collections.Generic.List<System.Collections.Generic.List<object>>();
	/// <summary>
	/// Animation library of each shown group, keyed by group name; SettingBuilding looks up each
	/// character's library here.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, object> Asset_ani_group_clip = new System.Collections.Generic.Dictionary<string, object>();
	/// <summary>
	/// Distinct voice bundle names; load_voice_dot_index walks them up to load_voice_dot_count.
	/// </summary>
	private System.Collections.Generic.List<string> load_voice_dot_id;
	private int load_voice_dot_index = 0;
	private int load_voice_dot_count = 0;

    void CloseWin()
    {
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
        // Assets are released before the main house opens and this object is destroyed.
        this.UnLoadAsset();
        GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_House_Main();
        GameObject.Destroy(this.gameObject);
    }

    public void ShowHouse()
    {
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		// Group loading starts again from the first entry of the shown list.
		now_load_group = 0;
		if(Memory.Instance.TownLowQuality)
		{
			limit_load_group = 1;
		}
		this.ResetFocus();

		// Starts the load chain; the remaining steps run from the loader callbacks.
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_mix.unity3d", GetAssetBundleIconMix);
    }

	private void GetAssetBundleIconMix(AssetBundle tmp_AssetBundle)
	{
		Memory.Instance.Asset_icon_mix_asset_col = tmp_AssetBundle.Load("atlas_icon_mix", typeof(tk2dSpriteCollectionData));
		tk2dSpriteCollectionData tmp_col = Memory.Instance.Asset_icon_mix_asset_col as tk2dSpriteCollectionData;

		Memory.Instance.Asset_icon_mix_asset_atlas = new System.Collections.Generic.List<object>();
		Memory.Instance.Asset_icon_mix_asset_mat = new System.Collections.Generic.List<object>();

		// One atlas texture and one material are loaded per texture of the collection; two
		// textures load atlas0, atlas1 and their materials.
		for(int i = 0 ; i < tmp_col.textures.Length ; ++i)
		{
			Memory.Instance.Asset_icon_mix_asset_atlas.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
			Memory.Instance.Asset_icon_mix_asset_mat.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
		}

		// Kept in Memory so UnLoadAsset can release it.
		Memory.Instance.get_AssetBundle_MixIcon = tmp_AssetBundle;
		
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle("house_object.unity3d", LoadHouseObject);	//로드 배경
	}

	private void LoadHouseObject(AssetBundle tmp_AssetBundle)
	{
		load_object_col = tmp_AssetBundle.Load("atlas_house_object", typeof(tk2dSpriteCollectionData));
		tk2dSpriteCollectionData tmp_col = load_object_col as tk2dSpriteCollectionData;

		System.Collections.Generic.List<object> tmp_house_asset_atlas = new System.Collections.Generic.List<object>();
		System.Collections.Generic.List<object> tmp_house_asset_mat = new System.Collections.Generic.List<object>();
		for(int i = 0 ; i < tmp_col.textures.Length ; ++i)
		{
			tmp_house_asset_atlas.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
			tmp_house_asset_mat.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
		}
		Memory.Instance.get_AssetBundle_HouseBG = tmp_AssetBundle;

		// Block loading starts only after the object bundle has arrived, so the steps stay in
		// order.
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle("house_block.unity3d", LoadHouseBlocks);	//블록 로드
	}
	
	private void LoadHouseBlocks(AssetBundle tmp_AssetBundle)
	{
		load_block_col = tmp_AssetBundle.Load("atlas_house_block", typeof(tk2dSpriteCollectionData));
		tk2dSpriteCollectionData tmp_col = load_block_col as tk2dSpriteCollectionData;

		System.Collections.Generic.List<object> tmp_house_asset_atlas = new System.Collections.Generic.List<object>();
		System.Collections.Generic.List<object> tmp_house_asset_mat = new System.Collections.Generic.List<object>();
		for(int i = 0 ; i < tmp_col.textures.Length ; ++i)
		{
			tmp_house_asset_atlas.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
			tmp_house_asset_mat.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
		}
		Memory.Instance.get_AssetBundle_HouseBlock = tmp_AssetBundle;

		// Every fixed bundle is in place; choosing and loading the animation groups comes next.
		GetLoadSettingData();
	}
	
    void GetLoadSettingData()
    {
		System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, string>> tmp_resList = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_mand_list_mix", "attribute", "1");
		getGroupList = new System.Collections.Generic.List<string>();
		setShowGroupList = new System.Collections.Generic.List<string>();
		
		// Walks row indices 0 to Count-1, so the query result must be keyed by consecutive indices
		// starting at 0.
		for(int i = 0 ; i < tmp_resList.Count ; ++i)
		{
			// Only owned type-2 mandrakes count, and each group name is added once.
			if(msystem.GetMandCount(2, tmp_resList[i]["id"].ToInt()) > 0 &&  !getGroupList.Contains(tmp_resList[i]["anime_asset"]))
			{
				getGroupList.Add(tmp_resList[i]["anime_asset"]);
			}
		}
		
		if(getGroupList.Count <= limit_load_group)		//보관 갯수보다 적으면
		{
			for(int j = 0 ; j < getGroupList.Count ; ++j)
			{
				setShowGroupList.Add(getGroupList[j]);
			}
		}
		else											//보관 개수보다 많으면
		{
			// This terminates because getGroupList holds more distinct names than the limit; with
			// 5 groups and a limit of 3, random picks repeat until 3 different names are held.
			while(setShowGroupList.Count < limit_load_group)
			{
				string tmp_group = getGroupList[UnityEngine.Random.Range(0, getGroupList.Count)];
				
				if(!setShowGroupList.Contains(tmp_group))
					setShowGroupList.Add(tmp_group);
			}
		}
		// Sized before loading so LoadAniGroup can store each collection at now_load_group.
		Asset_ani_group_col = new object[setShowGroupList.Count];
		LoadGroupAsset();
    }

	private void LoadGroupAsset()
	{
		// Each finished group load calls back here, so this acts as a loop over setShowGroupList.
		if(now_load_group < setShowGroupList.Count)
		{
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", setShowGroupList[now_load_group]), LoadAniGroup);
		}
		else
		{
			// Low quality mode skips voice clips and goes straight to layout.
			if(Memory.Instance.TownLowQuality)
			{
				SettingBuilding();
			}
			else
			{
				LoadVoiceDotAsset();
			}
		}
	}
	
	private void LoadAniGroup(AssetBundle tmp_AssetBundle)
	{
		// Each group bundle holds a collection named after the group and an animation library
		// named clip.
		Asset_ani_group_col[now_load_group] = tmp_AssetBundle.Load(string.Format("{0}", setShowGroupList[now_load_group]), typeof(tk2dSpriteCollectionData));
		Asset_ani_group_clip.Add(setShowGroupList[now_load_group], tmp_AssetBundle.Load("clip", typeof(tk2dSpriteAnimation)));

		tk2dSpriteCollectionData tmp_col = Asset_ani_group_col[now_load_group] as tk2dSpriteCollectionData;
		System.Collections.Generic.List<object> tmp_ani_group_asset_atlas = new System.Collections.Generic.List<object>();
		System.Collections.Generic.List<object> tmp_ani_group_asset_mat = new System.Collections.Generic.List<object>();
		
		for(int i = 0 ; i < tmp_col.textures.Length ; ++i)
		{
			tmp_ani_group_asset_atlas.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
			tmp_ani_group_asset_mat.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
		}

		Asset_ani_group_asset_atlas.Add(tmp_ani_group_asset_atlas);
		Asset_ani_group_asset_mat.Add(tmp_ani_group_asset_mat);
		// Each index keeps its bundle in its own Memory slot so UnLoadAsset can release it; an
		// index above 3 would keep no reference.
		switch(now_load_group)
		{
			case 0:
				Memory.Instance.get_AssetBundle_AniGroup_1 = tmp_AssetBundle;
				break;
			case 1:
				Memory.Instance.get_AssetBundle_AniGroup_2 = tmp_AssetBundle;
				break;
			case 2:
				Memory.Instance.get_AssetBundle_AniGroup_3 = tmp_AssetBundle;
				break;
			case 3:
				Memory.Instance.get_AssetBundle_AniGroup_4 = tmp_AssetBundle;
				break;
		}
		
		now_load_group++;
		LoadGroupAsset();
	}

	private void LoadVoiceDotAsset()
	{
		// Clears clips from any earlier load before the dictionary is refilled.
		Memory.Instance.VoiceDot.Clear();
		load_voice_dot_id = new System.Collections.Generic.List<string>();
		load_voice_dot_index = 0;
		load_voice_dot_count = 0;
		for(int i = 0 ; i < setShowGroupList.Count ; ++i)
		{
			System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, string>> tmp_group_query = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_mand_list_mix", "anime_asset", setShowGroupList[i]);
			for(int j = 0 ; j < tmp_group_query.Count ; ++j)
			{
				// A value of "-" is skipped, and each bundle name is taken once even when several
				// mandrakes share it.
				if(!load_voice_dot_id.Contains(tmp_group_query[j]["voice_dot_asset"]) && tmp_group_query[j]["voice_dot_asset"] != "-")
				{
					load_voice_dot_id.Add(tmp_group_query[j]["voice_dot_asset"]);
				}
			}
		}
		// The count is fixed before loading, so CheckVoiceHarvestAsset knows when the last bundle
		// is done.
		load_voice_dot_count = load_voice_dot_id.Count;
		CheckVoiceHarvestAsset();
	}

	private void CheckVoiceHarvestAsset()
	{
		if(load_voice_dot_index < load_voice_dot_count)
		{
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", load_voice_dot_id[load_voice_dot_index]), LoadVoiceDot);
		}
		else
		{
			SettingBuilding();
		}
	}
	
	private void LoadVoiceDot(AssetBundle tmp_AssetBundle)
	{
		System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, string>> tmp_voice_query = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_mand_list_mix", "voice_dot_asset", load_voice_dot_id[load_voice_dot_index]);
		if(tmp_voice_query != null)
		{	
			for(int i = 0 ; i < tmp_voice_query.Count ; ++i)
			{
				// Several mandrakes can share a clip name; only the first one adds it.
				if(!Memory.Instance.VoiceDot.ContainsKey(tmp_voice_query[i]["voice_dot"]))
					Memory.Instance.VoiceDot.Add(tmp_voice_query[i]["voice_dot"], tmp_AssetBundle.Load(tmp_voice_query[i]["voice_dot"]) as AudioClip);
			}
		}
		// Unload(false) frees the bundle but keeps the AudioClips already loaded from it, so the
		// clips in VoiceDot stay usable.
		tmp_AssetBundle.Unload(false);
		load_voice_dot_index++;
		CheckVoiceHarvestAsset();
	}
	
	private void SettingBuilding()
	{
		// Day when day_start_time <= hour < night_start_time; with settings 6 and 18, hour 18
		// counts as night.
		if(msystem.SettingLoad("day_start_time").ToInt() <= Memory.Instance.SeverTimeHour && Memory.Instance.SeverTimeHour < msystem.SettingLoad("night_start_time").ToInt())	//낮
		{
			Memory.Instance.MainBGM_Play_ID = 0;
			obj_map.SetSprite("house_bg_0");
		}
		else	//밤
		{
			Memory.Instance.MainBGM_Play_ID = 5;
			obj_map.SetSprite("house_bg_1");
		}
		
		// Example: a mix_house_width of 1000 gives 1000 / 2 * 2.12 = 1060; anything under 680 is
		// raised to 680.
		float tmp_map_width_val = msystem.SettingLoad("mix_house_width").ToSingle() / 2 * 2.12f;
		if(tmp_map_width_val < 680)
			tmp_map_width_val = 680;
		
		obj_map.dimensions = new Vector2(tmp_map_width_val / 2, 510);
		
		obj_drag_area.width = Mathf.RoundToInt(tmp_map_width_val);
		BoxCollider tmp_map_box = obj_drag_area.GetComponent<BoxCollider>();
		// The collider spans the full map width and is centered at half of it, so drags cover the
		// whole map.
		tmp_map_box.center = new Vector3(tmp_map_width_val / 2, -576, 0);
		tmp_map_box.size = new Vector3(tmp_map_width_val, 1152, 0);
		
		// Parallel lists: the same index holds one owned mandrake's type, id and animation group.
		System.Collections.Generic.List<int> tmp_mand_type_col = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<string> tmp_mand_id_col = new System.Collections.Generic.List<string>();
		System.Collections.Generic.List<string> tmp_mand_group_col = new System.Collections.Generic.List<string>();
		for(int i = 0 ; i < setShowGroupList.Count ; ++i)
		{
			System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, string>> tmp_group_query = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_mand_list_mix", "anime_asset", setShowGroupList[i]);
			
			for(int j = 0 ; j < tmp_group_query.Count ; ++j)
			{
				if(msystem.GetMandCount(2, tmp_group_query[j]["id"].ToInt()) > 0 &&
				   !tmp_mand_id_col.Contains(tmp_group_query[j]["id"]))
				{
					tmp_mand_id_col.Add(tmp_group_query[j]["id"]);
					tmp_mand_type_col.Add(2);
					tmp_mand_group_col.Add(setShowGroupList[i]);
				}
			}
		}
		
		// The width minus 80 is split into equal slots and each character stands mid-slot; width
		// 1060 with 4 characters gives slots of 245, placed at 122.5, 367.5 and so on. With no
		// characters the division gives infinity, but every child is then hidden and never uses
		// it.
		float tmp_setup_range = (tmp_map_width_val-80) / tmp_mand_id_col.Count;
		float tmp_setup_value = tmp_setup_range / 2;
		
		for(int i = 0 ; i < obj_chara.transform.childCount ; ++i)
		{
			GameObject tmp_chara = obj_chara.transform.GetChild(i).gameObject;
			
			// Children past the number of owned mandrakes are hidden; owned mandrakes beyond the
			// child count are not placed.
			if(i < tmp_mand_id_col.Count)
			{
				tmp_chara.transform.localPosition = new Vector3(tmp_setup_range *i + tmp_setup_value, tmp_chara.transform.localPosition.y, tmp_chara.transform.localPosition.z);
				tmp_chara.GetComponent<House_Chara>().house_size = tmp_map_width_val-80;
				
				tmp_chara.GetComponent<House_Chara>().mandrake_type = tmp_mand_type_col[i];
				tmp_chara.GetComponent<House_Chara>().mandrake_id = tmp_mand_id_col[i];
				
				System.Collections.Generic.Dictionary<string, string> get_Mandrake = msystem.GetMandrakeData(tmp_mand_type_col[i].ToString(), tmp_mand_id_col[i]);
				
				// The library comes from the group loaded for this mandrake, so a character shows
				// only when its group was among those chosen.
				tmp_chara.GetComponent<tk2dSpriteAnimator>().Library = Asset_ani_group_clip[tmp_mand_group_col[i]] as tk2dSpriteAnimation;
				tmp_chara.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_lib").Value = string.Format("{0}", tmp_mand_group_col[i]);
				
				// Stop, move and touch clips use the mandrake's anime_clip name with suffixes _1,
				// _2 and _3.
				tmp_chara.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_stop").Value = string.Format("{0}_1", get_Mandrake["anime_clip"]);
				tmp_chara.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_move").Value = string.Format("{0}_2", get_Mandrake["anime_clip"]);
				tmp_chara.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmString("ani_touch").Value = string.Format("{0}_3", get_Mandrake["anime_clip"]);
				tmp_chara.GetComponent<House_Chara>().mandrake_voice = get_Mandrake["voice_dot"];
				
				tmp_chara.GetComponent<House_Chara>().PlayAction();
				tmp_chara.name = string.Format("house_chara_{0}", get_Mandrake["anime_clip"]);
			}
			else
			{
				tmp_chara.SetActive(false);
			}
		}
		
		// Rows with get = 1 are laid onto the map's child blocks in order; blocks beyond the row
		// count are hidden.
		System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, string>> tmp_block_query = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_house_block", "get", "1");
		for(int j = 0 ; j < obj_map.transform.childCount ; ++j)
		{
			GameObject tmp_block = obj_map.transform.GetChild(j).gameObject;
			var tmp_mix_block = tmp_block.transform.FindChild("mix_block").GetComponent<tk2dBaseSprite>();
			
			if(j < tmp_block_query.Count)
			{
				tmp_block.GetComponent<House_Mix_Block>().block_id = tmp_block_query[j]["id"];
				
				// Grid column and layer set the position; grid_x 2 and layer 1 give x = 528, y =
				// 314 and z = 2 * -0.001 + 4 * -0.001 = -0.006, so higher columns and lower layers
				// sit further forward.
				float tmp_set_pos_x = (tmp_block_query[j]["grid_x"].ToSingle() - 1) * 328 + 200;
				float tmp_set_pos_y = (tmp_block_query[j]["layer"].ToSingle() -1) * 108 + 314;
				float tmp_set_pos_z = tmp_block_query[j]["grid_x"].ToSingle() * -0.001f + (5 - tmp_block_query[j]["layer"].ToSingle()) * -0.001f;
				
				tmp_block.transform.localPosition = new Vector3(tmp_set_pos_x, tmp_set_pos_y, tmp_set_pos_z);
				tmp_mix_block.SetSprite(load_block_col as tk2dSpriteCollectionData, tmp_block_query[j]["sprite_name"]);
				
				// Child k of mix_block reads column mix_id_{k+1}; it stays visible only when the
				// id is not "-" and the mandrake is owned.
				for(int k = 0 ; k < tmp_mix_block.transform.childCount ; ++k)
				{
					string tmp_spcial_mab_id = tmp_block_query[j][string.Format("mix_id_{0}", k+1)];
					
					if(tmp_spcial_mab_id != "-")
					{
						if(msystem.GetMandCount(2, tmp_spcial_mab_id.ToInt()) > 0)
						{
							var tmp_spcial_chara = tmp_mix_block.transform.GetChild(k).GetComponent<tk2dBaseSprite>();
							tmp_spcial_chara.SetSprite(load_object_col as tk2dSpriteCollectionData, OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_mand_list_mix", "object_name", tmp_spcial_mab_id));
						}
						else
						{
							tmp_mix_block.transform.GetChild(k).gameObject.SetActive(false);
						}
					}
					else
					{
						tmp_mix_block.transform.GetChild(k).gameObject.SetActive(false);
					}
				}
			}
			else
			{
				tmp_block.SetActive(false);
			}
			
		}
		
		//도감 그레이드 개수 표시
		obj_gradeText.text = string.Format("{0}/{1}", msystem.GetMixMandrakeHaveCount(), msystem.GetMixMandrakeTotalCount());

		// The window is shown only after the whole layout is done, and the loading screen then
		// closes.
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
	}

    #region "타운 조작 부분"

    /// <summary>
    /// Hides each block's Focus marker; ShowHouse calls this before loading starts.
    /// </summary>
    public void ResetFocus()
    {
        for (int i = 0; i < obj_map.transform.childCount; ++i)
        {
            GameObject tmp_block = obj_map.transform.GetChild(i).gameObject;
            tmp_block.transform.FindChild("Focus").gameObject.SetActive(false);
        }
    }

    #endregion
    #region "펫감, 일러스트, 타운, 스토리 버튼"
    public void TouchedMenu(GameObject arg_Btn)
    {
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
        // A name other than the three icons only plays the sound.
        switch (arg_Btn.name)
        {
            case "Menu_Icon_1":
                GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Mand("1", null, null);
                break;
            
            case "Menu_Icon_2":
                GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Illust(null, null);
                break;

            case "Menu_Icon_3":
                GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Story("0");
                break;
        }
    }
	#endregion

	public void UnLoadAsset()
	{
		// Clears the clip references before the bundles holding them are unloaded.
		Memory.Instance.VoiceDot.Clear();
		
		// Unload(true) also destroys the objects loaded from each bundle; null checks skip slots
		// that were never filled.
		if(Memory.Instance.get_AssetBundle_MixIcon != null)
			Memory.Instance.get_AssetBundle_MixIcon.Unload(true);
		if(Memory.Instance.get_AssetBundle_HouseBG != null)
		Memory.Instance.get_AssetBundle_HouseBG.Unload(true);
		if(Memory.Instance.get_AssetBundle_HouseBlock != null)
		Memory.Instance.get_AssetBundle_HouseBlock.Unload(true);
		
		if(Memory.Instance.get_AssetBundle_AniGroup_1 != null)
			Memory.Instance.get_AssetBundle_AniGroup_1.Unload(true);
		if(Memory.Instance.get_AssetBundle_AniGroup_2 != null)
			Memory.Instance.get_AssetBundle_AniGroup_2.Unload(true);
		if(Memory.Instance.get_AssetBundle_AniGroup_3 != null)
			Memory.Instance.get_AssetBundle_AniGroup_3.Unload(true);
		if(Memory.Instance.get_AssetBundle_AniGroup_4 != null)
			Memory.Instance.get_AssetBundle_AniGroup_4.Unload(true);
		if(Memory.Instance.get_AssetBundle_AniGroup_5 != null)
			Memory.Instance.get_AssetBundle_AniGroup_5.Unload(true);
		
		// Voice bundles listed in Memory are released together and the list is emptied.
		if(Memory.Instance.get_AssetBundle_VoiceDot.Count > 0)
		{
			for(int i = 0 ; i < Memory.Instance.get_AssetBundle_VoiceDot.Count ; ++i)
			{
				Memory.Instance.get_AssetBundle_VoiceDot[i].Unload(true);
			}
			Memory.Instance.get_AssetBundle_VoiceDot.Clear();
			Memory.Instance.VoiceDot.Clear();
		}
	}
}
