using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServerStub;
using UnityEngine;
using Xunit;

// Jobs 25 and 26: exploring (start, cancel, finish early, collect, friends along) and the treasure hunt.
public class ExploreTests : GameFixture
{
	void OpenArea(int area)
	{
		Host.Click("sceneControl", "Open_Tamhum_Main");
		Host.Click("Tamhum_Main(Clone)", "TouchedArea", area.ToString());
	}

	// Job 25: the first exploration started for coins, finished early for a star, its reward, story and illust collected
	[Fact]
	public void ExplorationIsStartedFinishedEarlyAndCollected()
	{
		Account account = StartExisting();
		OpenArea(1);
		// Slot 0 is the first exploration, which has no conditions; slot 1 has conditions.
		Host.Click("ItemPrefab(Clone)[0]", "TamhumStart");
		Assert.Equal(1, account.Exploring.Id);
		// The start costs 50 coins: 500 − 50 = 450.
		Assert.Equal(450, account.Currencies[1]);
		Assert.Equal(msystem.TextLoad(235), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.Click("Tamhum_Gogo(Clone)", "TamhumNowComplete");
		Host.Click("confirm_money(Clone)", "Confirm");

		Assert.Null(account.Exploring);
		Assert.Equal(1, account.Explore[1].Count);
		// Finishing early cost one star: 10 − 1 = 9.
		Assert.Equal(9, account.Currencies[2]);
		Assert.Equal(1, msystem.LoadTamhumData(1));
		Assert.Equal(1, msystem.GetIllustHaveCount());		// the illust this exploration unlocks
		Host.Click("Tamhum_Gogo(Clone)", "UnloadAsset");
		Host.Click("confirm(Clone)", "Confirm");
		Assert.Null(GameObject.Find("Tamhum_Gogo(Clone)"));
	}

	// the slot lists what its exploration needs; nothing starts
	[Fact]
	public void UnmetConditionsAreListed()
	{
		Account account = StartExisting();
		OpenArea(1);
		Host.Click("ItemPrefab(Clone)[1]", "TamhumStart");

		// StartsWith, since the alert may go on past the first condition.
		Assert.StartsWith(string.Format(msystem.TextLoad(227), "Sunny", "Carrot", "1"), AlertText());
		Assert.Null(account.Exploring);
	}

	// a running exploration: cancelled, or collected for free once its time is up (and shown by the garden's timer)
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void RunningExplorationIsCancelledOrCollected(bool cancel)
	{
		// An end 600 seconds ahead is still running; one a second ago is finished and pays its 100
		// coins.
		Account account = StartExisting(true, a => a.Exploring = new Exploration { Id = 2, End = DateTime.Now.AddSeconds(cancel ? 600 : -1), RewardType = 1, RewardId = 1, RewardCount = 100 });
		// The garden's timer shows a different event for a running and a finished exploration.
		Assert.Equal(cancel ? "show_win" : "complete", GameObject.Find("Garden_Tamhum_Time").GetComponent<PlayMakerFSM>().Fsm.LastEvent);
		Host.Click("sceneControl", "Open_Tamhum_Main");
		Host.Click("Tamhum_Gogo(Clone)", cancel ? "TamhumCancel" : "TamhumCompleteTouched");
		if (cancel) Host.Click("confirm(Clone)", "Confirm");

		Assert.Null(account.Exploring);
		// A cancel takes no coins back and gives none: 500; the collect adds the reward: 500 + 100
		// = 600.
		Assert.Equal(cancel ? 500 : 600, account.Currencies[1]);
		Assert.Equal(cancel ? 500 : 600, msystem.LoadUserData()[1]);
		Assert.Equal(cancel ? 0 : 1, account.Explore.ContainsKey(2) ? account.Explore[2].Count : 0);
		if (cancel) Assert.Equal(msystem.TextLoad(240), AlertText());
	}

	// an exploration that takes friends: a recommended user is chosen along, and is rewarded for helping
	[Fact]
	public void RecommendedUserComesAlong()
	{
		Account helper = Server.AddAccount(NewNick());
		Account account = StartExisting(true, a => {
			// Enough for slot 1's listed conditions, so it goes on to choosing friends.
			a.Add(a.BookNormal, 1, 1, 1);
			a.Add(a.Explore, 1, 1, 2);
			a.Currencies[2] = 20;		// the Old Well's price
		});
		OpenArea(1);
		Host.Click("ItemPrefab(Clone)[1]", "TamhumStart");
		System_SelectFriend select = GameObject.Find("Select_Friend(Clone)").GetComponent<System_SelectFriend>();
		// The helper's slot is found by its key among the active slots, so the grid's order
		// doesn't matter.
		GameObject slot = Enumerable.Range(0, 10).Select(i => select.Object_Friend_Grid.transform.GetChild(i).gameObject)
			.First(s => s.activeSelf && s.GetComponent<Friend_Slot>().friend_key == helper.Uuid);
		// The check is set before Select_Slot, which reads it.
		Host.TypeText("Select_Friend(Clone)/Object_Friend_Grid/" + slot.name + "/check", "on");
		Host.Click("Select_Friend(Clone)/Object_Friend_Grid/" + slot.name, "Select_Slot", "check");
		Host.Click("Select_Friend(Clone)", "Confirm");

		Assert.Equal(new[] { helper.Uuid }, account.Exploring.Helpers);
		// Moving the end to now lets the collect below pay without a star.
		account.Exploring.End = DateTime.Now;
		Host.Click("sceneControl", "Open_Tamhum_Main");
		Host.Click("Tamhum_Gogo(Clone)", "TamhumCompleteTouched");
		Assert.Equal(new[] { account.Uuid }, helper.HelpedBy);
	}

	// Job 26: the day's six mandrakes are drawn and stored; a hunt with the player's own slot records its payout
	[Fact]
	public void TreasureHuntIsDrawnAndHunted()
	{
		Account account = StartExisting();
		Host.Click("sceneControl", "Open_Tamhum_Main");
		Host.Click("Tamhum_Main(Clone)", "TouchedGogumaOpen");
		Assert.True(account.Treasure.All(t => t.Expire > DateTime.Now));
		// Memory's list must hold the server's mandrakes in the same order, their IDs as strings.
		Assert.Equal(account.Treasure.Select(t => t.MandrakeId.ToString()), Memory.Instance.TreasureMandrakeList.Select(m => m["id"]));
		int coins = account.Currencies[1];
		Host.Click("Tamhum_Goguma(Clone)", "TouchStartSelect", "MandrakeGrid/0/button_use/b");
		Host.Click("confirm(Clone)", "Confirm");

		Assert.True(account.Treasure[0].Complete);
		// MoveList is private; reflection reads the steps the result window walked.
		List<Dictionary<string, string>> walk = (List<Dictionary<string, string>>)typeof(Tamhum_goguma_result).GetField("MoveList", BindingFlags.NonPublic | BindingFlags.Instance)
			.GetValue(GameObject.Find("Tamhum_Goguma_result(Clone)").GetComponent<Tamhum_goguma_result>());	// the steps, and the boxes on them
		// Each step pays the setting's coins and each box holding coins (item type 1, ID 1) adds
		// its count; for example 5 steps at 10 and one box of 30 make 80.
		int payout = walk.Count * msystem.SettingLoad("treasure_move_get_coin").ToInt() + walk.Where(m => m["box"] != "0" && m["item_type"] == "1" && m["item_id"] == "1").Sum(m => m["item_cnt"].ToInt());
		Assert.True(payout > 0);
		Assert.Equal(coins + payout, account.Currencies[1]);
	}

	// the treasure hunt opens without its banner when the banner can't be had
	[Fact]
	public void TreasureHuntOpensWithoutItsBanner()
	{
		Account account = StartExisting();
		Host.Click("sceneControl", "Open_Tamhum_Main");
		// Only the banner's download fails; the hunt must still open.
		WhileFailing("treasure_banner_1.png", () => Host.Click("Tamhum_Main(Clone)", "TouchedGogumaOpen"));

		Assert.True(account.Treasure.All(t => t.Expire > DateTime.Now));
		Tamhum_goguma_main hunt = GameObject.Find("Tamhum_Goguma(Clone)").GetComponent<Tamhum_goguma_main>();
		Assert.Equal("show_win", hunt.GetComponent<PlayMakerFSM>().Fsm.LastEvent);
		Assert.False(hunt.EventBanner.gameObject.activeSelf);
	}

	// a hunt whose result the server doesn't take closes the window and its loading screen
	[Fact]
	public void FailedHuntLeavesNoLoadingScreen()
	{
		StartExisting();
		Host.Click("sceneControl", "Open_Tamhum_Main");
		Host.Click("Tamhum_Main(Clone)", "TouchedGogumaOpen");
		Host.Click("Tamhum_Goguma(Clone)", "TouchStartSelect", "MandrakeGrid/0/button_use/b");
		// The server refuses the hunt's result while the confirm is handled.
		WhileFailing("CompleteTreasureHunt", () => Host.Click("confirm(Clone)", "Confirm"));

		Assert.Null(GameObject.Find("Tamhum_Goguma(Clone)"));
		Assert.Null(GameObject.Find("loading(Clone)"));
	}
}
