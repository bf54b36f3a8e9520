/*
 * Start builds the staff credits from "db_staff" rows whose "get" is 1. Each row becomes
 * "[color]text[-]" plus a newline, and a row whose text is "-" becomes a blank line. The text is
 * put into the label, the BoxCollider is sized to the label's height, and the window opens.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex;

public class Menu_Staff : MonoBehaviour {
	public GameObject Object_Text;
	
	// Use this for initialization
	void Start () {
		
		//	asset
		Dictionary<int, Dictionary<string, string>> staffAsset = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData ("db_staff", "get", "1");
		string setList = null;
		for(int i = 0; i < staffAsset.Count; i++) {
			if(staffAsset[i]["text"] == "-"){
				setList += System.Environment.NewLine;
			}else {
				setList += string.Format("[{0}]{1}[-]{2}", staffAsset[i]["color"], staffAsset[i]["text"], System.Environment.NewLine);
			}
		}
		
		UILabel Object_Label = Object_Text.GetComponent<UILabel>();
		Object_Label.text = setList;
		int x = 600;
		int y = Object_Label.height;
		
		BoxCollider collider = Object_Text.GetComponent<BoxCollider>();
		collider.size = new Vector3(x, y, 1);
		// Integer division: a height of 801 gives a center of -400, so the box extends downward
		// from the label's top.
		collider.center = new Vector3(0, (y/2)*-1, 0);
		
        GetComponent<PlayMakerFSM>().Fsm.Event ("show_win");
	}
	
    void CloseWin() {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);
        GetComponent<PlayMakerFSM>().Fsm.Event ("close_win");
    }
}
