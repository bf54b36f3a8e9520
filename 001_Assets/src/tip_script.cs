/*
 * Shows rotating tips from the db_tip table filtered by Tip_Type, and drives a PlayMaker FSM that
 * waits between tips. Type "2" shows a random tip each time. Other types cycle through the tips in
 * order and may play a voice clip.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex;
using Syderex.CodeExtensions;
using OwlDataAssetComponent;

public class tip_script : MonoBehaviour {
	public string Tip_Type;
	private int tip_count = 0;
		
	public AudioClip[] voice_tip = new AudioClip[] {};
	private Dictionary<int, Dictionary<string, string>>  getTip = new Dictionary<int, Dictionary<string, string>>();
	
	// Use this for initialization
	void Start () {
		getTip = OwlDataAssetManager.Instance.FindData("db_tip", "type", Tip_Type);
		// The first wait always comes from the first tip's "time" value, whatever text is shown.
		GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmFloat("wait").Value = getTip[tip_count]["time"].ToSingle();
		
		string tmp_text = string.Empty;
		if (Tip_Type == "2"){	//Random
			// Random.Range with ints excludes the maximum, so the key falls between 0 and Count-1.
			tmp_text = string.Format("[TIP] {0}",getTip[Random.Range(0, getTip.Count)]["tip"]);
		}else{
			tmp_text = OwlDataAssetManager.Instance.GetDataById("db_tip", "tip", "0");
		}		
		// The table marks line breaks with the literal "/n".
		GetComponent<SysFontText>().Text = tmp_text.Replace("/n", System.Environment.NewLine);		
		GetComponent<PlayMakerFSM>().Fsm.Event("next");
	}
	
	public void ShowTip(){
		// Wraps back to the first tip after the last one.
		if (tip_count >= getTip.Count){
			tip_count = 0;
		}
		GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmFloat("wait").Value = getTip[tip_count]["time"].ToSingle();
		
		string tmp_text = string.Empty;
		if (Tip_Type == "2"){	//Random
			tmp_text = string.Format("[TIP] {0}",getTip[Random.Range(0, getTip.Count)]["tip"]);
		}else{
			tmp_text = getTip[tip_count]["tip"];
			if (getTip[tip_count]["voice"] != "-"){
				// "voice" is an index into voice_tip, and "-" means the tip has no clip.
				int voice_id = SoundManager.GetSingleton().PlayClip(voice_tip[getTip[tip_count]["voice"].ToInt()], false, 0);		
		    	SoundManager.GetSingleton().SetVolume(voice_id, Memory.Instance.VolumeSE);
			}
		    // Only sequential mode advances the index, so random mode keeps using tip 0's wait
		    // time.
		    tip_count ++;
		}
		GetComponent<SysFontText>().Text = tmp_text.Replace("/n", System.Environment.NewLine);
		GetComponent<PlayMakerFSM>().Fsm.Event("next");
	}
	
	private void ShowNext(){
		GetComponent<PlayMakerFSM>().Fsm.Event("start_voice");
	}
}
