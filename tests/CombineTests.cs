using System;
using GameServerStub;
using UnityEngine;
using Xunit;

// Jobs 27 to 30: unlocking combine, the material gacha, mixing mandrakes, combining and selling materials.
public class CombineTests : GameFixture
{
	// an account that has explored (one illust), with combine open unless told otherwise
	Account StartWithCombine(Action<Account> state = null, bool open = true)
	{
		// Explore entry 1 gives the one illust combine asks for; cooltime 4 marks combine as open,
		// and ending a second ago leaves the free draw ready.
		Account account = StartExisting(true, a => {
			a.Add(a.Explore, 1, 1, 1);
			if (open) a.Cooltimes[4] = new Cooltime { ItemId = 0, End = DateTime.Now.AddSeconds(-1), Total = 0 };
			state?.Invoke(a);
		});
		Host.Click("sceneControl", "Open_Combine_Main");
		// The tutorial does not always appear; it is dismissed only when present so the clicks
		// reach Combine_Panel.
		if (GameObject.Find("tutorial(Clone)") != null) Host.Click("tutorial(Clone)", "DetailNext");
		return account;
	}

	// Job 27: combine opens for its price once an illust is had
	[Fact]
	public void CombineIsUnlocked()
	{
		Account account = StartWithCombine(null, false);
		Host.Click("Combine_Panel(Clone)", "OpenCombineSystem");

		Assert.True(account.Cooltimes.ContainsKey(4));
		// Coins start at 500 and the unlock costs 300: 500 − 300 = 200.
		Assert.Equal(200, account.Currencies[1]);
		Assert.NotNull(msystem.LoadCoolTime(4));
		Assert.Equal(msystem.TextLoad(354), AlertText());
	}

	// Job 28: the free draw after the cooltime, a paid draw, a ticket's draw; each material lands on the server
	[Theory]
	[InlineData("GetMaterialItem", "Gacha_1", 500, 10)]
	[InlineData("GetMaterialItem", "Gacha_2", 500, 5)]
	[InlineData("GetMaterialItemTicket", "Ticket_B", 500, 10)]
	public void MaterialIsDrawn(string method, string button, int coins, int stars)
	{
		// One ticket 141 is given; only the ticket draw uses it, so the gacha rows end with it
		// still held.
		Account account = StartWithCombine(a => a.Add(a.Inventory, 141, 1, 7));
		Host.Click("Combine_Panel(Clone)", method, button);
		Host.Click(button == "Ticket_B" ? "confirm(Clone)" : "confirm_money(Clone)", "Confirm");
		Host.Wait(3);		// the gacha effect

		int drawn = 0;
		foreach (Slot slot in account.Materials.Values) drawn += slot.Count;
		// A draw yields one or two materials.
		Assert.InRange(drawn, 1, 2);
		// The free draw costs nothing (500 coins, 10 stars) and Gacha_2 costs 5 stars (10 − 5 =
		// 5).
		Assert.Equal(new[] { coins, stars }, new[] { account.Currencies[1], account.Currencies[2] });
		Assert.Equal(button == "Ticket_B" ? 0 : 1, account.Inventory[141].Count);
		if (button == "Gacha_1") Assert.True(account.Cooltimes[4].Rest(DateTime.Now) > 0);		// the next free one later
		Assert.NotNull(GameObject.Find("NewFindMandPanel(Clone)"));
	}

	// the cap on a material, no ticket, and a paid draw too dear
	[Theory]
	[InlineData("GetMaterialItem", "Gacha_1", 395)]
	[InlineData("GetMaterialItemTicket", "Ticket_S", 389)]
	public void DrawIsRefused(string method, string button, int text)
	{
		// 99 of material 1 is the cap that gives 395; the Ticket_S row holds none of its ticket
		// and gets 389.
		Account account = StartWithCombine(a => { if (text == 395) a.Add(a.Materials, 1, 99, 5); });
		Host.Click("Combine_Panel(Clone)", method, button);

		Assert.Equal(msystem.TextLoad(text), AlertText());
		Assert.Equal(text == 395 ? 99 : 0, account.Materials.ContainsKey(1) ? account.Materials[1].Count : 0);
	}

