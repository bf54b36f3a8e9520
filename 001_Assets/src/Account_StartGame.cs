/*
 * Drives a login-choice window. ShowWindow registers the Facebook result callbacks, remembers the
 * calling object and opens the window through its PlayMaker state machine. Each Start_ method
 * hides the window and asks Main_Control for a confirmation. That confirmation calls back by
 * method name into a Confirm method, or into CancelLogin, which reopens the window. A successful
 * Facebook result is split on '?' and its second and third fields go to
 * title_gamestart.LoadDataFacebook. A failure or logout shows an alert instead, and a guest start
 * is forwarded to the stored object.
 */
using UnityEngine;

public class Account_StartGame : MonoBehaviour {
	GameObject get_target_obj;

	public void ShowWindow(GameObject a_target) {
		script_bridge_Facebook.m_eventhandler_LoginSuccessed = (arg_Result)=>{
			// The result must have at least three '?'-separated fields, and index 0 is ignored:
			// "x?a?b" passes a and b, while fewer fields throws.
			string[] get_res = arg_Result.Split('?');
			GameObject.Find("TitlePanel").GetComponent<title_gamestart>().LoadDataFacebook(get_res[1],get_res[2],1,null);

			CloseWin();
		};

		script_bridge_Facebook.m_eventhandler_LoginFailed = (arg_Result)=>{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(181), msystem.TextLoad(3), 0);

			CloseWin();
		};

		script_bridge_Facebook.m_eventhandler_Logout = (arg_Result)=>{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(182), msystem.TextLoad(3), 0);

			CloseWin();
		};

		// ConfirmStartGuest sends Start_Guest to this object, so ShowWindow must run before a
		// guest confirmation.
		get_target_obj = a_target;

		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void CloseWin(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	void CancelLogin(){
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void Start_Facebook(){
		GetComponent<PlayMakerFSM>().Fsm.Event("hide_win");
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		// The dialog calls back on this object by name: ConfirmStartFB on accept and CancelLogin
		// on cancel, which shows the hidden window again.
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(332), msystem.TextLoad(3), gameObject, "ConfirmStartFB", "CancelLogin", true);
	}

	void Start_Syderex(){
		GetComponent<PlayMakerFSM>().Fsm.Event("hide_win");
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(333), msystem.TextLoad(3), gameObject, "ConfirmStartOWL", "CancelLogin", true);
	}

	void Start_Guest(){
		GetComponent<PlayMakerFSM>().Fsm.Event("hide_win");
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(334), msystem.TextLoad(3), gameObject, "ConfirmStartGuest", "CancelLogin", true);
	}

	void ConfirmStartFB(){
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		script_bridge_Facebook.Login();
	}

	/// <summary>
	/// Handles the same three outcomes as the callbacks set in ShowWindow, but from a single result
	/// string.
	/// </summary>
	void ResultFacebook(string result){
		if(result == "LoginFailed"){
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(181), msystem.TextLoad(3), 0);

			CloseWin();
		}else if(result == "Logout"){
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(182), msystem.TextLoad(3), 0);

			CloseWin();
		}else{
			string[] get_res = result.Split('?');
			GameObject.Find("TitlePanel").GetComponent<title_gamestart>().LoadDataFacebook(get_res[1],get_res[2],1,null);

			CloseWin();
		}


	}

	void Facebook_Logout(){
		script_bridge_Facebook.Logout();
	}

	void ConfirmStartOWL(){
	}

	void ConfirmStartGuest(){
		get_target_obj.SendMessage("Start_Guest",SendMessageOptions.DontRequireReceiver);
		CloseWin();
	}

}
