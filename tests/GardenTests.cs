using System;
using GameServerStub;
using UnityEngine;
using Xunit;

// Jobs 14, 15, 17, 18, 19 and 20: planting, watering, harvesting, the new-mandrake popup and its rain, rare draws, pots.
public class GardenTests : GameFixture
{
	// pots 1 to 3 as the tutorial leaves them (pot 1 seeded for a day, pots 2 and 3 free), pot 2's first flower set
	Account StartInGarden(Action<Account> state = null, int mandrake = 0, int growSeconds = 0)
	{
		return StartExisting(true, account => {
			// Pots 2 and 3 are cooltimes 6 and 7; their seeds ended a second ago.
			account.Cooltimes[6] = new Cooltime { ItemId = 1001, End = DateTime.Now.AddSeconds(-1), Total = 1 };
			account.Cooltimes[7] = new Cooltime { ItemId = 1001, End = DateTime.Now.AddSeconds(-1), Total = 1 };
			// Pod 5's PodKey is kept so the server still knows the pod; only its flower is
			// replaced.
			account.Flowers[5] = new Flower { PodKey = account.Flowers[5].PodKey, MandrakeId = mandrake, Planted = DateTime.Now, BloomSeconds = growSeconds, Origin = growSeconds };
			state?.Invoke(account);
		});
	}

	void BuySeedForPot2(int slot)
	{
		Host.Click("Pot2", "TouchedPot");
		Host.Click("Shop_PotList(Clone)/Object_Grid/" + slot, "TouchedItem");
		// The detail view needs a moment to show before its Buy button takes a touch.
		Host.Wait(1);
		Host.Click("Object_Detail_view", "BuyItem");
		Host.Click("confirm_2btn(Clone)", "Confirm2");
	}

	// Job 14: a normal seed for coins, the client's random draw for stars, the running event's seed for free
	[Theory]
	[InlineData(2, 3001, 400, 10)]
	[InlineData(0, -1, 500, 7)]
	[InlineData(1, 2003, 500, 10)]
	public void SeedIsPlantedInAPot(int slot, int item, int coins, int stars)
	{
		Account account = StartInGarden();
		BuySeedForPot2(slot);

		Cooltime pot2 = account.Cooltimes[6];
		if (item > 0) Assert.Equal(item, pot2.ItemId);
		else Assert.InRange(pot2.ItemId, 1001, 1020);		// a seed of the grades the mystery seed draws from
		Assert.Equal(new[] { coins, stars }, new[] { account.Currencies[1], account.Currencies[2] });
		Assert.Equal(new[] { coins, stars }, new[] { msystem.LoadUserData()[1], msystem.LoadUserData()[2] });
		Assert.Equal(pot2.ItemId.ToString(), msystem.LoadCoolTime(6)[5]);
		// The seed list is keyed by the item id modulo 1000: 3001 gives "1".
		string seed = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", (pot2.ItemId % 1000).ToString())[0]["name"];
		Assert.Equal(string.Format(msystem.TextLoad(37), seed), AlertText());
		Assert.Null(GameObject.Find("Shop_PotList(Clone)"));
		if (slot == 1) Assert.False(UnDisposableObjectsManager.m_EventManager.IsItEventSeed(3));	// taken: once an account
	}

