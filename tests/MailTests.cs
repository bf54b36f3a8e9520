using System;
using System.Linq;
using GameServerStub;
using UnityEngine;
using UnityStub;
using Xunit;

// Jobs 35 to 38: the mailbox, the collection books, the share reward and the collection rewards.
public class MailTests : GameFixture
{
	Account OpenMenu(Action<Account> state = null)
	{
		Account account = StartExisting(true, state);
		Host.Click("sceneControl", "Open_Menu_Panel");
		return account;
	}

	// Job 35: two mails' attachments received; the badge counts what waits
	[Fact]
	public void MailsAreReceived()
	{
		Account account = OpenMenu(a => {
			// The second mail adds 5 stars to the 10 the account starts with: 15.
			Server.SendMail(a, 2, 140, 2, "Gift", "Two watering cans.");
			Server.SendMail(a, 1, 2, 5, "Gift", "Five stars.");
		});
		// The badge counts both waiting mails.
		Assert.Equal("2", GameObject.Find("Menu_Panel(Clone)").GetComponent<Menu_Panel>().label_mail_count.text);
		Host.Click("Menu_Panel(Clone)", "TouchedMenu", "Menu_mail");
		Host.Click("MailPanel(Clone)/listObj/0", "GetMailBtn");
		// The first attachment opens the popup, which must be closed before the next mail takes a
		// touch.
		Host.Click("NewFindMandPanel(Clone)", "CloseWin");
		Host.Click("MailPanel(Clone)/listObj/1", "GetMailBtn");

		Assert.True(account.Mails.All(m => m.Received));
		Assert.Equal(new[] { 15, 5 }, new[] { account.Currencies[2], account.Inventory[140].Count });
		Assert.Equal(new[] { 15, 5 }, new[] { msystem.LoadUserData()[2], msystem.GetItemHaveCount(140) });
	}

	// Job 36: the mandrake book shows what is owned and opens its detail; the illust book downloads its picture; the
	// tutorial's Prologue plays from the story book
	[Fact]
	public void BooksShowWhatIsOwned()
	{
		Account account = OpenMenu(a => { a.Add(a.BookNormal, 1, 1, 1); a.Add(a.Explore, 1, 1, 2); });
		Host.Click("Menu_Panel(Clone)", "TouchedMenu", "Menu_Icon_1");
		Host.Wait(0.1f);		// the list fills on its first frame
		// One mandrake owned of the book's 25.
		Assert.Equal("1/25", GameObject.Find("CollectionBoolMand(Clone)").GetComponent<CollectionBook_Mandrake>().Object_Count_Label.text);
		Host.Click("CollectionBoolMand(Clone)/ItemPrefab(Clone)/1", "ShowDetail");
		Assert.NotNull(GameObject.Find("DetailMandrakePanel(Clone)").GetComponent<mandrakeDetail>());

		Host.Click("Menu_Panel(Clone)", "TouchedMenu", "Menu_Icon_2");
		Host.Wait(0.1f);
		Host.Click("CollectionBoolIllust(Clone)/ItemPrefab(Clone)/0", "ShowDetail");
		Assert.NotNull(GameObject.Find("DetailIllustPanel(Clone)"));
		// Opening the illust saves a download version, so the picture was fetched.
		Assert.False(string.IsNullOrEmpty(Load.LoadString("DOWNLOADILLUSTVER1")));

		Host.Click("Menu_Panel(Clone)", "TouchedMenu", "Menu_Icon_3");
		Host.Wait(0.1f);
		Assert.Equal("2/2", GameObject.Find("CollectionBoolStory(Clone)").GetComponent<CollectionBook_Story>().Object_Count_Label.text);	// the tutorial's and the exploration's
		Host.Click("CollectionBoolStory(Clone)/ItemPrefab(Clone)[1]/grid/1", "ShowDetail");		// the Prologue
		Host.Click("StoryPanel(Clone)", "StartStory_AleadyDownAsset");
		Host.Click("StoryPanel(Clone)", "ShowStoryDetail");
		Assert.Equal("Prologue", GameObject.Find("StoryPanel(Clone)").GetComponent<Story_Panel>().Object_Title_title.Text);
		Assert.False(string.IsNullOrEmpty(GameObject.Find("StoryPanel(Clone)").GetComponent<Story_Panel>().Object_Story_Talk.Text));
		Host.Click("StoryPanel(Clone)", "StorySkip");
	}

