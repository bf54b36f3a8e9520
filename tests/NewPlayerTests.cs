using System;
using GameServerStub;
using UnityEngine;
using Xunit;

// Jobs 3, 11, 2, 13 and 45: a new player into the garden, and a returning player's start.
public class NewPlayerTests : GameFixture
{
	// Job 3: the three ways in, each from a checked nickname to the tutorial with the account the server created
	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	public void NewAccountStartsTheTutorial(int type)
	{
		string nick = NewNick();
		ReachTitle();
		CheckNickname(nick);
		// Guest start only: the nickname check's own confirm leads straight in. The other two
		// close it and choose a login first.
		if (type == 0) Host.Click("confirm(Clone)", "Confirm");		// the guest start the check offers
		else {
			Host.Click("confirm(Clone)", "CloseWin");
			Host.Click("nicknamePanel(Clone)", type == 1 ? "Start_Facebook" : "Start_Syderex");
			Host.Click("confirm(Clone)", "Confirm");
		}
		// The reply's fields are split by '?'. The middle one becomes the account's id.
		if (type == 1) Host.Click("script_bridge_Facebook", "ResultFacebook", "7?" + nick + "@example.com?token1");	// the device's login reply
		if (type == 2) {
			// Both password fields must match, or the form refuses before reaching the server.
			foreach (string field in new[] { "input_resetpw1", "input_resetpw2" }) Host.TypeText(field, "pass1234");
			Host.TypeText("input_userid", nick + "@example.com");
			Host.TypeText("input_question", "First pet?");
			Host.TypeText("input_answer", "Rex");
			Host.TypeText("input_answer2", "Rex");
			Host.Click("CreateSyderexAccount(Clone)", "RegistAccount");
			Host.Click("confirm(Clone)", "Confirm");
		}

		Assert.Equal("3_tutorial", Host.Scene);
		Account account = Server.FindAccount(Memory.Instance.uuid);
		Assert.Equal(nick, account.Nick);
		Assert.Equal(type, account.AccountType);
		// Guests have no id. Only the ID account stores a password and answer, and both are kept
		// in their scr_PasswordEnc form.
		Assert.Equal(type == 0 ? null : nick + "@example.com", account.AccountId);
		Assert.Equal(type == 2 ? scr_PasswordEnc.GetEncPassword("pass1234") : null, account.Password);
		Assert.Equal(type == 2 ? scr_PasswordEnc.GetEncPassword("Rex") : null, account.Answer);
		Assert.True(msystem.CheckUUID());
		// The local userkey must equal the one the server issued, or later requests would not
		// match this account.
		Assert.Equal(account.UserKey.ToString(), Memory.Instance.userkey);
		Assert.Equal(500, msystem.LoadUserData()[1]);		// the user data that came with the new account
		Assert.Equal(3, msystem.GetItemHaveCount(140));
		Assert.NotNull(msystem.LoadCoolTime(10));			// the ladybug slots the start chain added
		Assert.True(account.Cooltimes.ContainsKey(11));
	}

	// Job 11: the tutorial plays through and plants pots 1 to 3 on the server, then the garden opens
	[Fact]
	public void TutorialPlantsThreePotsAndOpensTheGarden()
	{
		StartAsGuest(NewNick());
		PlayTutorial();

		Assert.Equal("4_main", Host.Scene);
		Account account = Server.FindAccount(Memory.Instance.uuid);
		// The setting is in minutes and Total is in seconds, hence the factor of 60.
		Assert.Equal(msystem.SettingLoad("shop_seed_cooltime").ToInt() * 60, account.Cooltimes[5].Total);
		Assert.Equal(new[] { 1001, 1001, 1001 }, new[] { account.Cooltimes[5].ItemId, account.Cooltimes[6].ItemId, account.Cooltimes[7].ItemId });
		Assert.Equal("1", msystem.LoadCoolTime(5)[3]);	// seed group 1
		Assert.Equal(16, Memory.Instance.Tutorail_step);
		Assert.Equal(1, msystem.LoadTamhumData(0));		// the tutorial's exploration: its Prologue opens in the story book
		// Pots 1 to 3 are at full scale. Pot 4 stays at zero scale until it is bought.
		Assert.Equal(new Vector3(1, 1, 1), GameObject.Find("Pot3").transform.localScale);
		Assert.Equal(Vector3.zero, GameObject.Find("Pot4").transform.localScale);
	}

	// Job 2: a device with an account goes from the title straight into the garden, with the server's state
	[Fact]
	public void ReturningPlayerStartsInTheGarden()
	{
		Account account = StartExisting();

		Assert.Equal("4_main", Host.Scene);
		Assert.Equal(account.Nick, Memory.Instance.user_nick);
		// The server's currencies joined by commas must equal the local mirror's string exactly.
		Assert.Equal(string.Join(",", account.Currencies), Memory.Instance.LoadUserData);
		Assert.Equal("1", msystem.LoadCoolTime(5)[3]);
		Assert.NotNull(msystem.LoadFlowerTime(msystem.SettingLoad("use_flower_count")));	// every flower slot
		Assert.True(account.Cooltimes.ContainsKey(10) && account.Cooltimes.ContainsKey(11));
	}

