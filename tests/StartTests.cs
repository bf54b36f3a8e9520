using OwlDataAssetComponent;
using UnityEngine;
using Xunit;

// Job 1: a new device starts at 0_logo, agrees to the download, gets the data and reaches the title.
public class StartTests : GameFixture
{
	[Fact]
	public void NewDeviceDownloadsTheDataAndReachesTheTitle()
	{
		// Device starts empty, so the download consent is asked.
		Host.Start(Device, Log.Add);
		Assert.Equal("1_update", Host.Scene);
		Host.Click("confirm(Clone)", "Confirm");		// the download consent (TL 6)

		Assert.Equal("2_title", Host.Scene);
		title_main title = GameObject.Find("TitlePanel").GetComponent<title_main>();
		Assert.Equal("Ver. 1.0.0 (10) <<Test>>", title.ClientVersionObj.Text);
		Assert.Equal("Contents Ver. 1.0.0", title.ContentVersionObj.Text);
		Assert.Equal("http://127.0.0.1:8460/game", Memory.Instance.serverUrl);
		Assert.Equal("http://127.0.0.1:8460/res", Memory.Instance.serverUrl_Resource);
		Assert.Contains("db_story_detail", OwlDataAssetManager.Instance.GetStringDataAll("db_list", "db_name"));
		Assert.Equal("100", Memory.Instance.garden_table_id);		// the default table, its bundle loaded
		// The downloaded bundle is kept on the device for later starts.
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Device, "Database.unity3d")));
		Assert.True(Load.LoadBool("AgreeAssetDownload2"));
	}

	[Fact]
	public void RefusingTheDownloadQuits()
	{
		Host.Start(Device, Log.Add);
		Host.Click("confirm(Clone)", "CloseWin");

		Assert.True(UnityStub.Engine.QuitRequested);
		Assert.False(Load.LoadBool("AgreeAssetDownload2"));
	}

	[Fact]
	public void AnotherAppVersionAsksForTheUpdate()
	{
		// Any version other than the app's own triggers the update request. It is restored in
		// finally for later tests.
		Server.Version = "2.0.0";
		try {
			Host.Start(Device, Log.Add);
			Host.Click("confirm(Clone)", "Confirm");
			Assert.Equal("1_update", Host.Scene);
			Assert.Equal(msystem.TextLoad(1), GameObject.Find("alert(Clone)").GetComponent<alertWin>().Label_Content.Text);

			Host.Click("alert(Clone)", "CloseWin");		// type 2: the store page
			Assert.Contains("[OpenURL] " + msystem.SettingLoad("UpdateLink_ANDROID"), Log);
		} finally {
			Server.Version = "1.0.0";
		}
	}

	// the app's version file missing: the start stops at the server state notice, as for the server's "0"
	[Fact]
	public void MissingAppVersionShowsTheServerState()
	{
		// Version.cfg fails only while ReachTitle runs.
		WhileFailing("Version.cfg", ReachTitle);
		Assert.Equal("1_update", Host.Scene);
		Assert.Equal("show_win", GameObject.Find("serverstate(Clone)").GetComponent<PlayMakerFSM>().Fsm.LastEvent);
	}

	// the content version file missing: the consent is asked and the data downloaded up to the title
	[Fact]
	public void MissingContentVersionStillReachesTheTitle()
	{
		// Without the content version, the full download still runs.
		WhileFailing("Con_Version.cfg", ReachTitle);
		Assert.Equal("2_title", Host.Scene);
	}
}
