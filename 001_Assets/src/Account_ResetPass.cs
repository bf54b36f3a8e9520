/*
 * Runs a three-step password-recovery window plus a separate email-and-password login form. Each
 * step change turns one of Step_1_Login, Step_2_Answer and Step_3_Reset on and the other two off.
 * ChangePass fetches the security question for the entered id. A correct answer returns a value
 * kept in get_temp_uuid, which ChangePassword then sends with the new password. So the steps only
 * work in order, and get_userid from step 1 is reused in every later request. Every request shows
 * the loading overlay first, and its completion handler or Fail_Connect closes it.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex.Misc;


public class Account_ResetPass : MonoBehaviour {

	public GameObject Step_1_Login;
	public GameObject Step_2_Answer;
	public GameObject Step_3_Reset;
	
	public UIInput input_userid;
	public UIInput input_userpw;
	public UIInput input_answer;
	public UIInput input_resetpw1;
	public UIInput input_resetpw2;
	
	public SysFontText label_question;
	
	private string get_userid;
	private string get_userpw;
	private string get_answer;
	private string get_reserpw1;
	private string get_reserpw2;
	private string get_temp_uuid;
	private EmailAddressFilter emailAddressFilterComponent;

	/// <summary>
	/// Always restarts at step 1, whatever step was showing before.
	/// </summary>
	public void ShowWindow(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		Step_1_Login.SetActive(true);
		Step_2_Answer.SetActive(false);
		Step_3_Reset.SetActive(false);
	}


	/// <summary>
	/// Destroys the whole window object instead of sending an FSM event, so this panel is not
	/// reused after closing.
	/// </summary>
	void CloseWin(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		Destroy(this.gameObject);
	}
	
	public void TypeInputUserID(){
		get_userid = input_userid.GetComponent<UIInput>().value;
	}

	public void TypeInputUserPass(){
		get_userpw = input_userpw.GetComponent<UIInput>().value;
	}

	public void TypeInputAnswer(){
		get_answer = input_answer.GetComponent<UIInput>().value;
	}

	public void TypeInputResetPass1(){
		get_reserpw1 = input_resetpw1.GetComponent<UIInput>().value;
	}

	public void TypeInputResetPass2(){
		get_reserpw2 = input_resetpw2.GetComponent<UIInput>().value;
	}




	/// <summary>
	/// This path only requires an id of at least 4 characters, with no email check, unlike
	/// LoginSyderex. For example, "abc" is rejected here.
	/// </summary>
	void ChangePass(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		TypeInputUserID();
		if(string.IsNullOrEmpty(get_userid)){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(17), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		if(get_userid.Length < 4){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(192), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		GetQuestion();
	}
	

	void GetQuestion(){
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		LoadDataUserQuestion();
	}
	
	void LoadDataUserQuestion(){
		string url = Memory.Instance.serverUrl +"/ajax_GetQuestion.aspx";
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("id", get_userid);
		headers.Add("type", "2");
		// The same Fail_Connect serves as the failure callback for all three requests.
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<SimpleResult>(url, headers, GetQuestion_Complete,Fail_Connect);
	}

	/// <summary>
	/// Both arguments are ignored; every failure shows the same alert and leaves the current step
	/// visible.
	/// </summary>
	void Fail_Connect(int result, string msg){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
	}

	/// <summary>
	/// A failed lookup keeps step 1 showing. Success moves to step 2 and shows the returned text as
	/// the question.
	/// </summary>
	void GetQuestion_Complete(SimpleResult result){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		if(!result.is_success){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(191), msystem.TextLoad(3), 0, string.Empty);
		}else{
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
			Step_1_Login.SetActive(false);
			Step_2_Answer.SetActive(true);
			Step_3_Reset.SetActive(false);

			label_question.Text = result.result_text;
		}
	}

	/// <summary>
	/// Uses the same id and password rules as account creation, then hands the credentials to the
	/// title panel with type 2 and this object. A "TitlePanel" object must therefore exist.
	/// </summary>
	void LoginSyderex(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		TypeInputUserID();
		TypeInputUserPass();
		
		if(string.IsNullOrEmpty(get_userid)){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(193), msystem.TextLoad(3), 0, string.Empty);
			return;
		}		
		
		emailAddressFilterComponent = base.gameObject.GetComponent<EmailAddressFilter>();
		if(emailAddressFilterComponent == null) {
			emailAddressFilterComponent = base.gameObject.AddComponent<EmailAddressFilter>();
		}
		
		if(!emailAddressFilterComponent.IsValid(get_userid)) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(416), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		
		if(string.IsNullOrEmpty(get_userpw)){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(194), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		if(get_userpw.Length < 4){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(194), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		if(!msystem.IsEnableString(get_userpw, "!@#$%^&*")){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(195), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		
		GameObject.Find("TitlePanel").GetComponent<title_gamestart>().LoadDataFacebook(get_userid, get_userpw, 2, gameObject);
	}


	/// <summary>
	/// Only checks that the answer is non-empty; correctness is decided by the server.
	/// </summary>
	void ConfirmAnswer(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		TypeInputAnswer();
		if(string.IsNullOrEmpty(get_answer)){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(194), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		IsCorrectAnswer();
	}
	
	void IsCorrectAnswer(){
		string url = Memory.Instance.serverUrl +"/ajax_IsItCorrectAnswer.aspx";
		
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("id", get_userid);
		headers.Add("type", "2");
		// The answer is encoded with the same GetEncPassword used when the account's answer was
		// registered.
		headers.Add("Answer", scr_PasswordEnc.GetEncPassword(get_answer) );
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<SimpleResult>(url, headers, CheckAnswer_Complete,Fail_Connect);
	}
	
	void CheckAnswer_Complete(SimpleResult result){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		if(!result.is_success){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(213), msystem.TextLoad(3), 0, string.Empty);
		}else{
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);

			// ChangePassword later sends this value as the uuid header, so step 3 depends on this
			// reply.
			get_temp_uuid = result.result_text;

			Step_1_Login.SetActive(false);
			Step_2_Answer.SetActive(false);
			Step_3_Reset.SetActive(true);

		}
	}

	/// <summary>
	/// Applies the registration password rules: present, at least 4 characters, passing
	/// IsEnableString with the listed symbols, and both entries equal.
	/// </summary>
	void ResetPassword(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		TypeInputResetPass1();
		TypeInputResetPass2();
		if(string.IsNullOrEmpty(get_reserpw1)){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(194), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		if(get_reserpw1.Length < 4){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(194), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		if(!msystem.IsEnableString(get_reserpw1, "!@#$%^&*")){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(195), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		if(get_reserpw1 != get_reserpw2){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(208), msystem.TextLoad(3), 0, string.Empty);
			return;
		}


		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		ChangePassword();
	}

	void ChangePassword(){

		string url = Memory.Instance.serverUrl +"/ajax_ChangePassword.aspx";
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("id", get_userid);
		headers.Add("type", "2");
		headers.Add("uuid", get_temp_uuid);
		headers.Add("Password", scr_PasswordEnc.GetEncPassword(get_reserpw1) );
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<SimpleResult>(url, headers, ResetPass_Complete,Fail_Connect);
	}

	/// <summary>
	/// A rejected change reuses Fail_Connect's alert, and the window stays on step 3.
	/// </summary>
	void ResetPass_Complete(SimpleResult result){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		if(result.is_success){
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox( msystem.TextLoad(214),  msystem.TextLoad(3), 0, string.Empty);
			CloseWin();

		}else{
			Fail_Connect(0, "error");
		}
	}
}