	[Fact]
	public void AccountWithoutPotOneGoesToTheTutorial()
	{
		StartExisting(false);
		Assert.Equal("3_tutorial", Host.Scene);
	}

	[Fact]
	public void BlockedAccountStaysOnTheTitle()
	{
		// Blocked is set before the start, so the title's check sees it.
		StartExisting(true, account => account.Blocked = true);

		Assert.Equal("2_title", Host.Scene);
		Assert.Equal(msystem.TextLoad(18), AlertText());
		// The title FSM's last event shows the start was cancelled, not just hidden behind the
		// alert.
		Assert.Equal("CancelGameStart", GameObject.Find("TitlePanel").GetComponent<PlayMakerFSM>().Fsm.LastEvent);
		Host.Click("alert(Clone)", "CloseWin");
		Assert.Contains("[OpenURL] " + msystem.SettingLoad("block_alert_link"), Log);
	}

	// Job 13: the day's reward is received once; the server grants it and counts the days in a row
	[Fact]
	public void DailyRewardIsReceivedOnceADay()
	{
		Account account = StartExisting();
		daily_reward_main panel = GameObject.Find("DailyRewardPanel(Clone)").GetComponent<daily_reward_main>();
		// "/d" is replaced by the day count, which is 1 for a first reward.
		Assert.Equal(msystem.TextLoad(84).Replace("/d", "1"), panel.msg.GetComponent<SysFontText>().Text);
		Host.Click("DailyRewardPanel(Clone)", "GetRewardItem");
		Host.Click("DailyRewardPanel(Clone)", "SetDailyReward");	// what the stamp's FSM sends when it ends

		// 500 coins plus the day's 100 gives 600, both locally and on the server.
		Assert.Equal(600, msystem.LoadUserData()[1]);
		Assert.Equal(600, account.Currencies[1]);
		Assert.StartsWith(msystem.TextLoad(85).Replace("/d", "1").Replace("/t", msystem.TextLoad(87)).Replace("/c", "100"), AlertText());
		Assert.Null(GameObject.Find("DailyRewardPanel(Clone)"));

		// A relaunch on the same day must not offer the reward again.
		Relaunch();
		Host.Click("TitlePanel", "Click_GameStart");
		Assert.Equal("4_main", Host.Scene);
		Assert.Null(GameObject.Find("DailyRewardPanel(Clone)"));
	}

	// Job 45: the garden's background services run on what the server holds
	[Fact]
	public void GardenShowsServerTimeEventsTipsAndCurrencies()
	{
		StartExisting();

		EventManager events = UnDisposableObjectsManager.m_obj_EventManager.GetComponent<EventManager>();
		Assert.True(events.IsItEventSeed(3));
		Assert.True(events.IsItEnabledExploration(4));
		Assert.Equal(DateTime.Now.Hour, Memory.Instance.SeverTimeHour);
		bool day = 6 <= DateTime.Now.Hour && DateTime.Now.Hour < 18;
		Assert.Equal(day ? "Garden_BG_0" : "Garden_BG_1", GameObject.Find("Garden_MainBg").GetComponent<Garden_Background>().obj_bg.spriteName);
		Assert.StartsWith("[TIP] ", GameObject.Find("main_tip").GetComponent<SysFontText>().Text);
		Assert.Equal("500", GameObject.Find("main_top").GetComponent<Menu_Top>().label_have_coin.text);
		Assert.Equal(string.Format(msystem.TextLoad(48), 4), GameObject.Find("Pot4_buy").transform.FindChild("PotBuy_Text").GetComponent<SysFontText>().Text);
	}

