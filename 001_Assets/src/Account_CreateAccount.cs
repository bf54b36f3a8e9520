/*
 * Collects the fields of the account-creation form, checks them in a fixed order and stops at the
 * first failure with an alert, then asks for confirmation. On confirmation it either posts the
 * data to the server's register page or, when New_Start is set, hands the same header dictionary
 * to the object given to ShowWindow. RegistAccount re-reads every input through the TypeInput
 * methods before checking, so it uses what is currently typed even if no input event fired.
 * Showing and closing go through "show_win"/"close_win" events on the PlayMakerFSM on this object.
 * A successful server reply stores the user id and account type 2 in Memory.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Syderex.Misc;


public class Account_CreateAccount : MonoBehaviour {
	
	/// <summary>
	/// When true, CreateUserData sends no request and forwards the headers to title_NewGame
	/// instead, so ShowWindow must have been given a target.
	/// </summary>
	public bool New_Start;
	private GameObject title_NewGame;
	
	public UIInput input_userid;
	public UIInput input_resetpw1;
	public UIInput input_resetpw2;
	public UIInput input_question;
	public UIInput input_answer;
	public UIInput input_answer2;
	
	private string get_userid;
	private string get_reserpw1;
	private string get_reserpw2;
	private string get_question;
	private string get_answer;
	private string get_answer2;
	private EmailAddressFilter emailAddressFilterComponent;
	
	/// <summary>
	/// a_target is kept as the SendMessage receiver for the New_Start path; the server path never
	/// reads it.
	/// </summary>
	public void ShowWindow(GameObject a_target = null){
		title_NewGame = a_target;
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	
	/// <summary>
	/// Unlike ForceClose, this reopens the migration notice window when migration is needed, rather
	/// than launching the store.
	/// </summary>
	void CloseWin(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");

		if(NoticeMigration.IsMigrationNeeded())
		{
			NoticeMigration.CreateWindow(null);
		}
	}
	
	void ForceClose(){
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");

		if(NoticeMigration.IsMigrationNeeded())
	 	{
	 		NoticeMigration.LaunchStore();
	 		
	 	}
	}
	
	void ResetBackbutton(){
		Memory.Instance.BackButton = false;
	}
	
	public void TypeInputUserID(){
		get_userid = input_userid.GetComponent<UIInput>().value;
	}
	
	public void TypeInputResetPass1(){
		get_reserpw1 = input_resetpw1.GetComponent<UIInput>().value;
	}

	public void TypeInputResetPass2(){
		get_reserpw2 = input_resetpw2.GetComponent<UIInput>().value;
	}

	public void TypeInputQuestion(){
		get_question = input_question.GetComponent<UIInput>().value;
	}

	public void TypeInputAnswer(){
		get_answer = input_answer.GetComponent<UIInput>().value;
	}

	public void TypeInputAnswer2(){
		get_answer2 = input_answer2.GetComponent<UIInput>().value;
	}





	/// <summary>
	/// Check order matters because each failure returns at once: id, email format, password
	/// present, length of at least 4, allowed characters, match, question, answer, answer match.
	/// For example, "abc" fails the length test with the same message as an empty password.
	/// </summary>
	void RegistAccount(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		TypeInputUserID();
		TypeInputResetPass1();
		TypeInputResetPass2();
		TypeInputQuestion();
		TypeInputAnswer();
		TypeInputAnswer2();
		
		if(string.IsNullOrEmpty(get_userid)){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(193), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		
		// Reuses an EmailAddressFilter already on this object and adds one only the first time, so
		// repeated taps don't stack components.
		emailAddressFilterComponent = base.gameObject.GetComponent<EmailAddressFilter>();
		if(emailAddressFilterComponent == null) {
			emailAddressFilterComponent = base.gameObject.AddComponent<EmailAddressFilter>();
		}
		
		if(!emailAddressFilterComponent.IsValid(get_userid)) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(416), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		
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
		if(string.IsNullOrEmpty(get_question)){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(209), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		if(string.IsNullOrEmpty(get_answer)){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(258), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		if(get_answer != get_answer2){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(324), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		// The prompt shows the id and question but only the lengths of the password and answer, so
		// "abcd" appears as 4. The Yes/No handlers are passed as method-name strings, so renaming
		// those methods breaks the dialog.
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(
			string.Format(msystem.TextLoad(327), get_userid, get_reserpw1.Length, get_question, get_answer.Length) ,
			msystem.TextLoad(3), gameObject, 
			"CreateUserDataYes" , "CreateUserDataNo",
			true, 0, null);
	}
	
	
	
	/// <summary>
	/// The loading overlay is closed by CreateAccount when the server replies.
	/// </summary>
	void CreateUserDataYes(){
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		CreateUserData();
	}



	void CreateUserDataNo(){

	}
	
	/// <summary>
	/// Password and answer go through GetEncPassword, while the question is only URL-escaped, so it
	/// travels readable.
	/// </summary>
	void CreateUserData(){
		
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("id", get_userid);
		headers.Add("type", "2");
		headers.Add("uuid", Memory.Instance.uuid);
		headers.Add("user_key", Memory.Instance.userkey);
		headers.Add("Password", scr_PasswordEnc.GetEncPassword(get_reserpw1) );
		headers.Add("Question", WWW.EscapeURL(get_question) );
		headers.Add("Answer", scr_PasswordEnc.GetEncPassword(get_answer) );
		if(!New_Start){
			string url = Memory.Instance.serverUrl +"/ajax_RegistAccount.aspx";
			// CreateAccount receives the result code and message when the request finishes.
			UnDisposableObjectsManager.m_HttpRequester.Request_None_Data(url, headers,CreateAccount);
		}else{
			title_NewGame.SendMessage("SetNewAccountInfo", headers, SendMessageOptions.DontRequireReceiver);
			ForceClose();
		}
	}
	
		
	/// <summary>
	/// Only a Success result stores the id and closes the window. Code 500 and any other code each
	/// give their own alert and leave the form open for another try.
	/// </summary>
	void CreateAccount(int result, string message){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		
		if(result == (int)GlobalConsts.ErrorNumber.Success){
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(212), msystem.TextLoad(3), 0, string.Empty);
			Memory.Instance.userid = get_userid;
			Memory.Instance.Account = 2;

			if(!NoticeMigration.IsMigrationNeeded())
			{
				// The menu is reopened only when no migration is pending; ForceClose below then
				// launches the store in the other case.
				GameObject.Find("Menu_Panel(Clone)").GetComponent<Menu_Panel>().ShowMenu();
			}

			ForceClose();
		}else if(result == 500){
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(210), msystem.TextLoad(3), 0, string.Empty);
		}else{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(211), msystem.TextLoad(3), 0, string.Empty);
		}
	}
}
