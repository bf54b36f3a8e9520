using System;
using GameServerStub;
using UnityEngine;
using Xunit;

// Jobs 4 to 8: logging in on the title, a forgotten password, and the menu's account jobs (register or link, change the
// password, delete the account).
public class AccountTests : GameFixture
{
	// an ID account as the title's ID form creates it: hashed password and answer, the question escaped
	static Account IdAccount(Account account, string password = "pass1234")
	{
		// Type 2 is the ID account; LogInOnTheTitle overwrites it with 1 to reuse the same account
		// for a Facebook login.
		account.AccountType = 2;
		account.AccountId = account.Nick + "@example.com";
		// The server keeps only the hashed form, so tests compare account.Password with
		// GetEncPassword of the expected password.
		account.Password = scr_PasswordEnc.GetEncPassword(password);
		// The question is stored escaped, yet both password panels must show it unescaped as
		// "First pet?".
		account.Question = WWW.EscapeURL("First pet?");
		account.Answer = scr_PasswordEnc.GetEncPassword("Rex");
		account.Cooltimes[5] = new Cooltime { ItemId = 1001, End = DateTime.Now, Total = 0 };
		return account;
	}

	/// <summary>
	/// The ID and password fields appear only after the confirm, and the login button sits on
	/// ChangePass_Panel, the panel the reset also starts from.
	/// </summary>
	void LogInWithId(string id, string password)
	{
		Host.Click("TitlePanel", "Open_Account_Panel");
		Host.Click("Account_Login(Clone)", "Login_Syderex");
		Host.Click("confirm(Clone)", "Confirm");
		Host.TypeText("input_userid", id);
		Host.TypeText("input_userpw", password);
		Host.Click("ChangePass_Panel(Clone)", "LoginSyderex");
	}

	/// <summary>
	/// The panel this opens follows the account: a guest gets RegistAccount, an ID account gets
	/// ChangePass_Panel.
	/// </summary>
	void OpenMenuAccount()
	{
		Host.Click("sceneControl", "Open_Menu_Panel");
		Host.Click("Menu_Panel(Clone)", "TouchedMenu", "Menu_account");
	}

	// Job 4: a new device logs in to an account by its ID or its Facebook login, and goes on into the garden
	[Theory]
	[InlineData(2, true)]
	[InlineData(2, false)]
	[InlineData(1, true)]
	[InlineData(1, false)]
	public void LogInOnTheTitle(int type, bool known)
	{
		Account account = IdAccount(Server.AddAccount(NewNick()));
		// The AccountId set for the ID form doubles as the Facebook login's ID in the bridge's
		// reply below.
		account.AccountType = type;
		ReachTitle();
		if (type == 2) LogInWithId(account.AccountId, known ? "pass1234" : "pass4321");
		else {
			Host.Click("TitlePanel", "Open_Account_Panel");
			Host.Click("Account_Login(Clone)", "Login_Facebook");
			Host.Click("confirm(Clone)", "Confirm");
			// The reply is built as the native side sends it: fields joined by '?', the login's ID
			// second and a token last.
			Host.Click("script_bridge_Facebook", "ResultFacebook", "7?" + (known ? account.AccountId : "nobody@example.com") + "?token2");
		}

		// A failed login leaves the title up and stores no UUID; the text is 24 for a wrong ID
		// password and 23 for an unknown Facebook login.
		Assert.Equal(known ? "4_main" : "2_title", Host.Scene);
		Assert.Equal(known, msystem.CheckUUID());
		if (known) Assert.Equal(new object[] { account.Uuid, type }, new object[] { Memory.Instance.uuid, Memory.Instance.Account });
		else Assert.Equal(msystem.TextLoad(type == 2 ? 24 : 23), AlertText());
	}

