using System;
using System.Globalization;
using GameServerStub;
using UnityEngine;
using Xunit;

// Jobs 31 to 34: friends (find, request, accept, decline, delete), presents, the profile and invitations. The other
// account's side is its state on the server.
public class FriendTests : GameFixture
{
	// the friend list of an account, with another account made a friend (or not) first
	Account OpenFriends(Account other, bool friends, Action<Account> state = null)
	{
		// Friendship is written on both accounts, as the server keeps it.
		Account account = StartExisting(true, a => {
			if (friends) {
				a.Friends.Add(other.Uuid);
				other.Friends.Add(a.Uuid);
			}
			state?.Invoke(a);
		});
		Host.Click("sceneControl", "Open_Menu_Panel");
		Host.Click("Menu_Panel(Clone)", "TouchedMenu", "Menu_friends");
		// The friends list opens behind a tutorial here, and it is dismissed.
		Host.Click("tutorial(Clone)", "DetailNext");
		return account;
	}

	// Job 31: a user found by nickname is asked; asking again fails
	[Fact]
	public void FoundUserIsAskedToBeFriends()
	{
		Account other = Server.AddAccount(NewNick());
		Account account = OpenFriends(other, false);
		Host.Click("Friend_List(Clone)", "TouchMenuBtn", "Button_0");
		Host.TypeText("Friend_Find(Clone)/inputnickPanel", other.Nick);
		// TypeNickName takes the typed nickname before FindFriend searches for it.
		Host.Click("Friend_Find(Clone)", "TypeNickName");
		Host.Click("Friend_Find(Clone)", "FindFriend");
		Assert.Equal(other.Nick, GameObject.Find("Friend_Find(Clone)/ListGrid/0/user_name").GetComponent<SysFontText>().Text);
		Host.Click("Friend_Find(Clone)/ListGrid/0", "FriendKudasai");

		Assert.Equal(new[] { account.Uuid }, other.Requests);
		Assert.Equal(msystem.TextLoad(132), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.Click("Friend_Find(Clone)/ListGrid/0", "FriendKudasai");
		// Asking the same user again gives 131.
		Assert.Equal(msystem.TextLoad(131), AlertText());
	}

	// a request accepted makes both friends; one declined is gone; a full list (the settings' limit) keeps it
	[Theory]
	[InlineData("RequestAccept", 0)]
	[InlineData("RequestRemove", 0)]
	[InlineData("RequestAccept", 30)]
	public void RequestIsAnswered(string answer, int friends)
	{
		Account other = Server.AddAccount(NewNick());
		Account account = OpenFriends(other, false, a => {
			a.Requests.Add(other.Uuid);
			// Placeholder friends fill the list up to the settings' limit, so the accept is
			// refused.
			for (int n = 0; n < friends; n++) a.Friends.Add("friend" + n);
		});
		Host.Click("Friend_List(Clone)", "TouchMenuBtn", "Button_1");
		Host.Click("Friend_Request(Clone)/ListGrid/0", answer);

		// A refused accept keeps the request; accepted or declined, it is gone.
		Assert.Equal(friends > 0, account.Requests.Contains(other.Uuid));
		Assert.Equal(answer == "RequestAccept" && friends == 0, account.Friends.Contains(other.Uuid) && other.Friends.Contains(account.Uuid));
		if (answer == "RequestAccept") Assert.Equal(msystem.TextLoad(friends > 0 ? 137 : 136), AlertText());
	}

	[Fact]
	public void FriendIsDeleted()
	{
		Account other = Server.AddAccount(NewNick());
		other.LastLogin = DateTime.Now.AddDays(-3);
		Account account = OpenFriends(other, true);
		// Slot 1 is the friend, since the player's own entry comes first.
		Assert.Equal(other.Nick, GameObject.Find("Friend_List(Clone)/Object_Friend_Grid/1/user_name").GetComponent<SysFontText>().Text);
		// A last login three days ago shows as text 117 with 3.
		Assert.Equal(string.Format(msystem.TextLoad(117), 3), GameObject.Find("Friend_List(Clone)/Object_Friend_Grid/1/user_time").GetComponent<SysFontText>().Text);
		Host.Click("Friend_List(Clone)", "TouchMenuBtn", "Button_2");
		Host.Click("Friend_List(Clone)/Object_Friend_Grid/1", "DeleteFriend");
		Host.Click("confirm(Clone)", "Confirm");

		Assert.Empty(account.Friends);
		Assert.Empty(other.Friends);
		Assert.Equal(msystem.TextLoad(124), AlertText());
	}

	// Job 32: a present sent (once a day) and one taken: a watering can
	[Fact]
	public void PresentsAreSentAndTaken()
	{
		Account other = Server.AddAccount(NewNick());
		Account account = OpenFriends(other, true, a => a.PresentsFrom.Add(other.Uuid));
		Assert.True(GameObject.Find("Friend_List(Clone)/Object_Friend_Grid/1/present_take").activeSelf);		// the list shows the present waiting
		Host.Click("Friend_List(Clone)/Object_Friend_Grid/1", "PresentSend");
		Assert.Equal(new[] { account.Uuid }, other.PresentsFrom);
		Assert.Equal(msystem.TextLoad(140), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.Click("Friend_List(Clone)/Object_Friend_Grid/1", "PresentTake");

		// The present taken adds one watering can (item 140), on the server and locally.
		Assert.Equal(4, account.Inventory[140].Count);
		Assert.Equal(4, msystem.GetItemHaveCount(140));
		Assert.Empty(account.PresentsFrom);
		Assert.Equal(msystem.TextLoad(139), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.Click("Friend_List(Clone)", "TouchMenuBtn", "Button_4");		// to all: none left to send today
		Assert.Equal(msystem.TextLoad(141), AlertText());
	}

	// a present is refused past the watering cans a player may hold from friends
	[Fact]
	public void PresentPastTheLimitIsRefused()
	{
		Account other = Server.AddAccount(NewNick());
		// With 5 held, one more passes the limit.
		Account account = OpenFriends(other, true, a => { a.PresentsFrom.Add(other.Uuid); a.Inventory[140].Count = 5; });
		Host.Click("Friend_List(Clone)/Object_Friend_Grid/1", "PresentTake");

		Assert.Equal(msystem.TextLoad(145), AlertText());
		Assert.Equal(5, account.Inventory[140].Count);
	}

	// delete mode turned on and off redraws the list, which counts the waiting present once: all are taken
	[Fact]
	public void PresentsAreTakenAfterDeleteMode()
	{
		Account other = Server.AddAccount(NewNick());
		Account account = OpenFriends(other, true, a => a.PresentsFrom.Add(other.Uuid));
		Host.Click("Friend_List(Clone)", "TouchMenuBtn", "Button_2");
		// A second press turns delete mode off again and redraws the list.
		Host.Click("Friend_List(Clone)", "TouchMenuBtn", "Button_2");
		// Take-all after the redraw must still take the one present.
		Host.Click("Friend_List(Clone)", "TouchMenuBtn", "Button_5");

		Assert.Empty(account.PresentsFrom);
		Assert.Equal(4, account.Inventory[140].Count);
	}

	// the reward for a friend's exploration can't be had and its retry is declined: the list shows all the same
	[Fact]
	public void ListShowsWhenTheHelpRewardIsGivenUp()
	{
		Account other = Server.AddAccount(NewNick());
		// The help reward fails while the list opens; the retry's confirm is then closed without
		// retrying.
		WhileFailing("RecvHelpExploreReward", () => OpenFriends(other, true, a => a.HelpedBy.Add(other.Uuid)));
		Host.Click("confirm(Clone)", "CloseWin");

		Assert.Equal("show_win", GameObject.Find("Friend_List(Clone)").GetComponent<PlayMakerFSM>().Fsm.LastEvent);
		Assert.Null(GameObject.Find("loading(Clone)"));
	}

	// Job 33: the nickname changed for stars (a taken one refused, a banned one put back); the comment saved
	[Theory]
	[InlineData(null, 171)]
	[InlineData("taken", 172)]
	[InlineData("fuckface", 426)]
	public void ProfileIsEdited(string nick, int text)
	{
		Account other = Server.AddAccount(NewNick());
		Account account = OpenFriends(other, false);
		// No nickname means a fresh one; "taken" uses the other's; the last row uses a banned one.
		string before = account.Nick, wanted = nick == null ? NewNick() : nick == "taken" ? other.Nick : nick;
		Host.Click("Friend_List(Clone)/Object_Friend_Grid/0_user", "EditMyInfo");
		Host.TypeText("FriendEditPanel(Clone)/input_nickname", wanted);
		Host.Click("FriendEditPanel(Clone)", "TypeNickName");
		Host.Click("FriendEditPanel(Clone)", "ConfirmNickName");
		// The banned nickname is refused before any confirm is asked for.
		if (text != 426) Host.Click("confirm(Clone)", "Confirm");

		Assert.Equal(msystem.TextLoad(text), AlertText());
		Assert.Equal(text == 171 ? wanted : before, account.Nick);
		// The change costs all 10 stars; a refusal costs none.
		Assert.Equal(text == 171 ? 0 : 10, account.Currencies[2]);
		// The refused nickname is replaced in the field by the current one.
		if (text == 426) Assert.Equal(before, GameObject.Find("FriendEditPanel(Clone)").GetComponent<Friend_Edit>().input_nickname.value);
		Host.Click("alert(Clone)", "CloseWin");
		Host.TypeText("FriendEditPanel(Clone)/input_comment", "Hello");
		Host.Click("FriendEditPanel(Clone)", "TypeComment");
		Host.Click("FriendEditPanel(Clone)", "ConfirmComment");
		Assert.Equal("Hello", account.Comment);
	}

	// Job 34: the player's code shown; another's registered once; an unknown one refused
	[Fact]
	public void InvitationCodeIsRegistered()
	{
		Account other = Server.AddAccount(NewNick());
		Account account = OpenFriends(other, false);
		Host.Click("Friend_List(Clone)", "TouchMenuBtn", "Button_3");
		// Lets the panel fill in before it is read.
		Host.Wait(0.1f);
		Friend_Invite invite = GameObject.Find("FriendInvitePanel(Clone)").GetComponent<Friend_Invite>();
		Assert.Equal(account.PublicSerial, invite.UI.MyPublicSerialInput.Text);
		// The order matters: the third entry is the same code again, refused because one is
		// already registered.
		foreach (int text in new[] { 409, 411, 410 }) {		// unknown, registered, already one
			// MK0 stands for a code that no account has.
			Host.TypeText("FriendInvitePanel(Clone)/FriendPublicSerialInput", text == 409 ? "MK0" : other.PublicSerial);
			Host.Click("FriendInvitePanel(Clone)", "OnInputPublicSerialClicked");
			Assert.Equal(msystem.TextLoad(text), AlertText());
			Host.Click("alert(Clone)", "CloseWin");
		}

		Assert.Equal(other.PublicSerial, account.InvitedBy);
		Assert.Equal(1, other.Invited);
		// Each side gets 100 by mail.
		Assert.Equal(new[] { 100, 100 }, new[] { account.Mails[0].Count, other.Mails[0].Count });		// each rewarded by mail
	}

	// the invitation's rewards are laid out as the table writes them on a device in Moroccan Arabic (a comma for
	// decimals, its own minus sign)
	[Fact]
	public void InvitationRewardsAreLaidOutInAnyLocale()
	{
		OpenFriends(Server.AddAccount(NewNick()), false);
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The culture is changed only while the panel opens and is put back in finally, so other
		// tests run under the usual culture.
		CultureInfo.CurrentCulture = new CultureInfo("ar-MA");
		try {
			Host.Click("Friend_List(Clone)", "TouchMenuBtn", "Button_3");
		} finally {
			CultureInfo.CurrentCulture = culture;
		}

		GameObject item = GameObject.Find("FriendInvitePanel(Clone)").GetComponent<Friend_Invite>().Item[0];
		// The position and the "+100" must read the same under any culture.
		Assert.Equal(new Vector3(-225, 0, 0), item.GetComponentInChildren<tk2dSprite>().transform.localPosition);
		Assert.Equal("+100", item.GetComponentInChildren<SysFontText>().Text);
	}
}
