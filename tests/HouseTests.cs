using System;
using System.Linq;
using GameServerStub;
using UnityEngine;
using Xunit;

// Job 44: the town of the account's seed groups, its houses and the mix house, and the editor of its house list.
public class HouseTests : GameFixture
{
	// the town with the given seed groups bought (each shows a house)
	Account OpenTown(int groups, Action<Account> state = null)
	{
		Account account = StartExisting(true, a => {
			// Bought items 1 to groups are the seed groups, each showing one house.
			for (int group = 1; group <= groups; group++) a.Bought.Add(group);
			state?.Invoke(a);
		});
		Host.Click("sceneControl", "Open_House_Main");
		return account;
	}

	// the houses of the groups had, a house's mandrakes, and the mix house's block
	[Fact]
	public void TownShowsTheAccountsHouses()
	{
		// Mandrake 1 in the normal book and mix 1 in the mix book, so a house has a mandrake to
		// show.
		OpenTown(2, a => { a.Add(a.BookNormal, 1, 1, 1); a.Add(a.BookMix, 1, 1, 2); });
		House_Panel town = GameObject.Find("House_Panel(Clone)").GetComponent<House_Panel>();
		Assert.Equal(string.Format(msystem.TextLoad(499), 2), town.lbl_set_house_count.Text);
		Assert.True(town.obj_build.transform.GetChild(1).gameObject.activeSelf);
		Assert.False(town.obj_build.transform.GetChild(2).gameObject.activeSelf);
		Host.Click("House_Panel(Clone)/build/0", "TouchedHouse");
		Assert.Equal(OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_seed_list", "discript_1", "0"),
			GameObject.Find("House_Info(Clone)").GetComponent<House_Info>().Object_titleTxt.Text);
		Host.Click("House_Info(Clone)/Object_Mand_Grid/0", "ShowDetail");		// a mandrake had opens its book detail
		Assert.NotNull(Memory.Instance.UI_Layer_3.GetComponent<mandrakeDetail>());

		Host.Click("sceneControl", "Open_House_Mix");
		Host.Click("House_Panel_Mix(Clone)/map/0", "TouchedBlock");
		Assert.NotNull(GameObject.Find("HouseInfoMix(Clone)"));
	}

	[Fact]
	public void TooFewGroupsCannotBeEdited()
	{
		OpenTown(2);
		Host.Click("House_Panel(Clone)/build/EditMenu", "TouchedHouseEdit");
		// Two groups are too few for the editor; text 487 names the count.
		Assert.Equal(string.Format(msystem.TextLoad(487), 2), AlertText());
	}

	// the list edited: five houses in (one twice refused), a move past the top refused, too few refused, then saved
	[Fact]
	public void HouseListIsEditedAndSaved()
	{
		OpenTown(0, a => {		// twenty groups had by their mandrakes, as a player grows them
			// Mandrakes 1 and 4 plus 5 to 22 are 2 + 18 = 20 mandrakes, one group each.
			foreach (int mandrake in new[] { 1, 4 }.Concat(Enumerable.Range(5, 18))) a.Add(a.BookNormal, mandrake, 1, 100 + mandrake);
		});
		Host.Click("House_Panel(Clone)/build/EditMenu", "TouchedHouseEdit");
		Host.Wait(0.1f);		// the seed list fills on its first frame
		Assert.Equal(20, GameObject.Find("House_EditPanel(Clone)").GetComponent<House_EditPanel>().ListController.Capacity);
		foreach (int group in new[] { 3, 1, 2 }) {
			// Added in the order 3, 1, 2; house 0 is then group 3.
			Host.Click("House_EditPanel(Clone)", "SeedListTouch", "SeedListGrid/" + group + "/seed_icon");
			Host.Click("House_EditPanel(Clone)", "HouseIn");
		}
		// Group 3 is in the list already, so text 490 refuses it.
		Host.Click("House_EditPanel(Clone)", "SeedListTouch", "SeedListGrid/3/seed_icon");
		Host.Click("House_EditPanel(Clone)", "HouseIn");
		Assert.Equal(msystem.TextLoad(490), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.Click("House_EditPanel(Clone)", "HouseListTouch", "GridSetHouse/0/ngui");
		// House 0 is at the top, so text 495 refuses the move.
		Host.Click("House_EditPanel(Clone)", "HouseMoveUp");
		Assert.Equal(msystem.TextLoad(495), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		Host.Click("House_EditPanel(Clone)", "HouseMoveDown");		// group 3 after group 1
		// Three houses are too few to save (text 497); five are enough.
		Host.Click("House_EditPanel(Clone)", "HouseConfigConfirm");
		Assert.Equal(msystem.TextLoad(497), AlertText());
		Host.Click("alert(Clone)", "CloseWin");
		foreach (int group in new[] { 5, 4 }) {
			Host.Click("House_EditPanel(Clone)", "SeedListTouch", "SeedListGrid/" + group + "/seed_icon");
			Host.Click("House_EditPanel(Clone)", "HouseIn");
		}
		Host.Click("House_EditPanel(Clone)", "HouseConfigConfirm");

		// The saved list has blank places for houses not set; only the filled ones are compared.
		Assert.Equal(new[] { "1", "3", "2", "5", "4" }, Load.LoadStringArray("HOUSELIST").Where(h => h != "").ToArray());
		Assert.Equal(msystem.TextLoad(492), AlertText());
		Assert.Null(GameObject.Find("House_EditPanel(Clone)"));
		Assert.Equal(string.Format(msystem.TextLoad(499), 5), GameObject.Find("House_Panel(Clone)").GetComponent<House_Panel>().lbl_set_house_count.Text);
	}

	// a full list: a seed touched after a house leaves no house selected, so the house's Out, Up and Down go with it
	[Fact]
	public void SeedTouchedOnAFullListDropsTheHouseButtons()
	{
		OpenTown(0, a => {
			foreach (int mandrake in new[] { 1, 4 }.Concat(Enumerable.Range(5, 18))) a.Add(a.BookNormal, mandrake, 1, 100 + mandrake);
		});
		Host.Click("House_Panel(Clone)/build/EditMenu", "TouchedHouseEdit");
		Host.Wait(0.1f);
		// All twenty groups in, so the list has no room left.
		foreach (int group in Enumerable.Range(1, 20)) {
			Host.Click("House_EditPanel(Clone)", "SeedListTouch", "SeedListGrid/" + group + "/seed_icon");
			Host.Click("House_EditPanel(Clone)", "HouseIn");
		}
		Host.Click("House_EditPanel(Clone)", "HouseListTouch", "GridSetHouse/2/ngui");
		Host.Click("House_EditPanel(Clone)", "SeedListTouch", "SeedListGrid/5/seed_icon");

		House_EditPanel edit = GameObject.Find("House_EditPanel(Clone)").GetComponent<House_EditPanel>();
		Assert.False(edit.Button_House_In.activeSelf);		// no room for the seed
		Assert.False(edit.Button_House_Out.activeSelf);
		Assert.False(edit.Button_House_Up.activeSelf);
		Assert.False(edit.Button_House_Down.activeSelf);
	}
}