	// Job 5: the question, a wrong then a right answer, a new password; then only the new one logs in
	[Fact]
	public void ForgottenPasswordIsReset()
	{
		Account account = IdAccount(Server.AddAccount(NewNick()));
		ReachTitle();
		Host.Click("TitlePanel", "Open_Account_Panel");
		Host.Click("Account_Login(Clone)", "Login_Syderex");
		Host.Click("confirm(Clone)", "Confirm");
		Host.TypeText("input_userid", account.AccountId);
		// ChangePass starts the reset from the ID alone; no password is typed.
		Host.Click("ChangePass_Panel(Clone)", "ChangePass");
		Account_ResetPass reset = GameObject.Find("ChangePass_Panel(Clone)").GetComponent<Account_ResetPass>();
		Assert.Equal("First pet?", reset.label_question.Text);
		Host.TypeText("input_answer", "Max");
		// A wrong answer shows 213 and keeps the answer step, so the right answer can be typed
		// into the same field.
		Host.Click("ChangePass_Panel(Clone)", "ConfirmAnswer");
		Assert.Equal(msystem.TextLoad(213), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.TypeText("input_answer", "Rex");
		Host.Click("ChangePass_Panel(Clone)", "ConfirmAnswer");
		Assert.True(reset.Step_3_Reset.activeSelf);
		Host.TypeText("input_resetpw1", "newpass9");
		Host.TypeText("input_resetpw2", "newpass9");
		Host.Click("ChangePass_Panel(Clone)", "ResetPassword");

		Assert.Equal(msystem.TextLoad(214), AlertText());
		// The new hash is on the server as soon as the reset ends, before any login.
		Assert.Equal(scr_PasswordEnc.GetEncPassword("newpass9"), account.Password);
		Host.Click("alert(Clone)", "CloseWin");
		// The old password must now fail with 24; the ID stays in its field, so only the password
		// is typed again.
		LogInWithId(account.AccountId, "pass1234");
		Assert.Equal(msystem.TextLoad(24), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.TypeText("input_userpw", "newpass9");
		Host.Click("ChangePass_Panel(Clone)", "LoginSyderex");
		Assert.Equal("4_main", Host.Scene);
	}

	// Job 6: a guest registers an ID (refused when another account has it) or links a Facebook login from the menu
	[Theory]
	[InlineData(2, false)]
	[InlineData(2, true)]
	[InlineData(1, false)]
	public void GuestRegistersFromTheMenu(int type, bool idTaken)
	{
		string id = NewNick() + "@example.com";
		// Another account is given the same ID and type first, so this registration must be
		// refused.
		if (idTaken) Server.AddAccount(NewNick(), type, id);
		Account account = StartExisting();
		OpenMenuAccount();
		Host.Click("RegistAccount(Clone)", type == 2 ? "Login_Syderex" : "Login_Facebook");
		Host.Click("confirm(Clone)", "Confirm");
		if (type == 1) Host.Click("script_bridge_Facebook", "ResultFacebook", "7?" + id + "?token3");
		else {
			Host.TypeText("input_userid", id);
			// Each password and answer goes in twice, into the field and into its confirmation.
			foreach (string field in new[] { "input_resetpw1", "input_resetpw2" }) Host.TypeText(field, "mandy123");
			Host.TypeText("input_question", "Favourite seed?");
			foreach (string field in new[] { "input_answer", "input_answer2" }) Host.TypeText(field, "Carrot");
			Host.Click("CreateAccount_Panel(Clone)", "RegistAccount");
			Host.Click("confirm(Clone)", "Confirm");
		}

		Assert.Equal(msystem.TextLoad(idTaken ? 210 : type == 2 ? 212 : 217), AlertText());
		// A refusal leaves the account a guest: type 0 and no ID, on the server and in Memory.
		Assert.Equal(new object[] { idTaken ? 0 : type, idTaken ? null : id }, new object[] { account.AccountType, account.AccountId });
		Assert.Equal(idTaken ? 0 : type, Memory.Instance.Account);
		if (type == 2 && !idTaken) Assert.Equal(scr_PasswordEnc.GetEncPassword("mandy123"), account.Password);
	}

	// the link's reply closes the loading panel and the menu's mail count opens it again in the same frame: it stays up
	// while the count loads
	[Fact]
	public void LoadingStaysUpFromTheLinkToTheMailCount()
	{
		StartExisting();
		OpenMenuAccount();
		Host.Click("RegistAccount(Clone)", "Login_Facebook");
		Host.Click("confirm(Clone)", "Confirm");
		// The reply is sent without Host.Click so no frames run on their own; the loop below steps
		// them up to the one where the link lands.
		GameObject.Find("script_bridge_Facebook").SendMessage("ResultFacebook", "7?" + NewNick() + "@example.com?token3");
		for (int frame = 0; Memory.Instance.Account != 1 && frame < 5000; frame++) {	// the frames one by one, up to the link's reply
			UnityStub.Engine.Frame(0.02f);
			System.Threading.Thread.Sleep(1);
		}

		Assert.Equal(1, Memory.Instance.Account);
		// Checked on the very frame the link's reply arrived, while the mail count is still
		// loading.
		Assert.NotNull(GameObject.Find("loading(Clone)"));
	}

	// Job 7: the password changes only once the answer is verified
	[Fact]
	public void IdAccountChangesItsPasswordFromTheMenu()
	{
		// An ID account makes the menu open ChangePass_Panel instead of the register panel.
		Account account = StartExisting(true, a => IdAccount(a));
		OpenMenuAccount();
		Menu_ChangePass change = GameObject.Find("ChangePass_Panel(Clone)").GetComponent<Menu_ChangePass>();
		Assert.Equal("First pet?", change.Question_Text.Text);
		// Asking for a new password before the answer is checked gives 340 and changes nothing.
		Host.Click("ChangePass_Panel(Clone)", "ResetPassword");
		Assert.Equal(msystem.TextLoad(340), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.TypeText("input_answer", "Max");
		Host.Click("ChangePass_Panel(Clone)", "Check_Answer");
		Assert.Equal(msystem.TextLoad(213), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.TypeText("input_answer", "Rex");
		Host.Click("ChangePass_Panel(Clone)", "Check_Answer");
		Host.TypeText("input_resetpw1", "carrot77");
		Host.TypeText("input_resetpw2", "carrot77");
		Host.Click("ChangePass_Panel(Clone)", "ResetPassword");
		Host.Click("confirm(Clone)", "Confirm");

		Assert.Equal(msystem.TextLoad(341), AlertText());
		Assert.Equal(scr_PasswordEnc.GetEncPassword("carrot77"), account.Password);
	}

	// Job 8: a mistyped key keeps the account; the key shown deletes it, and the device starts anew
	[Fact]
	public void AccountIsDeletedWithTheKeyShown()
	{
		Account account = StartExisting();
		Host.Click("sceneControl", "Open_GameOption");
		// The first pass types a wrong key and must keep the account; the second types the key the
		// window shows.
		for (int attempt = 0; attempt < 2; attempt++) {
			Host.Click("GameOption(Clone)", "DeleteAccount");
			Host.Click("confirm(Clone)", "Confirm");
			string shown = GameObject.Find("inputwin(Clone)").GetComponent<System_InputWindow>().Label_Content.Text;
			// The key is the first run of four digits in the window's text.
			string key = attempt == 0 ? "0000" : System.Text.RegularExpressions.Regex.Match(shown, @"\d{4}").Value;
			Host.TypeText("inputPanel", key);
			Host.Click("inputwin(Clone)", "Confirm");
			if (attempt == 0) {
				Assert.Equal(msystem.TextLoad(293), AlertText());
				Assert.NotNull(Server.FindAccount(account.Uuid));
				Host.Click("alert(Clone)", "CloseWin");
			}
		}

		Assert.Null(Server.FindAccount(account.Uuid));
		Assert.False(msystem.CheckUUID());
		// With the account gone and no UUID kept, the game starts over at 1_update as a new device
		// would.
		Assert.Equal("1_update", Host.Scene);
		Assert.NotNull(GameObject.Find("confirm(Clone)"));		// a new device's download consent
	}
}
