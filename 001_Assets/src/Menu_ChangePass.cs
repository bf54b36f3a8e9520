/*
 * Runs a password-reset window whose showing and hiding are driven by PlayMaker FSM events. The
 * user first submits a security answer, which is encrypted and checked by the server. Only a
 * successful reply sets check_answer, which unlocks the reset step. That step checks the two
 * new-password inputs locally, asks for confirmation through Main_Control, and on confirm posts
 * the encrypted new password. Success shows a message and closes the window, and both requests
 * share one failure handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_ChangePass : MonoBehaviour {
	public tk2dBaseSprite Icon_Check;
	public SysFontText Question_Text;
	public UIInput input_answer;
	public UIInput input_resetpw1;
	public UIInput input_resetpw2;
	
	string get_answer;
	string get_reserpw1;
	string get_reserpw2;
	
	/// <summary>
	/// Cleared by ShowWindow and by a rejected answer, and set only by a successful answer check;
	/// ResetPassword shows alert 340 instead of continuing while it is false.
	/// </summary>
	bool check_answer;
	
	public void ShowWindow(string a_questring){
		Question_Text.Text = a_questring;
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
		// Cleared on each showing, so an answer verified during an earlier showing does not unlock
		// the reset step.
		check_answer = false;
	}
	
	void CloseWin() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	//-------인풋 텍스트----------
	public void TypeInputAnswer() {
		get_answer = input_answer.GetComponent<UIInput>().value;
	}
	
	public void TypeInputResetPass1() {
		get_reserpw1 = input_resetpw1.GetComponent<UIInput>().value;
	}
	
	public void TypeInputResetPass2() {
		get_reserpw2 = input_resetpw2.GetComponent<UIInput>().value;
	}
	
	/// <summary>
	/// Shared failure callback for both requests, also called when the server rejects the change;
	/// result and msg are ignored and one fixed alert is shown.
	/// </summary>
	void Fail_Connect(int result, string msg){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
	}

	void Check_Answer(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		// Reads the field here, so the check uses the current text even if no input event updated
		// get_answer.
		TypeInputAnswer();
		
		if(string.IsNullOrEmpty(get_answer)){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(194), msystem.TextLoad(3), 0, string.Empty);
		}else{
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			IsCorrectAnswer();
		}
	}
	
	void IsCorrectAnswer(){
		var url = Memory.Instance.serverUrl + "/ajax_IsItCorrectAnswer.aspx";
		var param = new Dictionary<string, string>() { 
			{"id"    , Memory.Instance.userid},
			{"type"  , "2"},
			{"Answer", scr_PasswordEnc.GetEncPassword(get_answer)}
		};

		// The loading indicator opened by Check_Answer is closed by whichever of the two callbacks
		// runs.
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<SimpleResult>(url, param, CheckAnswer_Complete, Fail_Connect);
	}
	
	void CheckAnswer_Complete(SimpleResult result) {
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		
		if(result.is_success == false){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(213), msystem.TextLoad(3), 0, string.Empty);
			check_answer = false;
			Icon_Check.SetSprite("UI_check_nick_2");
		} else{
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
			check_answer = true;
			Icon_Check.SetSprite("UI_check_nick_1");
		}
	}
	
	void ResetPassword(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		
		if(check_answer){
			TypeInputResetPass1();
			TypeInputResetPass2();
			
			if(string.IsNullOrEmpty(get_reserpw1)){
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(194), msystem.TextLoad(3), 0, string.Empty);
				return;
			}
						
			// Runs after the empty check and shows the same alert, so "abc" (length 3) and "" get
			// the same message, while "abcd" passes on.
			if(get_reserpw1.Length < 4){
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(194), msystem.TextLoad(3), 0, string.Empty);
				return;
			}
			
			// A false result from msystem.IsEnableString, given these special characters, stops
			// the reset with alert 195.
			if(!msystem.IsEnableString(get_reserpw1, "!@#$%^&*")){
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(195), msystem.TextLoad(3), 0, string.Empty);
				return;
			}
			
			// Only reached when the first entry has passed every check above, so a mismatch is
			// reported only for an otherwise acceptable password.
			if(get_reserpw1 != get_reserpw2){
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(208), msystem.TextLoad(3), 0, string.Empty);
				return;
			}
				
			// The confirmation text is filled with the user id and the new password's length, not
			// the password itself.
			string all_text = string.Format(msystem.TextLoad(344), Memory.Instance.userid, get_reserpw1.Length);
			
			// Main_Control calls back by method name on this object, so ConfirmPassword and
			// CancelPassword must keep these names.
			GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(all_text, msystem.TextLoad(3), this.gameObject,"ConfirmPassword","CancelPassword");
		}else{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(340), msystem.TextLoad(3), 0, string.Empty);
		}
	}
	
	void CancelPassword(){
	}
	
	void ConfirmPassword(){
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		ChangePassword();
	}
	
	//패스워드 변경
	void ChangePassword() {
		var url = Memory.Instance.serverUrl + "/ajax_ChangePassword.aspx";
		var param = new Dictionary<string, string>() { 
			{"id"        , Memory.Instance.userid},
			{"type"      , "2"},
			{"uuid"      , Memory.Instance.uuid},
			{"Password"  , scr_PasswordEnc.GetEncPassword(get_reserpw1)}
		};

		// Sends get_reserpw1 as it was read in ResetPassword; the input fields are not read again
		// after confirmation.
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<SimpleResult>(url, param, ResetPass_Complete, Fail_Connect);
	}
	
	void ResetPass_Complete(SimpleResult result) {
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		if (result.is_success) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(341), msystem.TextLoad(3), 0, string.Empty);
			CloseWin();
		}
		else{
			// A rejected change shows the same alert as a failed connection.
			Fail_Connect(0,"error");
		}
	}
}
