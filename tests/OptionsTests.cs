using System.Linq;
using System.Reflection;
using GameServerStub;
using UnityEngine;
using Xunit;

// Jobs 9, 10, 12, 42, 43 and the tutorial replay: options, the way back to the title, notices, help and staff credits.
public class OptionsTests : GameFixture
{
	// what the sound channels play now
	static AudioSource[] Channels()
	{
		// Reads the private field by name, so renaming it in SoundManager breaks every test that
		// uses this.
		return (AudioSource[])typeof(SoundManager).GetField("channels", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SoundManager.GetSingleton());
	}

	// Job 9: each setting is saved where the code keeps it and reaches the sound channels; push goes through the server
	[Fact]
	public void OptionsAreSavedAndHeard()
	{
		Account account = StartExisting();
		Host.Click("sceneControl", "Open_GameOption");
		Menu_Config config = GameObject.Find("GameOption(Clone)").GetComponent<Menu_Config>();
		System_Sound sound = GameObject.Find("soundControl").GetComponent<System_Sound>();
		Assert.Equal(string.Format(msystem.TextLoad(244), "1.0.0", "1.0.0", account.ServiceKey), config.Version_Label.Text);
		// One click each turns every setting off from its default on.
		foreach (string toggle in new[] { "Config_SE", "Config_BGM", "Config_VOICE", "Config_PUSH" }) Host.Click("GameOption(Clone)", toggle);

		// Voice is saved through Storage, while the other three go through Load's bool keys.
		Assert.False(Load.LoadBool("SET_SE") || Load.LoadBool("SET_BGM") || (bool)Storage.Load("SET_VOICE", null) || Load.LoadBool("SET_PUSH"));
		Assert.False(config.Toggle_SE.value || config.Toggle_PUSH.value);
		Assert.False(account.Push);
		Assert.Equal(0f, Memory.Instance.VolumeVOICE);
		Assert.Equal(0f, Channels()[Memory.Instance.MainBGM_Chanel].volume);		// the garden's music, silenced
		// The buttons' click still plays, but at volume 0.
		Assert.Contains(Channels(), c => c != null && c.clip == sound.SE[2] && c.isPlaying && c.volume == 0f);	// the buttons' sound, silent
		// Typing only moves the slider. The Config_BGM_Volume click is what saves the value and
		// applies it.
		Host.TypeText("GameOption(Clone)/Slider_BGM", "0.3");
		Host.Click("GameOption(Clone)", "Config_BGM_Volume");
		Assert.Equal(0.3f, (float)Storage.Load("SET_BGM_VOLUME", 0f));
		Assert.Equal(0.3f, Channels()[Memory.Instance.MainBGM_Chanel].volume);
		Host.Click("GameOption(Clone)", "Config_PUSH");
		Assert.True(account.Push && Load.LoadBool("SET_PUSH"));

		Host.Click("GameOption(Clone)", "ContectUS");
		Host.Click("GameOption(Clone)", "OnClickProvision3");
		Assert.Contains(Log, l => l.StartsWith("[OpenURL] mailto:" + msystem.SettingLoad("question_send_email") + "?subject="));
		Assert.Contains("[OpenURL] http://provision.example/privacypolicy", Log);
	}

	[Fact]
	public void PushChangeFailsWhenTheServerDoesNotAnswer()
	{
		StartExisting();
		Host.Click("sceneControl", "Open_GameOption");
		// Restarted in finally so that later tests find the server up even if the click throws.
		Server.Stop();
		try {
			Host.Click("GameOption(Clone)", "Config_PUSH");
		} finally {
			Server.Start();
		}
		Assert.Equal(msystem.TextLoad(161), AlertText());
		// The failed request leaves the push setting as it was.
		Assert.True(Load.LoadBool("SET_PUSH"));
	}

	// Job 10: back to the title, downloading again or adding the voices on the way
	[Theory]
	[InlineData("OnExitButtonClicked")]
	[InlineData("ReDownloadAsset")]
	[InlineData("ConfirmDownloadFullVoice")]
	public void OptionsLeadBackToTheTitle(string button)
	{
		StartExisting();
		System.Collections.Generic.List<string> requests = new System.Collections.Generic.List<string>();
		// Every request is recorded, so the test can tell which files the way back downloaded.
		Server.Log = requests.Add;
		Host.Click("sceneControl", "Open_GameOption");
		Host.Click("GameOption(Clone)", button);
		if (button == "OnExitButtonClicked") Host.Click("GameOption(Clone)", "GoToTitle");	// what the window's exit_game animation sends
		if (button == "ConfirmDownloadFullVoice") Host.Click("confirm(Clone)", "Confirm");
		if (button == "ReDownloadAsset") {
			Assert.Equal("1_update", Host.Scene);
			Host.Click("confirm(Clone)", "Confirm");		// the forced download asks again
		}

		Assert.Equal("2_title", Host.Scene);
		// The title is reached with the session cleared.
		Assert.Null(Memory.Instance.user_nick);
		Server.Log = null;
		// Only the voice option fetches the voice list, and only the re-download fetches the
		// database again.
		Assert.Equal(button == "ConfirmDownloadFullVoice", requests.Any(r => r.Contains("/VoiceList.cfg")));
		Assert.Equal(button == "ReDownloadAsset", requests.Any(r => r.Contains("/Database.unity3d")));
	}