	// the nickname panel's checks, in its order: empty, not letters and digits, a banned word, taken
	[Theory]
	[InlineData("", 336)]
	[InlineData("two words", 412)]
	[InlineData("shitty", 414)]
	[InlineData(null, 173)]
	public void NicknameChecksRefuse(string nick, int text)
	{
		ReachTitle();
		// A null nick means: use one that already exists on the server, so the check reports it
		// taken.
		CheckNickname(nick ?? Server.AddAccount(NewNick()).Nick);

		Assert.Equal(msystem.TextLoad(text), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		// After a refusal, no free nickname stands checked, so the guest start gives the same text
		// as an empty name.
		Host.Click("nicknamePanel(Clone)", "Start_Guest");		// a start without a free nickname checked
		Assert.Equal(msystem.TextLoad(336), AlertText());
	}

	// the nickname window's cancel button closes it and hides the title's version labels
	[Fact]
	public void NicknameCancelHidesTheVersionLabels()
	{
		ReachTitle();
		Host.Click("TitlePanel", "Click_GameStart");
		Host.Click("nicknamePanel(Clone)", "CloseWin", "Button_Cancel");

		title_main title = GameObject.Find("TitlePanel").GetComponent<title_main>();
		Assert.Null(GameObject.Find("nicknamePanel(Clone)"));
		Assert.False(title.ClientVersionObj.gameObject.activeSelf || title.ClientVersionObj_Shadow.gameObject.activeSelf);
	}

	// the ID form's checks, in its order; nothing reaches the server
	[Theory]
	[InlineData("", "pass1234", "pass1234", "Q", "A", "A", 193)]
	[InlineData("reed", "pass1234", "pass1234", "Q", "A", "A", 416)]
	[InlineData("r@example.com", "abc", "abc", "Q", "A", "A", 194)]
	[InlineData("r@example.com", "pass 1234", "pass 1234", "Q", "A", "A", 195)]
	[InlineData("r@example.com", "pass1234", "pass4321", "Q", "A", "A", 208)]
	[InlineData("r@example.com", "pass1234", "pass1234", "", "A", "A", 209)]
	[InlineData("r@example.com", "pass1234", "pass1234", "Q", "", "", 258)]
	[InlineData("r@example.com", "pass1234", "pass1234", "Q", "A", "B", 324)]
	public void IdFormChecksRefuse(string id, string pw1, string pw2, string question, string answer, string answer2, int text)
	{
		ReachTitle();
		CheckNickname(NewNick());
		Host.Click("confirm(Clone)", "CloseWin");
		Host.Click("nicknamePanel(Clone)", "Start_Syderex");
		Host.Click("confirm(Clone)", "Confirm");
		string[] fields = { "input_userid", "input_resetpw1", "input_resetpw2", "input_question", "input_answer", "input_answer2" };
		string[] values = { id, pw1, pw2, question, answer, answer2 };
		for (int i = 0; i < fields.Length; i++) Host.TypeText(fields[i], values[i]);
		Host.Click("CreateSyderexAccount(Clone)", "RegistAccount");

		Assert.Equal(msystem.TextLoad(text), AlertText());
		// No confirm window and no saved UUID: the form stopped before any request.
		Assert.Null(GameObject.Find("confirm(Clone)"));
		Assert.False(msystem.CheckUUID());
	}

	// the server refuses a nickname taken since the check (545) and an ID already registered (500): the title stays
	[Theory]
	[InlineData(false, 173)]
	[InlineData(true, 210)]
	public void ServerRefusesTheNewAccount(bool sameId, int text)
	{
		string nick = NewNick(), id = NewNick() + "@example.com";
		// sameId: another account already holds the id. Otherwise the nickname is taken after the
		// check passes.
		if (sameId) Server.AddAccount(NewNick(), 1, id);
		ReachTitle();
		CheckNickname(nick);
		if (!sameId) Server.AddAccount(nick);
		Host.Click("confirm(Clone)", "CloseWin");
		Host.Click("nicknamePanel(Clone)", "Start_Facebook");
		Host.Click("confirm(Clone)", "Confirm");
		Host.Click("script_bridge_Facebook", "ResultFacebook", "7?" + id + "?token1");

		Assert.Equal("2_title", Host.Scene);
		Assert.Equal(msystem.TextLoad(text), AlertText());
		Assert.Equal("CancelGameStart", GameObject.Find("TitlePanel").GetComponent<PlayMakerFSM>().Fsm.LastEvent);
		Assert.False(msystem.CheckUUID());
	}

	// the next day in a row: day 2 brings watering cans; day 4's material is refused at the material limit
	[Theory]
	[InlineData(1, 0, 5)]
	[InlineData(3, 99, 3)]
	public void DailyRewardOfTheNextDay(int yesterday, int materials, int cans)
	{
		Account account = StartExisting(true, a => {
			a.LoginRewardDay = yesterday;
			a.LoginRewardDate = DateTime.Now.Date.AddDays(-1);
			// 99 of material 1 puts the account at the limit, which is why day 4's material is
			// refused.
			a.Add(a.Materials, 1, materials, 1);
		});
		Host.Click("DailyRewardPanel(Clone)", "GetRewardItem");
		// SetDailyReward is sent only when the stamp plays. A refused reward ends with the alert
		// instead.
		if (materials == 0) Host.Click("DailyRewardPanel(Clone)", "SetDailyReward");

		Assert.Equal(yesterday + 1, Memory.Instance.DDayCount);
		// Starting with 3 cans, day 2 adds 2 for 5. A refused day 4 leaves them at 3.
		Assert.Equal(cans, msystem.GetItemHaveCount(140));
		Assert.Equal(cans, account.Inventory[140].Count);
		// A refused reward does not advance the server's day count, although DDayCount already
		// shows the new day.
		Assert.Equal(materials == 0 ? yesterday + 1 : yesterday, account.LoginRewardDay);
		Assert.Null(GameObject.Find("DailyRewardPanel(Clone)"));
		if (materials > 0) Assert.Equal(msystem.TextLoad(508), AlertText());
	}
}