	// Job 29: the mix of mandrake 1 from two leaves and a flower; too few materials hide the button
	[Fact]
	public void MandrakeIsMixed()
	{
		// Mandrake 1 takes two of material 1 and one of material 2; with exactly these the button
		// shows.
		Account account = StartWithCombine(a => {
			a.Add(a.BookNormal, 1, 1, 3);
			a.Add(a.Materials, 1, 2, 4);
			a.Add(a.Materials, 2, 1, 5);
		});
		Host.Click("Combine_Panel(Clone)/ItemPrefab(Clone)/0", "TouchedItem");
		Assert.True(GameObject.Find("Combine_Info(Clone)").GetComponent<combine_info>().Button_Combine.activeSelf);
		Host.Click("Combine_Info(Clone)", "CombineMandrake");

		Assert.Equal(1, account.BookMix[1].Count);
		Assert.Equal(new[] { 0, 0 }, new[] { account.Materials[1].Count, account.Materials[2].Count });
		// The mix costs 100 coins: 500 − 100 = 400.
		Assert.Equal(400, account.Currencies[1]);
		Assert.Equal(1, msystem.GetMandCount(2, 1));
		Assert.NotNull(GameObject.Find("NewFindMandPanel(Clone)"));
	}

	[Fact]
	public void TooFewMaterialsCannotMix()
	{
		// Only one of material 1 against the two needed.
		Account account = StartWithCombine(a => { a.Add(a.BookNormal, 1, 1, 3); a.Add(a.Materials, 1, 1, 4); });
		Host.Click("Combine_Panel(Clone)/ItemPrefab(Clone)/0", "TouchedItem");

		Assert.False(GameObject.Find("Combine_Info(Clone)").GetComponent<combine_info>().Button_Combine.activeSelf);
	}

	// Job 30: two roots combined into their flowers, three leaves into the client's draw; materials sold for their price; too few, and selling none
	[Fact]
	public void MaterialsAreCombinedAndSold()
	{
		Account account = StartWithCombine(a => { a.Add(a.Materials, 1, 5, 4); a.Add(a.Materials, 3, 2, 6); });
		Host.Click("Combine_Panel(Clone)", "OpenMaterialInven");
		Host.Click("Combine_Inven(Clone)/Object_Grid/2", "CombineMaterial");		// two roots for a star: four flowers
		Host.Click("Meterial_Combine(Clone)", "ConfirmCombineItem");
		// Two roots cost a star: stars 10 − 1 = 9, and material 2 goes from 0 to 4.
		Assert.Equal(new[] { 0, 4, 9 }, new[] { account.Materials[3].Count, account.Materials[2].Count, account.Currencies[2] });
		Assert.Equal(4, Memory.Instance.MaterialData.Get(2));
		Host.Click("NewFindMandPanel(Clone)", "CloseWin");
		Host.Click("Combine_Inven(Clone)/Object_Grid/0", "CombineMaterial");
		Host.Click("Meterial_Combine(Clone)", "ConfirmCombineItem");
		// Three leaves used, 5 − 3 = 2 left; the draw puts one material on 2 or 3, so the two
		// together go from 4 to 5.
		Assert.Equal(2, account.Materials[1].Count);
		Assert.Equal(5, account.Materials[2].Count + account.Materials[3].Count);
		Host.Click("NewFindMandPanel(Clone)", "CloseWin");
		Host.Click("Combine_Inven(Clone)/Object_Grid/0", "CombineMaterial");
		Host.Click("Meterial_Combine(Clone)", "ConfirmCombineItem");
		// Two leaves left are too few for another combination: 375.
		Assert.Equal(msystem.TextLoad(375), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.Click("Meterial_Combine(Clone)", "CloseWin");

		Host.Click("Combine_Inven(Clone)/Object_Grid/0", "SellingMaterial");
		Host.Click("Meterial_Sell(Clone)", "ConfirmSellItem");
		// Confirming with nothing added to sell gives 370.
		Assert.Equal(msystem.TextLoad(370), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.Click("Meterial_Sell(Clone)", "ITEM_SELL_ADD");
		Host.Click("Meterial_Sell(Clone)", "ITEM_SELL_ADD");
		// Two leaves at 10 each: 500 − 50 + 20 = 470 coins.
		Host.Click("Meterial_Sell(Clone)", "ConfirmSellItem");
		Assert.Equal(0, account.Materials[1].Count);
		Assert.Equal(470, account.Currencies[1]);		// 50 for the combination, 20 for two leaves
		Assert.Equal(0, Memory.Instance.MaterialData.Get(1));
	}
}
