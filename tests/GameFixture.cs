// Shared by the tests: the server stand-in, started once; for each test a new device (its own persistent folder) and a
// reset engine and message queue. A test starts the game with Host.Start(Device, Log.Add), and plays on with the
// player's steps below.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameServerStub;
using UnityEngine;
using UnityStub;

/// <summary>
/// xUnit builds a new instance of each test class for every test, so this constructor and Dispose
/// bracket each test.
/// </summary>
public abstract class GameFixture : IDisposable
{
	/// <summary>
	/// Static, so one server serves every test in the process; it is started once, in the static
	/// constructor below.
	/// </summary>
	public static readonly GameServer Server = new GameServer();
	public readonly List<string> Log = new List<string>();
	/// <summary>
	/// A new GUID per test keeps each test's persistent folder apart, so no saved state leaks from
	/// one test into another.
	/// </summary>
	public readonly string Device = Path.Combine(Path.GetTempPath(), "mandrake-device-" + Guid.NewGuid().ToString("N"));

	protected GameFixture()
	{
		Engine.Reset();
		// The broker's instance field is private and static, so it is cleared by reflection for
		// the next test to start without one.
		typeof(MessageBoxBroker).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		object fresh = Activator.CreateInstance(typeof(Memory), true);	// a new session: Memory as the app starts
		// Memory.Instance stays the same object and only its fields are overwritten, so every
		// holder of Memory.Instance sees the fresh session.
		foreach (FieldInfo field in typeof(Memory).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			field.SetValue(Memory.Instance, field.GetValue(fresh));
	}

	// a nickname no other test has taken
	public static string NewNick()
	{
		// "N" plus the first 9 of the GUID's 32 hex digits: 10 characters, unique in practice.
		return "N" + Guid.NewGuid().ToString("N").Substring(0, 9);
	}

	// a new device agrees to the download and reaches the title
	public void ReachTitle()
	{
		Host.Start(Device, Log.Add);
		Host.Click("confirm(Clone)", "Confirm");
	}

	// the title's Start button on a device without account, then the nickname typed and checked
	public void CheckNickname(string nick)
	{
		// Start is pressed only when the panel is not already open, so a second nickname can be
		// tried in the same panel.
		if (GameObject.Find("nicknamePanel(Clone)") == null) Host.Click("TitlePanel", "Click_GameStart");
		Host.TypeText("inputnickPanel", nick);
		Host.Click("nicknamePanel(Clone)", "Check_NickName");
	}

	// the guest's way in: a free nickname checked, the guest start confirmed
	public void StartAsGuest(string nick)
	{
		ReachTitle();
		CheckNickname(nick);
		Host.Click("confirm(Clone)", "Confirm");
	}

	// the 16 steps: each window read through, each focus touched, the prologue story read, the planting message closed
	public void PlayTutorial()
	{
		for (int step = 1; step <= 16; step++) {
			// Step 10 has no window to read through: its focus opens the prologue story instead.
			if (step != 10) Host.Click("tutorial(Clone)", "DetailNext");
			// The last step only closes its window; there is no focus after it.
			if (step == 16) break;
			Host.Click("TouchFocus(Clone)", "TouchedFocus");
			if (step == 10) foreach (string method in new[] { "StartStory_AleadyDownAsset", "ShowStoryDetail", "StoryNext", "StoryNext", "StoryNext", "UnloadAsset", "StoryClose" })
				Host.Click("story_view(Clone)", method);
			if (step == 13) Host.Click("alert(Clone)", "CloseWin");
		}
	}

	// a device that has run before, whose account the server holds (with pot 1 unless told otherwise), started again and
	// its Start button pressed
	public Account StartExisting(bool withPot1 = true, Action<Account> state = null)
	{
		Account account = Server.AddAccount(NewNick());
		// Pot 1 is cooltime 5: a seed of 7200 seconds with one hour left, so its flowers are still
		// growing.
		if (withPot1) account.Cooltimes[5] = new Cooltime { ItemId = 1001, End = DateTime.Now.AddHours(1), Total = 7200 };
		// Runs after pot 1 is set, so a test's state can override it.
		state?.Invoke(account);
		ReachTitle();
		// Saving the keys needs the folder that ReachTitle's download made; the relaunch then
		// reads them as a device that has run before.
		msystem.SaveUUID(account.Uuid, account.UserKey.ToString(), account.ServiceKey.ToString());
		Relaunch();
		Host.Click("TitlePanel", "Click_GameStart");
		return account;
	}

	// the app started again on this device
	public void Relaunch()
	{
		Engine.Reset();
		Host.Start(Device, Log.Add);
	}

	// a step played while the server fails the named page or resource file, as an unreachable server would
	public static void WhileFailing(string name, Action step)
	{
		Server.Failing.Add(name);
		try {
			step();
		} finally {
			// Removed even when the step throws, as the server is shared and would keep failing
			// the name for later tests.
			Server.Failing.Remove(name);
		}
	}

	public static string AlertText()
	{
		return GameObject.Find("alert(Clone)").GetComponent<alertWin>().Label_Content.Text;
	}

	public void Dispose()
	{
		// The log is read before the reset and the folder's deletion; the assertion comes last so
		// a logged exception still leaves everything cleaned up.
		string exception = Log.Find(line => line.StartsWith("EXCEPTION"));
		Engine.Reset();
		if (Directory.Exists(Device)) Directory.Delete(Device, true);
		Xunit.Assert.Null(exception);		// the game's code ran through
	}

	static GameFixture()
	{
		Server.Start();
	}
}
