/*
 * Fills a pop-up with an avatar's icon, its mandrake or illustration name and the seed it belongs
 * to. ShowWin starts from an avatar-table or illustration-table id, and ShowWinByMandId starts
 * from a mandrake type and id. Both fill the seed labels at once and request an icon bundle. The
 * sprite name and mandrake row are kept in fields because the load callback applies them. The
 * callback sets the sprite, closes the loading overlay and fires the PlayMaker "show_win" event,
 * so the window appears only after the bundle arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Conditions=Memory.Conditions;
using AccessArchive=Memory.AccessArchive;

public class Friend_AvataInfo : MonoBehaviour
{
	public tk2dBaseSprite Object_SeedIcon;
	public tk2dBaseSprite Object_SeedGrade;
	public tk2dBaseSprite Object_MandIcon;
	public SysFontText Lbl_GroupName;
	public SysFontText Lbl_SeedName;
	public SysFontText Lbl_MandName;
	public SysFontText Lbl_Info1;
	/// <summary>
	/// Sprite name chosen by ShowWin or ShowWinByMandId and applied later by the load callback; a
	/// second call before the first bundle arrives overwrites it.
	/// </summary>
	private string set_icon_sprite;
    /// <summary>
    /// Read by LoadMandrakeIcon to pick the atlas name; the illustration path leaves it unchanged.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> load_mand = new System.Collections.Generic.Dictionary<string, string>();

	public void ShowWin(string a_avata_id, string a_type)
	{
		// Unload(true) also destroys objects already loaded from that bundle, releasing earlier
		// pot-info icons before new ones load.
		if(Memory.Instance.get_AssetBundle_IconPotInfo != null) {
			Memory.Instance.get_AssetBundle_IconPotInfo.Unload(true);
        }
		Debug.Log(a_avata_id);
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

		// Id "0" is shown as avatar "1", the same mapping Friend_Edit.ChangeOk applies to stored
		// ids.
		if(a_avata_id == "0")
			a_avata_id = "1";
		// Key into db_seed_list: the illustration row's "group" or the mandrake's group.
		var pot_db_id = "";
		if(a_type == "illust") {
			Dictionary<string, string> getAvataDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_illust_list_v2", "id", a_avata_id)[0];
			set_icon_sprite = getAvataDB["file_name"];
			pot_db_id = getAvataDB["group"];
			Lbl_MandName.Text = getAvataDB["info1"];
			gameObject.GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_illust.unity3d", LoadIllustIcon);
		} else {
			Dictionary<string, string> getAvataDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", a_avata_id)[0];
			set_icon_sprite = getAvataDB["icon"];
			load_mand = msystem.GetMandrakeData(getAvataDB["m_type"], getAvataDB["m_id"]);
			pot_db_id = load_mand["group"];
			Lbl_MandName.Text = string.Format("{0}{1}{2} {3}", load_mand["category_name"], System.Environment.NewLine, load_mand["character_title"], load_mand["character_name"]);
			// mandType "2" uses the shared mix atlas; any other type loads a per-group bundle,
			// e.g. group "3" gives "icon_mand_group3.unity3d". LoadMandrakeIcon repeats this test
			// to pick the matching atlas.
			if (load_mand["mandType"] == "2") {
				gameObject.GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_mix.unity3d", LoadMandrakeIcon);
			} else {
				gameObject.GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_mand_group" + load_mand["group"] + ".unity3d", LoadMandrakeIcon);
			}
		}
		Dictionary<string, string> getSeedData = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", pot_db_id)[0];
		Lbl_SeedName.Text = getSeedData["name"];
		Lbl_GroupName.Text = getSeedData["discript_1"];
		Object_SeedIcon.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, getSeedData["sprite"]);
		// A grade of "0" or "-" hides the star; otherwise the grade names the sprite, e.g. "4"
		// shows "UI_grade_star_4".
		if (getSeedData["seed_grade"] == "0" || getSeedData["seed_grade"] == "-")
		{
			Object_SeedGrade.gameObject.SetActive(false);
		}
		else
		{
			Object_SeedGrade.gameObject.SetActive(true);
			Object_SeedGrade.SetSprite("UI_grade_star_" + getSeedData["seed_grade"]);
		}
	}

	/// <summary>
	/// Same as ShowWin's mandrake branch, but it takes the icon from the row's "sprite" column and
	/// also shows an optional extra line.
	/// </summary>
	public void ShowWinByMandId(string a_mand_type,string a_mand_id,string a_info1)
	{
		if(Memory.Instance.get_AssetBundle_IconPotInfo != null) {
			Memory.Instance.get_AssetBundle_IconPotInfo.Unload(true);
        }
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

		string pot_db_id = "";
		load_mand = msystem.GetMandrakeData(a_mand_type, a_mand_id);
		set_icon_sprite = load_mand["sprite"];
		pot_db_id = load_mand["group"];
		Lbl_MandName.Text = string.Format("{0}{1}{2} {3}", load_mand["category_name"], System.Environment.NewLine, load_mand["character_title"], load_mand["character_name"]);
		if (load_mand["mandType"] == "2") {
			gameObject.GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_mix.unity3d", LoadMandrakeIcon);
		} else {
			gameObject.GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_mand_group" + load_mand["group"] + ".unity3d", LoadMandrakeIcon);
		}
		Dictionary<string, string> getSeedData = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", pot_db_id)[0];
		Lbl_SeedName.Text = getSeedData["name"];
		Lbl_GroupName.Text = getSeedData["discript_1"];
		Object_SeedIcon.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, getSeedData["sprite"]);
		if (getSeedData["seed_grade"] == "0" || getSeedData["seed_grade"] == "-")
		{
			Object_SeedGrade.gameObject.SetActive(false);
		}
		else
		{
			Object_SeedGrade.gameObject.SetActive(true);
			Object_SeedGrade.SetSprite("UI_grade_star_" + getSeedData["seed_grade"]);
		}

		// info1
		if (Lbl_Info1 != null) {
			if (a_info1 == null) {
				Lbl_Info1.gameObject.SetActive(false);
			} else {
				Lbl_Info1.gameObject.SetActive(true);
				Lbl_Info1.Text = a_info1;
			}
		}
	}

	/// <summary>
	/// Bundle callback that reads load_mand, so ShowWin or ShowWinByMandId must have set it before
	/// the bundle arrives.
	/// </summary>
	private void LoadMandrakeIcon(AssetBundle tmp_AssetBundle)
	{
		var tmp_Asset = null as object;
		if (load_mand["mandType"] == "2") {
			tmp_Asset = tmp_AssetBundle.Load("atlas_icon_mix", typeof(tk2dSpriteCollectionData));
		} else {
			tmp_Asset = tmp_AssetBundle.Load("atlas_icon_mand_group" + load_mand["group"], typeof(tk2dSpriteCollectionData));
		}
		tk2dSpriteCollectionData tmp_SpriteCol = tmp_Asset as tk2dSpriteCollectionData;
		List<object> tmp_Tex = new List<object>();
		List<object> tmp_Mat = new List<object>();
		// Each atlas texture and material is loaded by index name before Unload(false), which
		// frees the bundle but keeps loaded objects, so the sprite keeps its textures.
		for (int i = 0; i < tmp_SpriteCol.textures.Length; i++)
		{
			tmp_Tex.Add(tmp_AssetBundle.Load("atlas" + i));
			tmp_Mat.Add(tmp_AssetBundle.Load("atlas" + i + " material"));
		}
		Object_MandIcon.SetSprite(tmp_SpriteCol, set_icon_sprite);
		tmp_AssetBundle.Unload(false);

        // Pairs with the ShowLoading call made before the request.
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	/// <summary>
	/// Illustration counterpart of LoadMandrakeIcon, with one fixed atlas name.
	/// </summary>
	private void LoadIllustIcon(AssetBundle tmp_AssetBundle)
	{
		var tmp_Asset = tmp_AssetBundle.Load("atlas_icon_illust", typeof(tk2dSpriteCollectionData));
		tk2dSpriteCollectionData tmp_SpriteCol = tmp_Asset as tk2dSpriteCollectionData;
		List<object> tmp_Tex = new List<object>();
		List<object> tmp_Mat = new List<object>();
		for (int i = 0; i < tmp_SpriteCol.textures.Length; i++) {
			tmp_Tex.Add(tmp_AssetBundle.Load("atlas" + i));
			tmp_Mat.Add(tmp_AssetBundle.Load("atlas" + i + " material"));
		}
		Object_MandIcon.SetSprite(tmp_SpriteCol, set_icon_sprite);
		tmp_AssetBundle.Unload(false);

		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	public void CloseWin()
	{
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	private void ResetBackbutton()
	{
		Memory.Instance.BackButton = false;
	}

}