	// the server's answer when the client's view is stale: its currencies (511) or the pot's seed (537) are synced again
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void StaleViewIsSyncedFromTheServer(bool currency)
	{
		Account account = StartInGarden();
		// The server now holds 350 coins while the client still shows 500.
		if (currency) account.Currencies[1] = 350;		// spent on another device
		else account.Cooltimes[6].ItemId = 3002;
		BuySeedForPot2(2);

		// The pot keeps the ended seed 1001 when the currencies were stale, and shows the server's
		// 3002 otherwise.
		Assert.Equal(currency ? 1001 : 3002, account.Cooltimes[6].ItemId);
		Assert.Equal(msystem.TextLoad(38), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		if (currency) Assert.Equal(350, msystem.LoadUserData()[1]);
		else {
			Assert.Equal("3002", msystem.LoadCoolTime(6)[5]);
			// After text 38 closes, the resynced pot's seed is announced with text 105.
			Assert.Equal(msystem.TextLoad(105), AlertText());
		}
	}

	// the event seed's planting that never reaches the server: the loading closes, a message says so, the list closes
	[Fact]
	public void EventSeedWithoutTheServerSaysSo()
	{
		Account account = StartInGarden();
		Host.Click("Pot2", "TouchedPot");
		Host.Click("Shop_PotList(Clone)/Object_Grid/1", "TouchedItem");
		Host.Wait(1);
		Host.Click("Object_Detail_view", "BuyItem");
		// Only the confirmation reaches the failing page; the list and detail opened normally.
		WhileFailing("ChangeCoolTimeForEvent", () => Host.Click("confirm_2btn(Clone)", "Confirm2"));

		Assert.Equal(msystem.TextLoad(38), AlertText());
		Assert.Null(GameObject.Find("loading(Clone)"));
		Assert.Null(GameObject.Find("Shop_PotList(Clone)"));
		Assert.Equal(1001, account.Cooltimes[6].ItemId);
	}

	[Fact]
	public void TooFewCoinsForASeedOpenTheShopPrompt()
	{
		Account account = StartInGarden(a => a.Currencies[1] = 50);
		BuySeedForPot2(2);

		Assert.Equal(msystem.TextLoad(31), GameObject.Find("confirm(Clone)").GetComponent<System_Confirm>().Label_Content.GetComponent<SysFontText>().Text);
		// The planting with too few coins never reaches the server; the pot keeps its ended seed.
		Assert.Equal(1001, account.Cooltimes[6].ItemId);
	}

	// Job 15: watering cans from the inventory cut the flower's time; too few open the shop prompt; a refusal resyncs
	[Theory]
	[InlineData(3, 3, 2)]
	[InlineData(0, 0, 0)]
	[InlineData(3, 0, 0)]
	public void FlowerIsWatered(int clientCans, int serverCans, int cansAfter)
	{
		// The client's cans are set before the start; the server's count is changed after it, so
		// the two can differ.
		Account account = StartInGarden(a => a.Inventory[140].Count = clientCans, 1, 1200);
		account.Inventory[140].Count = serverCans;		// another device may have used them
		Host.Click("Pot2/Flower1", "TouchedFlower");
		Assert.Equal("1", GameObject.Find("FlowerInfo(Clone)").GetComponent<Garden_Flower_info>().Object_need_watercount.GetComponent<tk2dTextMesh>().text);
		Host.Click("FlowerInfo(Clone)", "UseWaterItem");

		Assert.Equal(cansAfter, account.Inventory[140].Count);
		Assert.Equal(cansAfter, msystem.GetItemHaveCount(140));
		Assert.Equal(cansAfter > 0, account.Flowers[5].BloomSeconds < 1200);
		if (clientCans == 0) Assert.Equal(msystem.TextLoad(78), GameObject.Find("confirm(Clone)").GetComponent<System_Confirm>().Label_Content.GetComponent<SysFontText>().Text);
	}

	// Jobs 17 and 18: a grown mandrake is harvested for its coins and the next crop the client picks; the first one
	// opens the new-mandrake popup, whose closing rains on every flower
	[Fact]
	public void GrownMandrakeIsHarvestedAndItsPopupRains()
	{
		Account account = StartInGarden(a => {
			a.Cooltimes[6].End = DateTime.Now.AddHours(1);		// the carrot seed still fresh: weeds only by its 5 % chance
			a.Flowers[9].BloomSeconds = 3000;
		}, 1, 0);
		// Pod 5 has 0 seconds left, so its mandrake is grown and the touch harvests it.
		Host.Click("Pot2/Flower1", "TouchedFlower");

		// The carrot brings 10 coins: 500 + 10 = 510.
		Assert.Equal(510, account.Currencies[1]);
		Assert.Equal(510, msystem.LoadUserData()[1]);
		Assert.Equal(1, account.BookNormal[1].Count);
		Flower next = account.Flowers[5];
		Assert.Contains(next.MandrakeId, new[] { 0, 1, 2, 3 });		// the carrot seed's mandrakes, or a weed
		Assert.Equal(next.MandrakeId.ToString(), msystem.LoadFlowerTime("5")[3]);
		NewFind_Mandrake popup = GameObject.Find("NewFindMandPanel(Clone)").GetComponent<NewFind_Mandrake>();
		Assert.Equal("Carrot", popup.Object_info_name.GetComponent<SysFontText>().Text);

		Host.Click("NewFindMandPanel(Clone)", "AcceptRain");
		// The popup's rain takes the setting's seconds off pod 9 on the server.
		Assert.Equal(3000 - int.Parse(msystem.SettingLoad("new_mandrake_rain_time")), account.Flowers[9].BloomSeconds);
		// The client's saved end for pod 9 also moves, to within 2400 seconds of now plus one for
		// the run.
		Assert.True(DateTime.Parse(msystem.LoadFlowerTime("9")[2]) < DateTime.Now.AddSeconds(2401));
	}

	[Fact]
	public void PotOfRipeFlowersIsHarvestedAtOnce()
	{
		Account account = StartInGarden(a => a.Cooltimes[7].End = DateTime.Now.AddHours(1));
		// These pod keys must survive the harvest: the flowers are replanted in the same pods.
		long[] keys = { account.Flowers[9].PodKey, account.Flowers[12].PodKey };
		Host.Click("Pot3", "TouchedPot");
		Assert.Equal("harvest_all", GameObject.Find("Pot3").GetComponent<PlayMakerFSM>().Fsm.LastEvent);
		for (int flower = 1; flower <= 4; flower++) Host.Click("Pot3", "HarvestAllRun", flower.ToString());	// as the pot's FSM runs them

		for (int pod = 9; pod <= 12; pod++) Assert.True(account.Flowers[pod].BloomSeconds > 0);		// all planted again
		Assert.Equal(keys, new[] { account.Flowers[9].PodKey, account.Flowers[12].PodKey });
		Assert.Equal(500, account.Currencies[1]);		// weeds bring nothing
	}

	// Job 19: with the radish mastered, the pot info draws the group's rare for stars; the server refuses too few stars
	[Theory]
	[InlineData(10, 5)]
	[InlineData(3, 3)]
	public void RareIsDrawnWithStars(int stars, int starsAfter)
	{
		Account account = StartInGarden(a => {
			a.Currencies[2] = stars;
			// Total 0 with its end now keeps pot 3 off a running seed timer.
			a.Cooltimes[7] = new Cooltime { ItemId = 3002, End = DateTime.Now, Total = 0 };	// the radish seed does not wither
			// Mandrake 4 had three times: the radish mastered.
			a.Add(a.BookNormal, 4, 3, 1);
			for (int pod = 9; pod <= 12; pod++) a.Flowers[pod].BloomSeconds = 600;
		});
		Host.Click("Pot3", "TouchedPot");
		Host.Click("Garden_PotInfo(Clone)", "GetRareMandrake");
		Host.Click("confirm_money(Clone)", "Confirm");

		// The draw costs 5 stars: 10 leaves 5, while 3 are refused and kept.
		Assert.Equal(starsAfter, account.Currencies[2]);
		Assert.Equal(stars == starsAfter ? 0 : 1, account.BookRare.ContainsKey(2) ? account.BookRare[2].Count : 0);
		if (stars == starsAfter) Assert.Equal(msystem.TextLoad(38), AlertText());
		else {
			Assert.Equal(1, msystem.GetMandCount(1, 2));
			Assert.NotNull(GameObject.Find("NewFindMandPanel(Clone)"));
		}
	}

	// the rare draw's own messages: a pot on its seed's timer, the radish not yet mastered, too few radishes, no rare left
	[Theory]
	[InlineData(3001, 3600, 0, 553)]
	[InlineData(3002, 0, 1, 551)]
	[InlineData(3002, 0, 2, 552)]
	[InlineData(3002, 0, 3, 554)]
	public void RareDrawSaysWhyNot(int seed, int timer, int radishes, int text)
	{
		StartInGarden(a => {
			a.Cooltimes[7] = new Cooltime { ItemId = seed, End = DateTime.Now.AddSeconds(timer), Total = timer };
			if (radishes > 0) a.Add(a.BookNormal, 4, radishes, 1);
			if (text == 554) a.Add(a.BookRare, 2, 1, 2);
			for (int pod = 9; pod <= 12; pod++) a.Flowers[pod].BloomSeconds = 600;
		});
		Host.Click("Pot3", "TouchedPot");
		Host.Click("Garden_PotInfo(Clone)", "GetRareMandrake");

		// Texts 553 and 554 show in the pot info's own label, the others in an alert.
		string shown = text >= 553 ? GameObject.Find("Garden_PotInfo(Clone)").GetComponent<Garden_Pot_rare>().Object_Disable_Text.Text : AlertText();
		// The format gets 3 and the radish count; a text without those placeholders is unchanged.
		Assert.Equal(string.Format(msystem.TextLoad(text), 3, radishes), shown);
	}

	// Job 20: pot 4 opens for coins; pot 5 wants stars the player lacks
	[Fact]
	public void PotIsBoughtOrTheShopPrompted()
	{
		Account account = StartInGarden();
		Host.Click("Pot4", "TouchedPotBuy");		// the Pot4_buy button's message goes to the pot
		Host.Click("open_pot(Clone)", "OpenCoin");
		Host.Click("confirm(Clone)", "Confirm");

		// Pot 4 is cooltime 8 and opens with seed 1001 for all 500 coins.
		Assert.Equal(1001, account.Cooltimes[8].ItemId);
		Assert.Equal(0, account.Currencies[1]);
		// A scale of one shows the pot and zero hides its buy button.
		Assert.Equal(Vector3.one, GameObject.Find("Pot4").transform.localScale);
		Assert.Equal(Vector3.zero, GameObject.Find("Pot4_buy").transform.localScale);

		Host.Click("Pot5", "TouchedPotBuy");
		Host.Click("open_pot(Clone)", "OpenStar");
		Host.Click("confirm(Clone)", "Confirm");
		Assert.Equal(msystem.TextLoad(32), GameObject.Find("confirm(Clone)").GetComponent<System_Confirm>().Label_Content.GetComponent<SysFontText>().Text);
		// The refused pot 5 gets no cooltime 9.
		Assert.False(account.Cooltimes.ContainsKey(9));
	}
}
