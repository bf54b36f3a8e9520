/*
 * Fills the two labels, plays an open sound and drives the window through its PlayMaker FSM. On
 * close it runs the action chosen by set_type, then releases MessageBoxBroker if the window came
 * from it.
 */
using UnityEngine;

public class alertWin : MonoBehaviour {
	public SysFontText Label_Content;
	public SysFontText Label_Btn;

	private int    set_type;
	private string set_link;
	private bool   from_broker;

	//	Alert : through MessageBoxBroker
	public void ShowWin ( string caption, string btn_str, int type, string link ) {
		from_broker = true;
		// Alert and MsgBox differ only in the sound they play, 9 and 7.
		Show( caption, btn_str, type, link, 9 );
	}

	//	MsgBox : through MessageBoxBroker
	public void ShowMsg ( string caption, string btn_str, int type, string link ) {
		from_broker = true;
		Show( caption, btn_str, type, link, 7 );
	}

	//	ViewMsg, TextBox
	public void ShowText ( string caption, string btn_str, int type, string link ) {
		Show( caption, btn_str, type, link, 9 );
	}

	private void Show ( string caption, string btn_str, int type, string link, int se_id ) {
		GameObject.Find ("soundControl").GetComponent<System_Sound>().PlaySE_ID(se_id);

		set_type	= type;
		set_link	= link;

		Label_Content.Text	= caption;
		Label_Btn.Text		= btn_str;
		this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	//	button : 0 close, 1 load scene, 2 open url, 3 go to menu, 4 quit
	public void CloseWin () {
		GameObject.Find ("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		// The window closes before the action runs, so a scene load or quit starts from a closed
		// window.
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");

		switch ( set_type ) {
		case 1:
			Application.LoadLevelAsync( set_link );
			break;
		case 2:
			Application.OpenURL( set_link );
			break;
		case 3:
			GameObject.Find ("sceneControl").GetComponent<sceneControl>().CloseAllWin();
			GameObject.Find ("main_bottom").GetComponent<Menu_Bottom>().ShowMainMenu( set_link, true );
			break;
		case 4:
			Application.Quit();
			break;
		}

		// The broker only shows its next queued window after this call, so a brokered window that
		// never reaches CloseWin holds up the ones after it.
		if ( from_broker ) {
			MessageBoxBroker.GetInstance().SetMessageBoxClosed();
		}
	}

	private void ResetBackbutton(){
		Memory.Instance.BackButton	= false;
	}
}
