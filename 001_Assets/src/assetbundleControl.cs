/*
 * Loads, one bundle at a time, the mandrake effect sprite collections and then the harvest voice
 * clips needed by the flower slots and pots in use, and stores them in Memory.Instance.
 * SetAssetBundleFx gathers distinct group names, and CheckMandFxAsset requests one bundle per
 * group. Its callback, GetAssetBundleFx, stores the collection, advances the shared index and
 * calls CheckMandFxAsset again. When the groups run out, SetAssetBundleVoiceHarvest runs the same
 * request-and-callback chain over distinct voice asset names and closes the loading screen at the
 * end. Both passes share load_fx_index and load_fx_count, so the voice pass must not be started
 * while the effect pass is still running.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex.CodeExtensions;

public class assetbundleControl: MonoBehaviour {

	/// <summary>
	/// Position in whichever list is being loaded. The voice pass resets it to 0 and reuses it.
	/// </summary>
	private int load_fx_index;
	private int load_fx_count;
	/// <summary>
	/// Distinct effect group names. A group's position here is the order in which its bundle is
	/// requested.
	/// </summary>
	private List<string> load_fx_group;
	/// <summary>
	/// Distinct voice asset names. The placeholder "-" is never added.
	/// </summary>
	private List<string> load_mand_id;
	
	public void SetAssetBundleFx(){
		// The loading screen stays up through both passes and is closed only in
		// CheckVoiceHarvestAsset after the last voice bundle.
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		load_fx_group = new List<string>();
		load_fx_index = 0;
		load_fx_count = 0;
		// Cleared first so that the cache holds only the groups loaded by this run.
		Memory.Instance.Asset_mand_fx_col.Clear();
		
		// Slots run from 1 to use_flower_count inclusive. Entries whose element 3 is "0" are
		// skipped, and elements 4 and 3 select the mandrake row that gives the group.
		for(int i = 1; i <= msystem.SettingLoad("use_flower_count").ToInt(); i++){
			string[] flowerData = msystem.LoadFlowerTime(i.ToString());    
			if(flowerData[3] != "0"){
                    string groupType = msystem.GetMandrakeData(flowerData[4], flowerData[3])["group"];
                    if (!load_fx_group.Contains(groupType)) {
                        load_fx_group.Add(groupType);
                    }
            }
        }
		
		// Pot ids are read at indices 1 through 6. A pot whose LoadCoolTime is null is skipped,
		// and element 3 of its data is used directly as a group name.
		for(int j = 1; j <= 6; j++){
			if(msystem.LoadCoolTime(Memory.Instance.pot_id[j]) != null){
				string[] potData = msystem.LoadCoolTime(Memory.Instance.pot_id[j]);
                    if (!load_fx_group.Contains(potData[3])) {
                        load_fx_group.Add(potData[3]);
                    }
            }
        }

		// For example, two flowers in group "a" and one pot in group "b" give ["a","b"], so
		// mand_fx_a.unity3d and then mand_fx_b.unity3d are requested.
		load_fx_count = load_fx_group.Count;
		// With no groups, this goes straight on to the voice pass.
		CheckMandFxAsset();
    }
	
	private void CheckMandFxAsset(){
		if(load_fx_index < load_fx_count){
			// GetAssetBundleFx is passed as the callback, and it returns control here after
			// incrementing the index.
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle("mand_fx_"+load_fx_group[load_fx_index]+".unity3d", GetAssetBundleFx);
		}
		else{
			SetAssetBundleVoiceHarvest();
		}
    }
	
	private void GetAssetBundleFx(AssetBundle tmp_AssetBundle){
		// The atlas inside the bundle is named after the same group string as the bundle itself.
		Object fx_atlas = tmp_AssetBundle.Load("atlas_mand_fx_"+load_fx_group[load_fx_index],typeof(tk2dSpriteCollectionData));
        tk2dSpriteCollectionData spcol = fx_atlas as tk2dSpriteCollectionData;
        Memory.Instance.Asset_mand_fx_col.Add(load_fx_group[load_fx_index],spcol);
		List<Object> tmp_atlas = new List<Object>();
        List<Object> tmp_mat = new List<Object>();
        // For each texture of the collection, loads the objects named "atlas0", "atlas0 material",
        // "atlas1", and so on.
        for(int j = 0; j < spcol.textures.Length; j++){
	            tmp_atlas.Add(tmp_AssetBundle.Load("atlas"+j));
                tmp_mat.Add(tmp_AssetBundle.Load("atlas"+j+" material"));
        }
		// Unload(false) releases the bundle but keeps the objects already loaded from it, so the
		// cached collection stays usable.
		tmp_AssetBundle.Unload(false);
		// The index must be advanced before the next check; otherwise the same bundle would be
		// requested again.
		load_fx_index++;
		CheckMandFxAsset();
	}
	
	public void SetAssetBundleVoiceHarvest(){
		load_mand_id = new List<string>();
		load_fx_index = 0;
		load_fx_count = 0;
		Memory.Instance.VoiceHarvest.Clear();
		
		for(int i = 1; i <= msystem.SettingLoad("use_flower_count").ToInt(); i++){
			string[] flowerData = msystem.LoadFlowerTime(i.ToString());    
			// Flower slots add their mandrake's voice_asset. A value of "-" means there is no
			// voice to load.
			if(flowerData[3] != "0"){
				string get_assetname = msystem.GetMandrakeData(flowerData[4], flowerData[3])["voice_asset"];
				if(!load_mand_id.Contains(get_assetname) && get_assetname != "-"){
					load_mand_id.Add(get_assetname);
				}
            }
        }
		
		for(int j = 1; j <= 6; j++){
			if(msystem.LoadCoolTime(Memory.Instance.pot_id[j]) != null){
				string[] potData = msystem.LoadCoolTime(Memory.Instance.pot_id[j]);
				
				// For a pot, every row of the normal and rare lists in the pot's group is
				// considered, and rows whose "get" is "0" are left out.
				Dictionary<int, Dictionary<string,string>> mandNormalList = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_mand_list_normal", "group",potData[3]);
				// Reads keys 0 through Count-1, so the keys of the dictionary from FindData must
				// run from 0 without gaps.
				for(int a =0; a < mandNormalList.Count; a++){
					if(mandNormalList[a]["get"] != "0" && !load_mand_id.Contains(mandNormalList[a]["voice_asset"]) && mandNormalList[a]["voice_asset"] != "-"){
						load_mand_id.Add(mandNormalList[a]["voice_asset"]);
					}
				}
				
				Dictionary<int, Dictionary<string,string>> mandRareList = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_mand_list_rare", "group",potData[3]);
				for(int a =0; a < mandRareList.Count; a++){
					if(mandRareList[a]["get"] != "0" && !load_mand_id.Contains(mandRareList[a]["voice_asset"]) && mandRareList[a]["voice_asset"] != "-"){
						load_mand_id.Add(mandRareList[a]["voice_asset"]);
					}
				}
            }
        }

		load_fx_count = load_mand_id.Count;
		CheckVoiceHarvestAsset();
    }
	
	private void CheckVoiceHarvestAsset(){
		if(load_fx_index < load_fx_count){
			// The bundle file name is the voice asset name with ".unity3d" appended.
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle(load_mand_id[load_fx_index]+".unity3d", GetAssetBundleVoiceHarvest);
		}
		else{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		}
    }
	
	private void GetAssetBundleVoiceHarvest(AssetBundle tmp_AssetBundle){
		// Finds every row that points at this bundle and loads each row's clip by its "voice"
		// name. The ContainsKey check keeps a clip shared by normal and rare rows, or by several
		// bundles, from being added twice.
		Dictionary<int, Dictionary<string,string>> mandNormalVoice = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_mand_list_normal", "voice_asset",load_mand_id[load_fx_index]);
		for(int i =0; i < mandNormalVoice.Count; i++){
			if(mandNormalVoice[i]["get"] != "0" && !Memory.Instance.VoiceHarvest.ContainsKey(mandNormalVoice[i]["voice"])){
				Memory.Instance.VoiceHarvest.Add(mandNormalVoice[i]["voice"], tmp_AssetBundle.Load(mandNormalVoice[i]["voice"]) as AudioClip);
			}
		}
		
		Dictionary<int, Dictionary<string,string>> mandRareVoice = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_mand_list_rare", "voice_asset",load_mand_id[load_fx_index]);
		for(int i =0; i < mandRareVoice.Count; i++){
			if(mandRareVoice[i]["get"] != "0" && !Memory.Instance.VoiceHarvest.ContainsKey(mandRareVoice[i]["voice"])){
				Memory.Instance.VoiceHarvest.Add(mandRareVoice[i]["voice"], tmp_AssetBundle.Load(mandRareVoice[i]["voice"]) as AudioClip);
			}
		}
		
		tmp_AssetBundle.Unload(false);
		load_fx_index++;
		CheckVoiceHarvestAsset();
    }
	
	/// <summary>
	/// Opens the friend panel directly, without loading any bundle.
	/// </summary>
	public void SetAssetBundleFriendIllust(){
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Friend_Panel();
	}
	
	private void GetAssetBundleFriendIllust(AssetBundle tmp_AssetBundle){
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Friend_Panel();
	}
	
	public void DestroyAssetBundle(){
		if(Memory.Instance.get_AssetBundle_MixIcon != null){
			// Unload(true) also destroys the objects loaded from the mix icon bundle.
			Memory.Instance.get_AssetBundle_MixIcon.Unload(true);	
		}
		Memory.Instance.Asset_mand_fx_col.Clear();
		Memory.Instance.VoiceHarvest.Clear();
	}
}