	// Job 12: the title's notices in turn (the store notice skipped for this version), one's link, not again today;
	// the news site; the notices in the game
	[Fact]
	public void NoticesShowInTurnUntilNotToday()
	{
		ReachTitle();
		title_notice notice = GameObject.Find("NoticePanel(Clone)").GetComponent<title_notice>();
		Assert.False(notice.notice_view_btn.activeSelf);		// notice 1 has no link
		Host.Click("NoticePanel(Clone)", "NextLoadNotice");
		Assert.True(notice.notice_view_btn.activeSelf);
		Host.Click("NoticePanel(Clone)", "LinkNoticeImage");
		Assert.Contains("[OpenURL] " + msystem.SettingLoad("notice_site_url"), Log);
		Host.Click("NoticePanel(Clone)", "notToday");
		Host.Click("NoticePanel(Clone)", "CloseWin");
		Host.Click("TitlePanel", "OpenNotice");
		Assert.Equal(msystem.SettingLoad("notice_site_url"), GameObject.Find("web_view(Clone)").GetComponent<WebViewer>().TargetUrl);

		Relaunch();
		Assert.Equal("2_title", Host.Scene);
		Assert.Null(GameObject.Find("NoticePanel(Clone)"));
		// Date parts are not zero-padded, e.g. 2015-3-1.
		Assert.Equal(string.Format("{0}-{1}-{2}", System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day), Load.LoadString("todaynotice"));
		Assert.NotNull(GameObject.Find("PrivacyObj(Clone)"));		// not agreed to this privacy version
	}

	[Fact]
	public void NoticesInTheGameHaveNoNotToday()
	{
		StartExisting();
		Host.Click("sceneControl", "Open_Menu_Panel");
		Host.Click("Menu_Panel(Clone)", "TouchedMenu", "Menu_notice");

		title_notice notice = GameObject.Find("InGameNotice(Clone)").GetComponent<title_notice>();
		Assert.False(notice.notoday_check.activeSelf);
		Host.Click("InGameNotice(Clone)", "NextLoadNotice");
		Host.Click("InGameNotice(Clone)", "NextLoadNotice");
		// Two clicks pass the last notice, which closes the window.
		Assert.Null(GameObject.Find("InGameNotice(Clone)"));		// past the last one
	}

	// Job 42: an entry read is marked in HELPCHECKED and leaves the counts; the tutorial replays and returns to the garden
	[Fact]
	public void HelpEntryReadAndTutorialReplayed()
	{
		Account account = StartExisting();
		Host.Click("sceneControl", "Open_Menu_Panel");
		Host.Click("Menu_Panel(Clone)", "TouchedMenu", "Menu_help");
		Menu_Help help = GameObject.Find("Menu_Help(Clone)").GetComponent<Menu_Help>();
		Assert.Equal(string.Format(msystem.TextLoad(162), 3), help.Obj_Title_Text.Text);
		Host.Click("Menu_Help(Clone)/List_Grid/1", "ShowDetail");

		// The unread count drops from 3 to 2.
		Assert.Equal(msystem.TextLoad(162).Replace("{0}", "2"), help.Obj_Title_Text.Text);
		// Only the second entry, the one opened, is marked read.
		Assert.Equal(new[] { false, true, false }, Load.LoadBoolArray("HELPCHECKED").Take(3));
		Assert.False(help.Obj_List_Grid.transform.GetChild(1).FindChild("new").gameObject.activeSelf);
		Assert.Equal("2", GameObject.Find("Menu_Panel(Clone)").GetComponent<Menu_Panel>().label_help_count.text);
		Assert.Equal(OwlDataAssetComponent.OwlDataAssetManager.Instance.GetDataById("db_help", "text", "2").Replace("/n", System.Environment.NewLine),
			GameObject.Find("textwin(Clone)").GetComponent<alertWin>().Label_Content.Text);

		Host.Click("textwin(Clone)", "CloseWin");
		Host.Click("Menu_Help(Clone)", "RevivalTutorial");
		Host.Click("confirm(Clone)", "Confirm");
		Assert.Equal("3_tutorial", Host.Scene);
		PlayTutorial();
		Assert.Equal("4_main", Host.Scene);
		// The replay leaves the pot's 7200 s cooldown in place.
		Assert.Equal(7200, account.Cooltimes[5].Total);		// the pot it had, not planted again
	}

	// Job 43: the staff rows as coloured lines
	[Fact]
	public void StaffCreditsListTheStaffRows()
	{
		StartExisting();
		Host.Click("sceneControl", "Open_WhoMakedGame");

		string nl = System.Environment.NewLine;
		Assert.Equal("[e7909c]Mandrake Kingdom[-]" + nl + nl + "[ffffff]Thank you for playing![-]" + nl,
			GameObject.Find("StaffInfo(Clone)").GetComponent<Menu_Staff>().Object_Text.GetComponent<UILabel>().text);
		Host.Click("StaffInfo(Clone)", "CloseWin");
		Assert.Null(GameObject.Find("StaffInfo(Clone)"));
	}
}