	// Job 37: a mandrake shared on Twitter: its reward arrives by mail; a second share waits for the cooldown;
	// without Twitter the player is sent to install it
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void MandrakeIsSharedForAReward(bool twitter)
	{
		// Engine.InstalledApps is shared, so it is cleared in finally even when an assertion
		// fails.
		if (twitter) Engine.InstalledApps.Add("com.twitter.android");
		try {
			Account account = OpenMenu(a => a.Add(a.BookNormal, 1, 1, 1));
			Host.Click("Menu_Panel(Clone)", "TouchedMenu", "Menu_Icon_1");
			Host.Wait(0.1f);
			Host.Click("CollectionBoolMand(Clone)/ItemPrefab(Clone)/1", "ShowDetail");
			Host.Click("DetailMandrakePanel(Clone)", "OnTouchPostTwitter");
			if (GameObject.Find("alert(Clone)") != null) {		// the button not ready yet: touched again
				Assert.Equal(msystem.TextLoad(458), AlertText());
				Host.Click("alert(Clone)", "CloseWin");
				Host.Click("DetailMandrakePanel(Clone)", "OnTouchPostTwitter");
			}
			if (!twitter) {
				Assert.Equal(msystem.TextLoad(456), GameObject.Find("confirm(Clone)").GetComponent<System_Confirm>().Label_Content.GetComponent<SysFontText>().Text);
				return;
			}
			Host.Click("confirm(Clone)", "Confirm");
			// Gives the share time to draw its frame, post and have its reward mailed.
			Host.Wait(5);

			Assert.DoesNotContain(Log, line => line.StartsWith("ERROR: ReadPixels"));		// the picture shared is read from a drawn frame
			Assert.Equal(1, account.Mails.Count);
			Assert.Equal(2, account.Mails[0].Id);		// stars
			Host.Click("confirm(Clone)", "Confirm");
			Host.Click("DetailMandrakePanel(Clone)", "OnTouchPostTwitter");
			// Text 453 gets the cooldown in minutes: 60.
			Assert.Equal(string.Format(msystem.TextLoad(453), 60), AlertText());		// the cooldown: an hour
		} finally {
			Engine.InstalledApps.Clear();
		}
	}

	// Job 38: a collection reward claimed once its mandrakes are had; a second claim and unmet conditions refused
	[Fact]
	public void CollectionRewardIsClaimedOnce()
	{
		// Mandrake 1 had three times meets the first reward's condition.
		Account account = OpenMenu(a => a.Add(a.BookNormal, 1, 3, 1));
		Host.Click("Menu_Panel(Clone)", "TouchedMenu", "Menu_collection_reward");
		Host.Wait(0.1f);
		// The second reward's condition is unmet, and text 505 refuses it.
		Host.Click("CollectionReward_Panel(Clone)/ItemPrefab(Clone)[1]/reward", "GetReward");
		Assert.Equal(msystem.TextLoad(505), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.Click("CollectionReward_Panel(Clone)/ItemPrefab(Clone)/reward", "GetReward");

		Assert.Contains(1, account.CollectQuests);
		// The reward adds 300 coins to the 500 the account starts with: 800.
		Assert.Equal(800, account.Currencies[1]);
		Assert.Equal(800, msystem.LoadUserData()[1]);
		Host.Click("CollectionReward_Panel(Clone)/ItemPrefab(Clone)/reward", "GetReward");
		// Text 503 refuses a second claim of the same reward.
		Assert.Equal(msystem.TextLoad(503), AlertText());
	}
}
