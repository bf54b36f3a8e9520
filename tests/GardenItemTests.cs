using System;
using GameServerStub;
using UnityEngine;
using Xunit;

// Jobs 16, 21, 22 and 23: the sprinkler, the pot, garden and table skins, the ladybugs.
public class GardenItemTests : GameFixture
{
	// pot 2's flowers growing unless told otherwise; the sprinkler ready
	Account StartWithGrowingFlowers(Action<Account> state = null, int growSeconds = 3000)
	{
		// Pot 2 is cooltime 6 and holds pods 5 to 8; pods 1 to 4 are pot 1's.
		return StartExisting(true, account => {
			account.Cooltimes[6] = new Cooltime { ItemId = 1001, End = DateTime.Now.AddHours(1), Total = 7200 };
			for (int pod = 1; pod <= 8; pod++) account.Flowers[pod].BloomSeconds = pod >= 5 ? growSeconds : 3000;
			state?.Invoke(account);
		});
	}

	/// <summary>
	/// The game keeps this setting under an encrypted key with an encrypted value; this reads it
	/// back in plain text.
	/// </summary>
	static string Secret(string key)
	{
		SimpleAES aes = new SimpleAES();
		return aes.Decrypt(Load.LoadString(aes.Encrypt(key)));
	}

	// Job 16: a ready sprinkler rains on every growing flower and waits its regen time; with nothing growing it says so
	[Theory]
	[InlineData(3000)]
	[InlineData(0)]
	public void SprinklerRainsOnGrowingFlowers(int growSeconds)
	{
		// With 0, pods 1 to 8 all have nothing left to grow.
		Account account = StartWithGrowingFlowers(a => { for (int pod = 1; pod <= 4; pod++) a.Flowers[pod].BloomSeconds = growSeconds; }, growSeconds);
		Host.Click("0_Sprinkler", "RainBtnTouch");

		// The rain takes 600 seconds off: 3000 - 600 = 2400.
		Assert.Equal(growSeconds == 0 ? 0 : 2400, account.Flowers[5].BloomSeconds);
		// The sprinkler is cooltime 1; its regen is an hour, 3600 seconds, with up to ten seconds
		// allowed for the test's own run.
		Assert.InRange(account.Cooltimes[1].Rest(DateTime.Now), growSeconds == 0 ? 0 : 3590, growSeconds == 0 ? 0 : 3600);
		if (growSeconds == 0) Assert.Equal(msystem.TextLoad(547), AlertText());
		else Assert.True(DateTime.Parse(msystem.LoadCoolTime(1)[2]) > DateTime.Now.AddMinutes(59));
	}

	[Fact]
	public void RainRefusedByTheServerResyncsTheSprinkler()
	{
		Account account = StartWithGrowingFlowers();
		// Changed after the start, so the client still shows the sprinkler ready and only the
		// server knows otherwise.
		account.Cooltimes[1].End = DateTime.Now.AddMinutes(30);		// used on another device
		Host.Click("0_Sprinkler", "RainBtnTouch");

		Assert.Equal(3000, account.Flowers[5].BloomSeconds);
		Assert.Equal(msystem.TextLoad(105), AlertText());
		// The client takes the server's 30 minutes rather than keeping its own.
		Assert.True(DateTime.Parse(msystem.LoadCoolTime(1)[2]) > DateTime.Now.AddMinutes(29));
	}

	// the waiting sprinkler's window: an upgrade for coins (too few open the shop prompt), then the bigger one's speed-up
	[Theory]
	[InlineData(600)]
	[InlineData(100)]
	public void WaitingSprinklerIsUpgradedThenSpedUp(int coins)
	{
		Account account = StartWithGrowingFlowers(a => {
			a.Currencies[1] = coins;
			a.Cooltimes[1].End = DateTime.Now.AddMinutes(30);
		});
		Host.Click("0_Sprinkler", "RainBtnTouch");
		// Coins 1 is coins: the upgrade costs 500, so 600 leaves 100 and 100 is too few.
		Host.Click("Garden_ItemInfo(Clone)", "TouchedUpgradeBtn");
		Host.Click("confirm(Clone)", "Confirm");

		if (coins < 500) {
			Assert.Equal(msystem.TextLoad(31), GameObject.Find("confirm(Clone)").GetComponent<System_Confirm>().Label_Content.GetComponent<SysFontText>().Text);
			Assert.Equal(1, account.Cooltimes[1].ItemId);
			return;
		}
		Assert.Equal(2, account.Cooltimes[1].ItemId);
		Assert.Equal(100, account.Currencies[1]);
		Assert.Equal("2", msystem.LoadCoolTime(1)[5]);
		Host.Click("0_Sprinkler", "RainBtnTouch");		// the bigger sprinkler's rain: 20 minutes
		Assert.Equal(1800, account.Flowers[5].BloomSeconds);
		Host.Click("0_Sprinkler", "RainBtnTouch");
		Host.Click("Garden_ItemInfo(Clone)", "TouchedReduceCooltimeBtn");
		Host.Click("confirm(Clone)", "Confirm");
		Assert.Equal(0, account.Cooltimes[1].Rest(DateTime.Now));
		// The speed-up costs 3 stars: 10 - 3 = 7.
		Assert.Equal(7, account.Currencies[2]);
	}

