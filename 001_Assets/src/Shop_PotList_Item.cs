/*
 * Slot script that, when touched, closes the detail panel, waits 0.3 seconds and then shows the
 * touched seed. A seed with an item group first loads that group's icon asset bundle, unloading
 * the one kept before. The detail is shown only after the callback has stored the sprite
 * collection and its textures and materials in Memory. Random seeds, whose item_id is "0", skip
 * the load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Shop_PotList_Item : MonoBehaviour {

	public string item_id;
	public int pot_id;
	public bool m_Event;

	private string		mand_group;
	private GameObject	m_FindDetailView;

	public void TouchedItem() {

		// Finds the open shop window by its clone name; if it is not present, this throws.
		m_FindDetailView = GameObject.Find("Shop_PotList(Clone)").GetComponent<Shop_PotList_Main>().Object_Detail_view;
		
		m_FindDetailView.GetComponent<Shop_PotList_Detail>().CloseSeedingBtn();

		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);
		m_FindDetailView.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");

		StartCoroutine(WaitAssetLoad());
	}

	IEnumerator WaitAssetLoad() {
		yield return new WaitForSeconds(0.3f);

		mand_group = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData( "db_seed_list" , "id" ,  item_id )[0]["item_id"];

		if (mand_group != "0") {
			if (Memory.Instance.get_AssetBundle_IconPotInfo != null) {
				Memory.Instance.get_AssetBundle_IconPotInfo.Unload (true);
			}
			// For mand_group "12", the bundle file is icon_mand_group12.unity3d and the collection
			// loaded from it is atlas_icon_mand_group12.
			GameObject.Find("Shop_PotList(Clone)").GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("icon_mand_group{0}.unity3d", mand_group), GetAssetBundleMandrakeIcon);
		} else {
			m_FindDetailView.GetComponent<Shop_PotList_Detail>().ShowInfo( this.pot_id , item_id , m_Event );
		}
	}

	void GetAssetBundleMandrakeIcon(AssetBundle tmp_AssetBundle){
		// load sprite collection
		Memory.Instance.Asset_icon_mand_group_col =	tmp_AssetBundle.Load(string.Format("atlas_icon_mand_group{0}", mand_group), typeof( tk2dSpriteCollectionData ));

		// load sprite collection texture
		tk2dSpriteCollectionData tmp_col = Memory.Instance.Asset_icon_mand_group_col as tk2dSpriteCollectionData;
		
		Memory.Instance.Asset_icon_mand_group_atlas = new List<object>( );
		Memory.Instance.Asset_icon_mand_group_mat = new List<object>( );
		
		// Loads one texture and one material per texture of the collection, named atlas0, atlas0
		// material, atlas1 and so on.
		for( int i=0; i<tmp_col.textures.Length; ++i  )
		{
			Memory.Instance.Asset_icon_mand_group_atlas.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
			Memory.Instance.Asset_icon_mand_group_mat.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
		}

		m_FindDetailView.GetComponent<Shop_PotList_Detail>().ShowInfo( this.pot_id , item_id , m_Event );
		// Kept so that the next touch or the window's reset can unload it.
		Memory.Instance.get_AssetBundle_IconPotInfo = tmp_AssetBundle;
	}

}
