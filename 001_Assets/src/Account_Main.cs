/*
 * Login-choice window that works in one of two modes, "title" or "menu", set by ShowWindow.
 * ShowWindow installs the Facebook bridge handlers, records the mode, sets the label text and
 * opens the window through the FSM. Each login button hides the window and asks for confirmation.
 * Confirming either starts a Facebook login or opens the reset-password panel (title) or the
 * create-account panel (menu). A successful Facebook result is a '?'-separated string whose second
 * and third fields go to the title or menu handler.
 */
using UnityEngine;


public class Account_Main : MonoBehaviour {

	public GameObject obj_ChangePass_Panel;
	public GameObject obj_CreateAccount_Panel;
	
	public SysFontText label_alert;
	
	/// <summary>
	/// Holds "title" or "menu". Any other value leaves the label unchanged and text_id at 0.
	/// </summary>
	private string get_type;
	
	public void ShowWindow(string a_type){
		// The handlers are assigned with =, replacing any earlier ones. They read get_type when
		// they fire, which is after it is set below.
		script_bridge_Facebook.m_eventhandler_LoginSuccessed = (delegate(string arg_Result) {
			// For "x?a?b", temp_list[1] is "a" and temp_list[2] is "b"; the first field is not
			// used.
			string[] temp_list = arg_Result.Split('?');
			
			if(get_type == "title"){
				GameObject.Find("TitlePanel").GetComponent<title_gamestart>().LoadDataFacebook(temp_list[1], temp_list[2], 1, null);
				ForceClose();
			}else if(get_type == "menu"){
				if(NoticeMigration.IsMigrationNeeded())
				{
					NoticeMigration.LaunchStore();
				}
				else
				{
					GameObject.Find("Menu_Panel(Clone)").GetComponent<Menu_Panel>().RegistFacebook(temp_list[1], temp_list[2]);
					ForceClose();
				}
				
			}
		});

		script_bridge_Facebook.m_eventhandler_LoginFailed = (delegate(string arg_Result) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(181), msystem.TextLoad(3), 0, string.Empty);
			ForceClose();
		});
		script_bridge_Facebook.m_eventhandler_Logout = (delegate(string arg_Result) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(182), msystem.TextLoad(3), 0, string.Empty);
			ForceClose();
		});
		
		get_type = a_type;
		
		if(get_type == "title"){
			label_alert.Text = msystem.TextLoad(178);
		}else if(get_type == "menu"){
			label_alert.Text = msystem.TextLoad(207);
		}
		
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	
	
	void CloseWin(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");

		if(NoticeMigration.IsMigrationNeeded())
		{
			NoticeMigration.CreateWindow(null);
		}
	}
	
	void ResetBackbutton(){
		Memory.Instance.BackButton = false;
	}
	
	
	/// <summary>
	/// Bound as the No callback of both login confirmations, so cancelling brings back the window
	/// the login buttons hid.
	/// </summary>
	void CancelLogin(){
		this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	void Login_Facebook(){
		this.GetComponent<PlayMakerFSM>().Fsm.Event("hide_win");
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		
		int text_id = 0;
		if(get_type == "title"){
			text_id = 180;
		}else if(get_type == "menu"){
			text_id = 206;
		}
		// The callbacks are passed as method-name strings, so ConfirmLoginFB and CancelLogin must
		// keep these names.
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(
			msystem.TextLoad(text_id) ,
			msystem.TextLoad(3), gameObject, 
			"ConfirmLoginFB" , "CancelLogin",
			true, 0, null);
	}


	void ConfirmLoginFB(){
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		script_bridge_Facebook.Login();
	}






	void Login_Syderex(){
		this.GetComponent<PlayMakerFSM>().Fsm.Event("hide_win");
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		int text_id = 0;
		if(get_type == "title"){
			text_id = 179;
		}else if(get_type == "menu"){
			text_id = 205;
		}
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(
			msystem.TextLoad(text_id) ,
			msystem.TextLoad(3), gameObject, 
			"ConfirmLoginOWL" , "CancelLogin",
			true, 0, null);
	}
	

	/// <summary>
	/// The new panel is created at z 80 and stored in Memory.Instance.UI_Layer_2. Its ShowWindow is
	/// called with no target, so Account_CreateAccount must not be in New_Start mode here.
	/// </summary>
	void ConfirmLoginOWL(){
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
		if(get_type == "title"){
			Memory.Instance.UI_Layer_2 = Instantiate(obj_ChangePass_Panel, new Vector3(0f,0f,80f), Quaternion.identity) as GameObject;
			Memory.Instance.UI_Layer_2.GetComponent<Account_ResetPass>().ShowWindow();
		}else if(get_type == "menu"){
			Memory.Instance.UI_Layer_2 = Instantiate(obj_CreateAccount_Panel, new Vector3(0f,0f,80f), Quaternion.identity) as GameObject;
			Memory.Instance.UI_Layer_2.GetComponent<Account_CreateAccount>().ShowWindow();
		}
	}

	/// <summary>
	/// Handles the same outcomes as the delegates, from a plain result string. It closes through
	/// CloseWin, which can also reopen the migration notice.
	/// </summary>
	void ResultFacebook(string result){
		if(result == "LoginFailed"){
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(181), msystem.TextLoad(3), 0, string.Empty);
			CloseWin();
		}else if(result == "Logout"){
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(182), msystem.TextLoad(3), 0, string.Empty);
			CloseWin();
		}else{
			string[] temp_list = result.Split('?');
			if(get_type == "title"){
				GameObject.Find("TitlePanel").GetComponent<title_gamestart>().LoadDataFacebook(temp_list[1], temp_list[2], 1, null);
				CloseWin();
			}else if(get_type == "menu"){
				GameObject.Find("Menu_Panel(Clone)").GetComponent<Menu_Panel>().RegistFacebook(temp_list[1], temp_list[2]);
				CloseWin();
			}
		}
	}

	
	void Facebook_Logout(){
		script_bridge_Facebook.Logout();
	}

	
	
	
	
	/// <summary>
	/// Unlike CloseWin, this does no migration check.
	/// </summary>
	void ForceClose(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
}
