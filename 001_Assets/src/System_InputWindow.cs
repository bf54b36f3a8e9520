/*
 * A modal text-input dialog. ShowInputWin stores the target and handler names, fills the labels,
 * hides the confirm button and opens the window through the PlayMaker FSM. TypeValue shows the
 * button only while the field has text. Confirm sends the current string to the target, while
 * CloseWin sends the cancel message with no argument.
 */
using UnityEngine;

public class System_InputWindow : MonoBehaviour {
	public UIInput 		inputPanel;
	public SysFontText	Label_Title;
	public SysFontText	Label_Content;
	public SysFontText	Label_Btn;

	
	private string		inputvalue;
	
	
	private GameObject    GetSendObject;
	private string        m_confirm;
	private string        m_cancel;

	public void ShowInputWin ( string title, string caption, string btn_str, GameObject send_obj, string m_name_confirm, string m_name_cancel) {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		GetSendObject		= send_obj;
		m_confirm			= m_name_confirm;
		m_cancel			= m_name_cancel;
		
		Label_Title.Text			= title;
		Label_Content.Text			= caption;
		Label_Btn.Text				= btn_str;
		Label_Btn.transform.parent.gameObject.SetActive(false);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	/// <summary>
	/// The field is copied first so the length check sees the latest text; an empty value hides the
	/// confirm button again.
	/// </summary>
	public void TypeValue () {
		SetValue();
		if ( inputvalue.Length > 0) {
			Label_Btn.transform.parent.gameObject.SetActive(true);
		}else {
			Label_Btn.transform.parent.gameObject.SetActive(false);
		}
	}
	
	private void SetValue () {
		inputvalue = inputPanel.value;
	}
	
	public void Confirm () {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
		// The field is read again so the string sent is the current one, even if TypeValue has not
		// run since the last edit.
		SetValue();
		if ( m_confirm != null ) {
			GetSendObject.SendMessage(m_confirm,inputvalue, SendMessageOptions.DontRequireReceiver);
		}else {
			Destroy(this);		
		}
	}
	public void CloseWin () {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
		if ( m_cancel != null ) {
			GetSendObject.SendMessage(m_cancel, SendMessageOptions.DontRequireReceiver);
		}else {
			Destroy(this);		
		}
	}
	
	private void ResetBackbutton(){
		Memory.Instance.BackButton	= false;
	}	
}
