/*
 * A modal confirm dialog, opened by one of the Show methods and closed by one of the button
 * handlers. Each Show method stores the target object and the handler method names, fills the
 * labels, plays a sound and sends "show_win" to the PlayMaker FSM. Confirm, Confirm2 and CloseWin
 * send "close_win", pass the choice to the target through SendMessage and then tell
 * MessageBoxBroker the box is closed. A Show call must come first, since the handlers read the
 * fields it sets.
 */
using UnityEngine;
using System.Collections.Generic;

public class System_Confirm : MonoBehaviour {
	public GameObject Label_Btn;
	public GameObject Label_Btn2;
	public GameObject Label_Content;
	
	public GameObject btn_Cancel;
	
	public tk2dTextMesh  price_value;
	public tk2dBaseSprite  price_icon;
	
	
	/// <summary>
	/// Price data from ShowMoneyWin: entry 0 picks the icon, entry 1 is the shown amount, and the
	/// whole list is handed to the confirm handlers.
	/// </summary>
	private List<string> 	get_price;

	
	
	/// <summary>
	/// Once true, the confirm handlers send get_price as their argument in place of Args.
	/// </summary>
	private bool 		  	check_money			= false;
	public  object 		  	Args 				{ get; private set; }	
	private GameObject    	GetSendObject;
	private string        	m_confirm;
	private string        	m_confirm2;
	private string        	m_cancel;

	/// <summary>
	/// Passing cancel as false hides the cancel button before the window opens.
	/// </summary>
	public void ShowWin ( string caption, string btn_str, GameObject send_obj, string m_name_confirm, string m_name_cancel, bool cancel = true, object args = null) {
		if( !cancel ){
			btn_Cancel.SetActive(false);
		}
		
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);

		GetSendObject		= send_obj;
		m_confirm			= m_name_confirm;
		m_cancel			= m_name_cancel;
		
		Label_Content.GetComponent<SysFontText>().Text		= caption;
		Label_Btn.GetComponent<SysFontText>().Text			= btn_str;
		
		// This is set on every call, so a null args makes the handlers call the target with no
		// argument.
		Args = args;
		this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	/// <summary>
	/// Works like ShowWin with a different sound, and it does not touch the cancel button.
	/// </summary>
	public void ShowWin2(string caption, string btn_str, GameObject send_obj, string m_name_confirm, string m_name_cancel, object args = null) {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(7);

		GetSendObject		= send_obj;
		m_confirm			= m_name_confirm;
		m_cancel			= m_name_cancel;
		
		Label_Content.GetComponent<SysFontText>().Text		= caption;
		Label_Btn.GetComponent<SysFontText>().Text			= btn_str;
		
		Args = args;
		this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	/// <summary>
	/// The price list needs at least two entries. Args is not assigned here, so a confirm sends the
	/// price list.
	/// </summary>
	public void ShowMoneyWin ( List<string> price, string caption, string btn_str, GameObject send_obj, string m_name_confirm, string m_name_cancel) {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);

		get_price			= price;
		
		price_icon.SetSprite( msystem.GetIconFromPriceType ( get_price[0] ) );
		price_value.text	= get_price[1];
		
		check_money 		= true;
		GetSendObject		= send_obj;
		m_confirm			= m_name_confirm;
		m_cancel			= m_name_cancel;
		
	
		Label_Content.GetComponent<SysFontText>().Text		= caption;
		Label_Btn.GetComponent<SysFontText>().Text			= btn_str;
		
		
		
		this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	/// <summary>
	/// Adds a second confirm button, whose click goes through Confirm2 and m_confirm2. Args is not
	/// assigned.
	/// </summary>
	public void ShowWinTypeTowBtn( string caption, string btn_str1, string btn_str2, GameObject send_obj, string m_name_confirm1, 	 string m_name_confirm2, string m_name_cancel)
	{
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		GetSendObject		= send_obj;
		m_confirm			= m_name_confirm1;
		m_confirm2			= m_name_confirm2;
		m_cancel			= m_name_cancel;
		
		Label_Content.GetComponent<SysFontText>().Text		= caption;
		Label_Btn.GetComponent<SysFontText>().Text			= btn_str1;
		Label_Btn2.GetComponent<SysFontText>().Text			= btn_str2;
		this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	
	/// <summary>
	/// The argument is chosen in this order: get_price for a money window, otherwise Args if it is
	/// set, otherwise none. DontRequireReceiver means a target without that method is ignored
	/// silently.
	/// </summary>
	public void Confirm () {
        GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
		if ( m_confirm != null ) {
		
			if( check_money ) {
					GetSendObject.SendMessage(m_confirm, get_price, SendMessageOptions.DontRequireReceiver);
			}else {
				if( Args != null ) {
					GetSendObject.SendMessage(m_confirm, Args, SendMessageOptions.DontRequireReceiver);				
				}else {
					GetSendObject.SendMessage(m_confirm, SendMessageOptions.DontRequireReceiver);
				}
			}
		
		}else {
			// When no method name is stored, this component destroys itself instead of notifying a
			// target.
			Destroy(this);		
		}
		// This runs on every path, including the Destroy branch.
		MessageBoxBroker.GetInstance().SetMessageBoxClosed();
	}
	
	/// <summary>
	/// Same flow as Confirm but uses m_confirm2, and it never sends Args.
	/// </summary>
	public void Confirm2 () {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
		if ( m_confirm2 != null ) {
			
			if( check_money ) {
				GetSendObject.SendMessage(m_confirm2, get_price, SendMessageOptions.DontRequireReceiver);
			}else {
				GetSendObject.SendMessage(m_confirm2, SendMessageOptions.DontRequireReceiver);
			}
			
		}else {
			Destroy(this);		
		}
		MessageBoxBroker.GetInstance().SetMessageBoxClosed();
		
	}
	public void CloseWin () {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
        
		// Cancel never sends the price list, only Args when it is set.
		if ( m_cancel != null ) {

			if( Args != null ) {
				GetSendObject.SendMessage(m_cancel, Args, SendMessageOptions.DontRequireReceiver);				
			}else {
				GetSendObject.SendMessage(m_cancel, SendMessageOptions.DontRequireReceiver);
			}
			
		}else {
			Destroy(this);		
		}
		MessageBoxBroker.GetInstance().SetMessageBoxClosed();
	}
	

	
	private void ResetBackbutton(){
		Memory.Instance.BackButton	= false;
	}	
}
