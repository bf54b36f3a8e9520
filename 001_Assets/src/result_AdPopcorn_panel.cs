/*
 * Handles the results of an ad-offer panel. On close it rechecks mail through Menu_Panel if one
 * exists, and otherwise through Menu_Top. On completion it shows an alert.
 */
using UnityEngine;

public class result_AdPopcorn_panel : MonoBehaviour {
	
	void ResultSendAdPopcornClose(){
		Debug.Log("AdPopcornClose");
		if(GameObject.Find("Menu_Panel(Clone)")){
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			GameObject.Find("Menu_Panel(Clone)").GetComponent<Menu_Panel>().MainCheckMail();
		}else{	    
			GameObject.Find("main_top").gameObject.GetComponent<Menu_Top>().MainCheckMail();
		}
	    
	}
	
	void ResultSendAdPopcornSucc(){
	    Debug.Log("AdPopcornComplete");
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(272), msystem.TextLoad(3), 0);
	    
	}

}
