/*
 * Shows the detail window for one garden pot. ShowWindow reads the pot's stored cool-time record,
 * fills in the seed title, icon and grade, and starts loading that seed's icon asset bundle. The
 * bundle callback fills the mandrake grid and picks between the Sinsundo objects. It then opens
 * the window through the PlayMakerFSM "show_win" event and closes the loading overlay that
 * ShowWindow opened. While a countdown runs, Update redraws the remaining time and the bar every
 * frame until the end time passes.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;
using Syderex;
using Syderex.CodeExtensions;
using OwlDataAssetComponent;

public class Garden_Pot_info : MonoBehaviour {
	public GameObject Object_titleTxt;
	public GameObject Object_Sinsundo_nai;
	public GameObject Object_Sinsundo_aru;
	public GameObject Object_timebar;
	public GameObject Object_timeTxt;
	public GameObject Object_timeState;
	public GameObject Object_Mand_Grid;
	public tk2dBaseSprite Object_SeedIcon;
	public tk2dBaseSprite Object_SeedGrade;
	
	private SysFontText _timeTxt;
	private SysFontText _timeState;
	
	private tk2dSlicedSprite _timebar;
	public int Pot_id;
	
	/// <summary>
	/// Record from msystem.LoadCoolTime for the current pot. As used here, index 1 is the start
	/// time, 2 the end time, 3 the seed item id, and 4 the value that picks the Sinsundo objects
	/// and is passed on as the seed type.
	/// </summary>
	private string[] get_pot = new string[5];
	private Dictionary<string, string> SeedDB = new Dictionary<string, string> ();
	private DateTime coolTime;
	private TimeSpan cTime;
	private TimeSpan totalT;
	private int totalTime;
	/// <summary>
	/// Set by ShowTimeValue when a countdown is shown; while it is true Update recomputes the
	/// display, and it goes false once the end time is reached.
	/// </summary>
	private bool UpdateTime;
	
	public void ShowWindow (int a_id) {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		Pot_id = a_id;
		// The end and start strings must parse with DateTime.Parse or ShowWindow throws here,
		// before the window or overlay appears.
		get_pot = msystem.LoadCoolTime (Memory.Instance.pot_id [Pot_id]);
		coolTime = DateTime.Parse (get_pot [2]);
		totalT = coolTime - DateTime.Parse (get_pot [1]);
		
		_timeTxt = Object_timeTxt.GetComponent<SysFontText>();
		_timeState = Object_timeState.GetComponent<SysFontText>();
		_timebar = Object_timebar.GetComponent<tk2dSlicedSprite> ();
		
		_timebar.dimensions = new Vector2(0,20);
		// Takes the first db_seed_list row whose item_id matches the seed; the bundle callback
		// reuses SeedDB to name the atlas.
		SeedDB = OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", get_pot [3])[0];
		Object_titleTxt.GetComponent<SysFontText> ().Text = string.Format (msystem.TextLoad (83), SeedDB ["name"]);
		
		Object_SeedIcon.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData,SeedDB ["sprite"]);
		// Grade "0" or "-" hides the star; any other value selects UI_grade_star_{grade}, so grade
		// "3" shows UI_grade_star_3.
		if(SeedDB["seed_grade"] == "0" || SeedDB["seed_grade"] == "-")
		{
			Object_SeedGrade.gameObject.SetActive(false);
		}
		else
		{
			Object_SeedGrade.gameObject.SetActive(true);
			Object_SeedGrade.SetSprite(string.Format("UI_grade_star_{0}",SeedDB["seed_grade"]));
		}
		GetComponent<Garden_Pot_rare>().SettingSeedInfo(SeedDB, get_pot [4]);
		
		GameObject.Find ("mainControl").GetComponent<Main_Control> ().ShowLoading ();
		
		if(Memory.Instance.get_AssetBundle_IconPotInfo != null)
		{
			Memory.Instance.get_AssetBundle_IconPotInfo.Unload(true);
		}
		// The bundle name comes from the seed item id, so item 105 loads
		// icon_mand_group105.unity3d; window setup continues in the callback.
		GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("icon_mand_group{0}.unity3d", SeedDB ["item_id"]), GetAssetBundleMandrakeIcon);
	}
	private void GetAssetBundleMandrakeIcon(AssetBundle tmp_AssetBundle)
	{
		object atlas = tmp_AssetBundle.Load(string.Format("atlas_icon_mand_group{0}", SeedDB ["item_id"]), typeof(tk2dSpriteCollectionData));
		tk2dSpriteCollectionData icon_atlas = atlas as tk2dSpriteCollectionData;
		
		List<object> _texture = new List<object>();
		List<object> _material = new List<object>();
		for(var i = 0; i < icon_atlas.textures.Length; i++)
		{
			_texture.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
			_material.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
		}
		
		// Unload(false) drops the bundle's own data but keeps the atlas and the objects already
		// loaded from it, so the sprites set below still render.
		tmp_AssetBundle.Unload(false);
		
		// tmp is keyed 0 to Count-1 to match grid child positions; children past its count are
		// hidden.
		Dictionary<int, Dictionary<string, string>> tmp = msystem.MandrakeListCreate(get_pot [3]);
		for (var i = 0; i < Object_Mand_Grid.transform.childCount; i++) {
			var tmp_child = Object_Mand_Grid.transform.GetChild(i).gameObject;
			if(i < tmp.Count)
			{
				tmp_child.SetActive(true);
				var tmp_sprite = tmp_child.GetComponent<tk2dBaseSprite>();
				var tmp_count = msystem.GetMandCount(tmp[i]["type"].ToInt(),tmp[i]["id"].ToInt());
				// Owned mandrakes get their real icon and a touchable CollectionBook_Icon. Unowned
				// ones get a blank placeholder: type "0" uses the normal blank, any other type the
				// rare one.
				if(tmp_count > 0)
				{
					tmp_sprite.SetSprite(icon_atlas,msystem.LoadMandrakeSpriteName(tmp[i]["type"].ToInt(),tmp[i]["id"].ToInt()));
					
					tmp_child.GetComponent<CollectionBook_Icon>().item_id = tmp[i]["id"].ToInt();
					tmp_child.GetComponent<CollectionBook_Icon>().mandrake_id =  tmp[i]["id"].ToInt();
					tmp_child.GetComponent<CollectionBook_Icon>().mandrake_type =  tmp[i]["type"].ToInt();
					tmp_child.GetComponent<CollectionBook_Icon>().item_type =  "mand";
					tmp_child.GetComponent<CollectionBook_Icon>().touched = true;
				}
				else
				{
					tmp_child.GetComponent<CollectionBook_Icon>().touched = false;
					if(tmp[i]["type"] == "0")
					{
						tmp_sprite.SetSprite((Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData),"mandrake_n_empty");
					}
					else
					{
						tmp_sprite.SetSprite((Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData),"mandrake_r_empty");
					}
				}
				
			}
			else
			{
				tmp_child.SetActive(false);
			}
		}
		//UIGrid
		Object_Mand_Grid.GetComponent<UIGrid>().repositionNow = true;
		
		// "0" shows Sinsundo_nai with no countdown; any other value shows Sinsundo_aru and starts
		// the timer.
		if (get_pot [4] == "0") {
			Object_Sinsundo_aru.SetActive(false);
			Object_Sinsundo_nai.SetActive(true);
		} else {
			Object_Sinsundo_aru.SetActive(true);
			Object_Sinsundo_nai.SetActive(false);
			ShowTimeValue ();
		}
		
		//Window Open
		GetComponent<PlayMakerFSM> ().Fsm.Event ("show_win");
		GameObject.Find ("mainControl").GetComponent<Main_Control> ().CloseLoading ();
	}
	
	private void ShowTimeValue(){
		cTime = coolTime - System.DateTime.Now;
		
		if(cTime.TotalSeconds <= 0)
		{
			UpdateTime = false;
			Object_timebar.SetActive(false);
			Object_timeTxt.SetActive(false);
			_timeState.Text = msystem.TextLoad (82);
		}
		else
		{
			Object_timebar.SetActive(true);
			Object_timeTxt.SetActive(true);
			// With Days nonzero, 1 day 3 h 4 min 5 s reads 1Day 03:04:05; under a day it reads
			// 03:04:05.
			if (cTime.Days != 0) {
				// DAY HH:MM:SS
				this._timeTxt.Text = string.Format("{0}Day {1:D2}:{2:D2}:{3:D2}", new object[] { cTime.Days, cTime.Hours, cTime.Minutes, cTime.Seconds });
			} else {
				// HH:MM:SS
				this._timeTxt.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", cTime.Hours, cTime.Minutes, cTime.Seconds);
			}
			
			// Bar width is the remaining share of the full span times 450, floored: 900 s left of
			// 3600 gives 0.25 × 450 = 112, and 10 s left gives 1, which is raised to the minimum
			// of 20.
			totalTime = Mathf.FloorToInt(Convert.ToSingle((cTime.TotalSeconds/totalT.TotalSeconds)) * 450);
			if(totalTime <= 20)
			{
				totalTime = 20;
			}
			
			_timeState.Text = msystem.TextLoad (80);
			_timebar.dimensions = new Vector2(totalTime,20);
			UpdateTime = true;
		}
	}
	
	private void Update () {
		if(UpdateTime)
		{
			cTime = coolTime - System.DateTime.Now;
			
			if(cTime.TotalSeconds <= 0)
			{
				Object_timebar.SetActive(false);
				Object_timeTxt.SetActive(false);
				_timeState.Text = msystem.TextLoad (82);
				UpdateTime = false;
			}
			else
			{
				if (cTime.Days != 0) {
					// DAY HH:MM:SS
					this._timeTxt.Text = string.Format("{0}Day {1:D2}:{2:D2}:{3:D2}", new object[] { cTime.Days, cTime.Hours, cTime.Minutes, cTime.Seconds });
				} else {
					// HH:MM:SS
					this._timeTxt.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", cTime.Hours, cTime.Minutes, cTime.Seconds);
				}
				
				totalTime = Mathf.FloorToInt(Convert.ToSingle((cTime.TotalSeconds/totalT.TotalSeconds)) * 450);
				if(totalTime <= 20)
				{
					totalTime = 20;
				}
				
				_timeState.Text = msystem.TextLoad (80);
				_timebar.dimensions = new Vector2(totalTime,20);
			}
		}
	}
	
	/// <summary>
	/// Closes without changing the pot; OpenSeedList instead hands Pot_id to the scene controller's
	/// shop list before closing.
	/// </summary>
	public void CloseWin() {
		GameObject.Find ("mainControl").GetComponent<Main_Control> ().CloseEventFocus ();
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (1);
		GetComponent<PlayMakerFSM> ().Fsm.Event ("close_win");
	}

	public void OpenSeedList() {
		GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_Shop_PotList (Pot_id);
		GameObject.Find ("mainControl").GetComponent<Main_Control> ().CloseEventFocus ();
		GetComponent<PlayMakerFSM> ().Fsm.Event ("close_win");
	}
}
