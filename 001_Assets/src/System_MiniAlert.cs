/*
 * ShowWin sets the message, plays a sound and opens the alert through the PlayMaker FSM; CloseWin
 * only sends the close event.
 */
using UnityEngine;

public class System_MiniAlert : MonoBehaviour {
	
	public SysFontText		label_text;

	public void ShowWin ( string a_msg )
	{
		label_text.Text 	= a_msg;
		
		GameObject.Find ("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	public void CloseWin () 
	{
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
}