	// the sprinkler's skins: a locked one is refused, a buyable one bought then worn; one the server already sold resyncs
	[Fact]
	public void SprinklerSkinIsBoughtAndWorn()
	{
		Account account = StartWithGrowingFlowers(a => a.Cooltimes[1].End = DateTime.Now.AddMinutes(30));
		Host.Click("0_Sprinkler", "RainBtnTouch");
		// Skin 10 is locked and answers with text 520.
		Host.Click("Garden_ItemInfo(Clone)", "TouchedItem", "10");
		Assert.Equal(msystem.TextLoad(520), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.Click("Garden_ItemInfo(Clone)", "TouchedItem", "2");
		Host.Click("confirm_money(Clone)", "Confirm");
		Assert.Contains(31, account.Bought);
		// The skin costs 5 stars: 10 - 5 = 5.
		Assert.Equal(5, account.Currencies[2]);
		// Touching a skin already owned asks to wear it instead of buying it.
		Host.Click("Garden_ItemInfo(Clone)", "TouchedItem", "2");
		Host.Click("confirm(Clone)", "Confirm");

		Assert.Equal("sprinkler_02", Secret("KEY-SprinkerImage"));
		Assert.Equal("sprinkler_02", GameObject.Find("0_Sprinkler").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal(msystem.TextLoad(519), AlertText());
	}

	[Fact]
	public void SkinTheServerAlreadySoldResyncsTheFlags()
	{
		Account account = StartWithGrowingFlowers(a => a.Cooltimes[1].End = DateTime.Now.AddMinutes(30));
		// Added after the start, so the client still offers the skin for sale.
		account.Bought.Add(31);		// bought on another device
		Host.Click("0_Sprinkler", "RainBtnTouch");
		Host.Click("Garden_ItemInfo(Clone)", "TouchedItem", "2");
		Host.Click("confirm_money(Clone)", "Confirm");

		// The refused purchase leaves the stars at 10, and the client's flag for item 31 becomes
		// "1".
		Assert.Equal(10, account.Currencies[2]);
		Assert.Equal(msystem.TextLoad(105), AlertText());
		Assert.Equal("1", msystem.LoadSeedShopData()[31]);
	}

	// Job 21: pot 1's skin bought for coins, then worn; a locked one refused
	[Fact]
	public void PotSkinIsBoughtAndWorn()
	{
		Account account = StartWithGrowingFlowers();
		Host.Click("Pot1", "TouchedPot");
		Host.Click("Garden_PotInfo(Clone)", "ChangePotImage");
		Host.Click("Garden_Pot_List(Clone)", "TouchedItem", "11");
		Assert.Equal(msystem.TextLoad(520), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.Click("Garden_Pot_List(Clone)", "TouchedItem", "4");
		Host.Click("confirm_money(Clone)", "Confirm");
		Host.Click("Garden_Pot_List(Clone)", "TouchedItem", "4");
		Host.Click("confirm(Clone)", "Confirm");

		Assert.Contains(32, account.Bought);
		// The pot skin costs all 500 coins.
		Assert.Equal(0, account.Currencies[1]);
		Assert.Equal("pot_02_1", Secret("KEY-PotImage-1"));
		Assert.Equal("pot_02_1", GameObject.Find("Pot1").GetComponent<tk2dSprite>().spriteName);
	}

	// Job 22: a garden background bought for stars and set up with its bundle; a locked table refused
	[Fact]
	public void GardenBackgroundIsBoughtAndSetUp()
	{
		Account account = StartWithGrowingFlowers();
		Host.Click("GardenBG_EditBtn", "ChangeGardenBG");
		Host.Click("GardenBG_List(Clone)", "TouchedItem", "9");
		Assert.Equal(msystem.TextLoad(520), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.Click("GardenBG_List(Clone)", "TouchedItem", "7");
		Host.Click("confirm_money(Clone)", "Confirm");
		Host.Click("GardenBG_List(Clone)", "TouchedItem", "7");
		Host.Click("confirm(Clone)", "Confirm");

		Assert.Contains(33, account.Bought);
		// The background costs 5 stars; its bundle is saved into the device's folder.
		Assert.Equal(5, account.Currencies[2]);
		Assert.Equal("1", Secret("KEY-GardenBG_ID"));
		Assert.Equal("1", Memory.Instance.garden_bg_id);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Device, "garden_bg_1.unity3d")));
	}

	// Job 23: a ladybug shows once its cooltime is over; caught, it brings coins (the big one coins or stars) and waits again
	[Theory]
	[InlineData("Ladybug_Small", 10)]
	[InlineData("Ladybug_Big", 11)]
	public void LadybugIsCaught(string bug, int cooltime)
	{
		// The cooltime ended a second ago, so the ladybug is due.
		Account account = StartWithGrowingFlowers(a => a.Cooltimes[cooltime] = new Cooltime { ItemId = 1, End = DateTime.Now.AddSeconds(-1), Total = 1 });
		PlayMakerFSM fsm = GameObject.Find(bug).GetComponent<PlayMakerFSM>();
		// The cap of 100 keeps a bug that never appears from hanging the test.
		for (int tries = 0; tries < 100 && fsm.Fsm.LastEvent != "next"; tries++) Host.Click(bug, "SetPos");	// as its FSM asks where to appear
		Host.Click(bug, "Touched");

		// The account starts with 500 coins and 10 stars, 510 in all; more than that means the
		// catch paid.
		Assert.True(account.Currencies[1] + account.Currencies[2] > 510);
		// The client's saved currencies match the server's.
		Assert.Equal(new[] { account.Currencies[1], account.Currencies[2] }, new[] { msystem.LoadUserData()[1], msystem.LoadUserData()[2] });
		Assert.True(account.Cooltimes[cooltime].Rest(DateTime.Now) > 0);
		Host.Click(bug, "SetPos");
		Assert.Equal("back", fsm.Fsm.LastEvent);		// not again before its cooltime is over
	}
}
