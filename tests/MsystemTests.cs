/*
 * Checks msystem's static rules against the player state in Memory.Instance and the master data
 * tables. The static constructor runs once: it zips the Database folder into a temporary bundle,
 * opens it through WWW, and hands each table to OwlDataAssetManager. The instance constructor runs
 * before every test and rewrites the Memory fields. Each test therefore starts with 500 coins, 20
 * stars, four of mandrake 1 and one of mandrake 2, exploration 1 done, and empty cooltime and
 * flower slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using OwlDataAssetComponent;
using UnityEngine;
using Xunit;

// msystem's rules over the player's local mirror (Memory) and the master data, loaded as the game does: Database.unity3d → UpdateDB.
public class MsystemTests
{
	static MsystemTests()
	{
		// Paths start from this source file's folder, so 001_Assets is found whatever the working
		// directory is.
		string assets = Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "001_Assets");
		UnityStub.Engine.ResourcesPath = Path.Combine(assets, "Resources");
		string bundle = Path.Combine(Path.GetTempPath(), "msystem-tests-Database.unity3d");
		// ZipFile.CreateFromDirectory throws if the target exists, so a bundle left by an earlier
		// run is removed first.
		File.Delete(bundle);
		ZipFile.CreateFromDirectory(Path.Combine(assets, "Database"), bundle);
		AssetBundle database = new WWW("file://" + bundle).assetBundle;
		// db_list has to be loaded before the loop, because its db_name column names every other
		// table to load.
		OwlDataAssetManager.Instance.UpdateDB(database, "db_list");
		foreach (string table in OwlDataAssetManager.Instance.GetStringDataAll("db_list", "db_name"))
			OwlDataAssetManager.Instance.UpdateDB(database, table);
	}

	/// <summary>
	/// CallerFilePath fills in the calling source file's path at the call site.
	/// </summary>
	static string SourceFile([CallerFilePath] string file = null) { return file; }

	public MsystemTests()
	{
		Memory.Instance.LoadUserData = "0,500,20,0,0,0,0,0,3";
		Memory.Instance.LoadBookDataNormal = DataSlotList.Parse("1:4:11,2:1:12");
		Memory.Instance.LoadBookDataRare = DataSlotList.Parse("");
		Memory.Instance.LoadMandrake3 = "";
		Memory.Instance.LoadTamhumData = "1:1:21";
		// Forty zeros joined with commas, one for each illust slot.
		Memory.Instance.LoadIllustData = string.Join(",", new int[40]);
		// Fifty-one null slots; slot 6 stays null, which the cooltime test relies on.
		Memory.Instance.LoadCoolTime = new string[51];
		Memory.Instance.LoadFlowerData = new string[51];
	}

	[Theory]
	[InlineData(1, 120, true, 620)]		// a reward adds
	[InlineData(2, 5, true, 25)]
	[InlineData(1, 380, false, 380)]	// after a purchase the server's balance replaces it
	[InlineData(8, 0, false, 0)]
	public void ChangeUserDataAddsOrSets(int kind, int value, bool adding, int expected)
	{
		msystem.ChangeUserData(kind, value, adding);

		Assert.Equal(expected, msystem.LoadUserData()[kind]);
		// Checks that the other currency is untouched: for kind 1 the stars stay at 20, and for
		// any other kind the coins stay at 500.
		Assert.Equal(kind == 1 ? 20 : 500, msystem.LoadUserData()[kind == 1 ? 2 : 1]);
	}

	[Theory]
	[InlineData("600", "3600", "1001", "1", "1")]	// a timed seed: 50 minutes done, 10 left
	[InlineData("0", "0", "2", "2", "0")]			// untimed: ends now
	[InlineData("30", "30", "3005", "5", "1")]
	public void SaveCoolTimeFromServerComputesStartEndAndTimedFlag(string rest, string total, string item, string group, string timed)
	{
		DateTime before = DateTime.Now;
		// In the first row, rest 600 and total 3600 give an end about 600 s from now and a start
		// 3600 s before that end. The rows expect a group equal to the item modulo 1000 (1001 → 1,
		// 3005 → 5), and a timed flag that is 0 only when total is 0.
		msystem.SaveCoolTimeFromServer(5, rest, total, item);

		string[] cooltime = msystem.LoadCoolTime(5);
		DateTime end = DateTime.Parse(cooltime[2]);
		Assert.InRange((end - before).TotalSeconds, double.Parse(rest) - 1, double.Parse(rest) + 1);
		Assert.Equal(double.Parse(total), (end - DateTime.Parse(cooltime[1])).TotalSeconds);
		Assert.Equal(new[] { group, timed, item }, new[] { cooltime[3], cooltime[4], cooltime[5] });
		Assert.Null(msystem.LoadCoolTime(6));
	}

	[Fact]
	public void ChangeFlowerTimeBloomsEndTimeAfterPlanting()
	{
		DateTime planted = new DateTime(2015, 3, 1, 10, 0, 0);
		// The row stores 5400 s after the planting time as its end, at index 2; the other
		// arguments come back in order at indexes 0, 1 and 3 to 6.
		msystem.ChangeFlowerTime("9001", "7", planted.ToString(), 5400, 2, 0, 1, "7200");

		string[] flower = msystem.LoadFlowerTime("7");
		Assert.Equal(planted.AddSeconds(5400), DateTime.Parse(flower[2]));
		Assert.Equal(new[] { "9001", "7", "2", "0", "1", "7200" }, new[] { flower[0], flower[1], flower[3], flower[4], flower[5], flower[6] });
	}

	[Theory]
	[InlineData("-", "-", "-", "1", true)]		// "-" = no condition
	[InlineData("0", "1", "1", "1", true)]		// Carrot owned, exploration 1 done
	[InlineData("0", "3", "-", "1", false)]	// mandrake 3 not owned
	[InlineData("1", "1", "-", "1", false)]	// the rare Carrot not owned
	[InlineData("-", "-", "2", "1", false)]	// exploration 2 not done
	[InlineData("-", "-", "-", "0", true)]		// a one-shot not yet done
	public void CheckJoGunChecksMandrakeAndExplorations(string mand_type, string mand_id, string tam, string limit, bool expected)
	{
		// The row copies a master data row's check columns, where "-" means that column sets no
		// condition.
		Dictionary<string, string> row = new Dictionary<string, string> {
			{ "id", "3" }, { "limit", limit }, { "check_mand_type", mand_type }, { "check_mand_id", mand_id },
			{ "check_tam_1", "-" }, { "check_tam_2", tam }, { "check_tam_3", "-" } };
		Assert.Equal(expected, msystem.CheckJoGun(row));

		msystem.SaveTamhumData(3);	// once done, a one-shot can't be started again, a repeatable one can
		// After exploration 3 is recorded, a row with limit "0" fails; other rows keep their first
		// result.
		Assert.Equal(expected && limit != "0", msystem.CheckJoGun(row));
	}

	[Fact]
	public void MasterCheckComparesTheCountWithMasterCount()
	{
		// Mandrake 1 starts at a count of 4, and the master count is 5; adding one below reaches
		// it. Mandrake 4 is not in the book at all.
		Assert.False(msystem.GetMandMasterCheck(1));	// 4 of 5
		msystem.SaveMandrakeCount(0, 1, 1);
		Assert.True(msystem.GetMandMasterCheck(1));
		Assert.False(msystem.GetMandMasterCheck(4));
	}

	[Fact]
	public void MandrakeListCreateListsTheSeedGroupsNormalThenRare()
	{
		List<string> mandrakes = new List<string>();
		foreach (Dictionary<string, string> mand in msystem.MandrakeListCreate("1").Values)
			mandrakes.Add(mand["type"] + ":" + mand["id"]);

		Assert.Equal(new[] { "0:1", "0:2", "0:3", "1:1" }, mandrakes);
		Assert.Equal(2, msystem.MandrakeListCreate("2").Count);		// the radish and its rare
	}

	[Theory]
	[InlineData("0", "0", true)]
	[InlineData("1", "2", true)]		// normal mandrake 2 owned
	[InlineData("1", "3", false)]
	[InlineData("2", "1", true)]		// 1 illust (exploration 1 done)
	[InlineData("2", "2", false)]
	[InlineData("3", "1", true)]		// exploration 1 done
	[InlineData("3", "3", false)]
	[InlineData("5", "31", false)]		// not bought yet
	[InlineData("9", "1", false)]		// unknown condition stays locked
	public void CheckSlotUnLockEvaluatesTheCondition(string condition, string value, bool expected)
	{
		Assert.Equal(expected, msystem.CheckSlotUnLock(condition, value));
	}

	[Fact]
	public void BoughtSkinUnlocks()
	{
		// Buying skin 31 marks only its own slot, so slot 32 stays "0".
		msystem.SaveSeedShopData(31);
		Assert.True(msystem.CheckSlotUnLock("5", "31"));
		Assert.Equal("0", msystem.LoadSeedShopData()[32]);
	}
}
