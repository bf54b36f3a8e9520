/*
 * Runs the title-screen nickname window. Typed input is checked in three steps: a format check
 * with NicknameFilter, then the banned-word list "ngwordlist", then the server's nickname-exists
 * endpoint. Only a successful server check stores the name in checkedNickname and sets
 * check_nick_result to 1. It then goes straight into the guest start path. The guest, Facebook and
 * account paths each re-read the input and require it to still equal the checked name. Each path
 * ends by passing a dictionary holding the nickname to title_gamestart.GetNewUUID: the guest path
 * passes 0, Facebook passes 1 and account creation passes 2. The window opens and closes through
 * the PlayMakerFSM events "show_win" and "close_win".
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

using Syderex;
using Syderex.Misc;

public class titl_nickname : MonoBehaviour {
	/// <summary>
	/// Assigned in Start, either by reusing a BannedWordFilter already on this GameObject or by
	/// adding one. Check_NickName depends on it being set.
	/// </summary>
	public Syderex.Misc.BannedWordFilter BannedWordFilterComponent  { get;  protected set;}

	public GameObject inputnickPanel;	// 닉네임 입력 텍스트
	public GameObject CreateSyderexAccount;

	public tk2dBaseSprite Icon_CheckNick;

	private title_gamestart _gamestart;

	string inputnickname;
	/// <summary>
	/// Set only when the server check succeeds, and cleared at the start of every server result.
	/// The start paths compare it with the current input.
	/// </summary>
	string checkedNickname;
	/// <summary>
	/// Format failures, banned-word hits and every non-success server result also set 2. The value
	/// then stays as it is until the next check.
	/// </summary>
	int check_nick_result; // 0: 아직 안함, 1: 가능 2: 사용중


	void Start ()
	{
		BannedWordFilterComponent = gameObject.GetComponent<BannedWordFilter>();
	    if (gameObject.GetComponent<BannedWordFilter>() == null)
	    {	
			BannedWordFilterComponent = gameObject.AddComponent<BannedWordFilter>();		
		}
		// The word list name is set on every Start, whether the component was found or added.
		BannedWordFilterComponent.ReferenceFilename = "ngwordlist";

	   // Requires a GameObject named TitlePanel that carries title_gamestart; every start path
	   // hands its data to this reference.
	   _gamestart = GameObject.Find("TitlePanel").GetComponent<title_gamestart>();
	   GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	public void CloseWin(GameObject btn)
	{
		GameObject titlObject = GameObject.Find("TitlePanel");
		// Only the cancel button hides the client version label and its shadow, and only while
		// they are active. Every button still plays sound 1 and closes the window.
		if (string.Compare(btn.name, "Button_Cancel") == 0)
		{
			if (titlObject != null && 
			    titlObject.GetComponent<title_main>().ClientVersionObj.gameObject.activeSelf == true)
			{
				titlObject.GetComponent<title_main>().ClientVersionObj.gameObject.SetActive(false);
				titlObject.GetComponent<title_main>().ClientVersionObj_Shadow.gameObject.SetActive(false);
			}
		}

		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	public void CloseWin ()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}


	// 단지 체크시 사용한 닉네임 확인용 저장이다.
	public void TypeNickName()
	{
		inputnickname = inputnickPanel.GetComponent<UIInput>().value;
	}	

	string getTypedNickname()
	{
		return inputnickPanel.GetComponent<UIInput>().value;
	}
	

	// 닉네임 확인 창 플레이 하지 않고 끄고 닉네임 입력하도록 화면 돌아 가기. 
	void CancelConfirm()
	{
	}

	// 닉네임 체크
	void Check_NickName()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
				
		TypeNickName();

		// Null or empty input stops here, before any filter or server call, and leaves
		// check_nick_result unchanged.
		if (string.IsNullOrEmpty(inputnickname))
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(336), msystem.TextLoad(3), 0, string.Empty);
		    return;
		}


		// The format check runs first. A failure shows message 412 and skips both the banned-word
		// check and the server check.
		if (NicknameFilter.IsValid(inputnickname))
		{
			Debug.Log("valid nickname");
		}
		else
		{
			Debug.Log("invalid nickname");
			check_nick_result = 2;
			Icon_CheckNick.SetSprite("UI_check_nick_2");
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(412), msystem.TextLoad(3), 0, string.Empty);
			return;
		}

		if (BannedWordFilterComponent.IsContains(inputnickname))
		{
			Debug.Log("invalid banned");
			check_nick_result = 2;
			Icon_CheckNick.SetSprite("UI_check_nick_2");
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(414), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		else
		{
			Debug.Log("valid banned");
		}
		
		// The loading overlay is closed in the success branch, the duplicate branch, or
		// Fail_CheckNickname, which the remaining branch also calls.
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		string url = Memory.Instance.serverUrl + "/ajax_IsExistNick.aspx";
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("nick", WWW.EscapeURL(inputnickname, Encoding.UTF8));

		// The reply is parsed as IsExistNickResponse. A parsed reply goes to
		// Check_NickName_Result, and a failed request goes to Fail_CheckNickname.
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured <IsExistNickResponse> (url, param, Check_NickName_Result, Fail_CheckNickname);
	}

	void Fail_CheckNickname(int result, string message)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
	}
	
	// 닉네임 체크결과
	void Check_NickName_Result(IsExistNickResponse result)
	{
		// Clearing this first means any non-success result leaves a non-empty input unequal to
		// checkedNickname, so the start paths show message 336.
		checkedNickname = string.Empty;
		
		if(result.result == (int)GlobalConsts.ErrorNumber.Success) // 닉네임 입력 가능
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			check_nick_result = 1;
			Icon_CheckNick.SetSprite("UI_check_nick_1");
			checkedNickname = inputnickname;
			// A successful check goes straight into the guest path. Because the input still equals
			// checkedNickname there, the guest confirmation opens.
			this.Start_Guest();
		}else if(result.result == (int)GlobalConsts.ErrorNumber.Duplicated_Nick_Name) // 닉네임 이미 존재
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			check_nick_result = 2;
			Icon_CheckNick.SetSprite("UI_check_nick_2");

			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(173), msystem.TextLoad(3), 0, string.Empty);
		}
		else
		{
			// Any other result code is handled like a request failure and shows the same message
			// 38.
			check_nick_result = 2;
			Icon_CheckNick.SetSprite("UI_check_nick_2");
			this.Fail_CheckNickname(0, "error");
		}		
	}

	// 페이스북 로그인 절차
	// 1단계: 이미 계정이 있는 사람은 그냥 계정 찾음
	// 2단계계정이 없는 사람은 UUID를 먼저 받아옴
	// 2 - 2 UUID를 받아온 사람은 그 받아온 UUID로 로그인 절차 밟아서 다시 로그인 유저로 넘어감
	void Start_Facebook()		// 타이틀 닉네임 체크 버튼
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);

		// 페이스북으로그인 하고온 다음 해줘야함..
		script_bridge_Facebook.m_eventhandler_LoginSuccessed = delegate(string arg_Result)
		{
			string[] result = arg_Result.Split('?');

			Dictionary<string, string> info = new Dictionary<string, string>();

			info.Add("nick", inputnickname);
			info.Add("fb_email", result[1]);
			info.Add("fb_token", result[2]);
			_gamestart.GetNewUUID(1, info);
		};
		

		script_bridge_Facebook.m_eventhandler_LoginFailed = delegate(string arg_Result) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(181), msystem.TextLoad(3), 0, string.Empty);
		};
		script_bridge_Facebook.m_eventhandler_Logout = delegate(string arg_Result) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(182), msystem.TextLoad(3), 0, string.Empty);
		};

		TypeNickName();

		// The checks run in order: the input must equal the last checked name, the check must have
		// succeeded, and the name must be non-empty. For example, checking "abc" and then typing
		// "abcd" fails the first test and shows message 336.
		if(checkedNickname != inputnickname)
		{
			Icon_CheckNick.SetSprite("UI_check_nick_2");
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(336), msystem.TextLoad(3), 0, string.Empty);
		
		}else
		{
			if(check_nick_result != 1)
			{
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(337), msystem.TextLoad(3), 0, string.Empty);
			}else
			{
				if(!string.IsNullOrEmpty(inputnickname))
				{
					GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
					// The confirm dialog gets this GameObject plus the names ConfirmStartFB and
					// CancelConfirm as strings, and these match methods on this class.
					GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(332), msystem.TextLoad(3), this.gameObject, "ConfirmStartFB", "CancelConfirm", true);
				}else
				{
					GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(336), msystem.TextLoad(3), 0, string.Empty);
				}
			}
		}
	}

	void Start_Syderex()	// 타이틀 닉네임 체크 버튼
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);

		TypeNickName();

		if(checkedNickname != inputnickname)
		{
			Icon_CheckNick.SetSprite("UI_check_nick_2");
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(336), msystem.TextLoad(3), 0, string.Empty);
		}else
		{
			if(check_nick_result != 1)
			{
				Icon_CheckNick.SetSprite("UI_check_nick_2");
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(337),msystem.TextLoad(3), 0, string.Empty);
			}else
			{
				if(!string.IsNullOrEmpty(inputnickname))
				{
					GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
					// The account path confirms into ConfirmStartOWL, which opens account creation
					// instead of starting a login.
					GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(333), msystem.TextLoad(3), gameObject, "ConfirmStartOWL", "CancelConfirm", true);
				}else
				{
					GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(336), msystem.TextLoad(3), 0, string.Empty);
				}
			}
		}
	}
	


	void Start_Guest()		// 타이틀 닉네임 체크 버튼
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		TypeNickName();

		if(checkedNickname != inputnickname)
		{
			Icon_CheckNick.SetSprite("UI_check_nick_2");
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(336), msystem.TextLoad(3), 0, string.Empty);
		}else
		{
			if(check_nick_result != 1)
			{
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(337), msystem.TextLoad(3), 0, string.Empty);
			}else
			{
				if(!string.IsNullOrEmpty(inputnickname))
				{
					GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
					GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(334), msystem.TextLoad(3), this.gameObject, "ConfirmStartGuest", "CancelConfirm", true);
				}else
				{
					GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(336), msystem.TextLoad(3), 0, string.Empty);
				}
			}
		}
	}
	
	void ConfirmStartGuest()
    {
		Dictionary<string, string> set_userdb = new Dictionary<string, string>();

		set_userdb.Add("nick", inputnickname);
		// Only the nickname is sent, and the window closes right after the hand-off.
		_gamestart.GetNewUUID(0, set_userdb);
		this.CloseWin();
	}

	// 페북 연결 확인
	void ConfirmStartFB()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		// The success handler in Start_Facebook and the success branch of ResultFacebook never
		// close this loading overlay. Only the failure and logout outcomes close it.
		script_bridge_Facebook.Login();
	}

	//페이스북 접속 결과
	void ResultFacebook(string result)
	{
		if(result == "LoginFailed")
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(181), msystem.TextLoad(3), 0, string.Empty);
		}else if(result == "Logout")
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(182), msystem.TextLoad(3), 0, string.Empty);
		}else
		{
			// This parses the string the same way as the success handler in Start_Facebook. Unlike
			// those handlers, every outcome here also closes the window afterward.
			string[] resultstr =  result.Split('?');

			Dictionary<string, string> info = new Dictionary<string, string>();

			info.Add("nick", inputnickname);
			info.Add("fb_email", resultstr[1]);
			info.Add("fb_token", resultstr[2]);
			_gamestart.GetNewUUID(1, info);
		}
		
		CloseWin();
	}

	
	// 일반 계정 확인
	void ConfirmStartOWL()
	{
		// A new instance of the prefab is created at the origin each time the account path is
		// confirmed.
		GameObject stage =  Instantiate(CreateSyderexAccount, new Vector3(0, 0, 0), Quaternion.identity)  as GameObject;
		stage.GetComponent<Account_CreateAccount>().ShowWindow(this.gameObject);
	}	

	void SetNewAccountInfo(Dictionary<string, string> set_userdb)
	{
		// The nickname is added to the caller's dictionary in place. Dictionary.Add throws
		// ArgumentException if that dictionary already holds a "nick" key.
		set_userdb.Add("nick", inputnickname);
		_gamestart.GetNewUUID(2, set_userdb);
		this.CloseWin();
	}
}
