/*
 * Lays out the five garden pots and their buy markers for the configured flower count, and answers
 * whether any open pot still has an unharvested slot. Start picks a wide, draggable layout read
 * from settings or a fixed narrow one.
 */
using System;
using System.Net.Sockets;
using UnityEngine;
using Syderex;
using Syderex.CodeExtensions;
using OwlDataAssetComponent;

public class Garden_Pot_panel : MonoBehaviour {
	public UISprite Pot_Drag;
	public GameObject[] Pot_System_List = new GameObject[5];
	public GameObject[] Pot_System_List_Buy = new GameObject[5];
	private void Start(){
		GameObject bg = GameObject.Find ("Garden_MainBg").transform.FindChild ("Sprite2").gameObject;
		
		// Above 16 flowers, each pot takes its position from the setting pot_pos_N as "x, y, z",
		// and its buy marker sits 50 units higher.
		if (msystem.SettingLoad ("use_flower_count").ToInt () > 16) {
			bg.GetComponent<tk2dTiledSprite>().dimensions = new Vector2(1080,184);
			for(var i = 1;i <= 5;i++)
			{
				var tilep = msystem.SettingLoad(string.Format("pot_pos_{0}",i)).Split(',');
				//Trim Data
				tilep[0] = tilep[0].Trim();
				tilep[1] = tilep[1].Trim();
				tilep[2] = tilep[2].Trim();
				
				var ii = i - 1;
				Pot_System_List[ii].transform.localPosition = new Vector3((tilep[0]).ToSingle(),(tilep[1]).ToSingle(),(tilep[2]).ToSingle()); 
				Pot_System_List_Buy[ii].transform.localPosition = new Vector3((tilep[0]).ToSingle(),(tilep[1]).ToSingle() + 50,(tilep[2]).ToSingle()); 
			}
			
			Pot_Drag.width = msystem.SettingLoad("pot_area_size").ToInt();
			GetComponent<UIDraggablePanel> ().scale = new Vector3 (1,0,0);
		} else {
			bg.GetComponent<tk2dTiledSprite>().dimensions = new Vector2(360,184);
			
			Pot_System_List[1].transform.localPosition = new Vector3(180,-100,0);
			Pot_System_List_Buy[1].transform.localPosition = new Vector3(180,-50,0);
			Pot_System_List_Buy[4].transform.localPosition = new Vector3(550,-70,0);
			
			Pot_Drag.width = 720;
			// The narrow layout repositions only pot 2 and buy markers 2 and 5, and a zero drag
			// scale keeps the panel from moving.
			GetComponent<UIDraggablePanel> ().scale = new Vector3 (0,0,0);
		}
	}
	/// <summary>
	/// Returns true at the first open pot with cool-time data whose Garden_Harvest_All shows false
	/// in any of its first four harvest_check entries. Pot i uses Memory.Instance.pot_id[i] but
	/// list slot i-1.
	/// </summary>
	public bool CheckPotAllFlowerGrowComplete(){
		for (var i = 1; i <= 5; i++) {
			if(msystem.SettingLoad (string.Format ("pot{0}_system_open", i)) == "1" && msystem.LoadCoolTime (Memory.Instance.pot_id [i]) != null)
			{
				var chara_check = Pot_System_List[i-1].GetComponent<Garden_Harvest_All>().harvest_check;
				for (var j = 0; j < 4; j++) {
					if(chara_check[j] == false)
					{
						return true;
					}
				}
			}
		}
		return false;
	}
}
