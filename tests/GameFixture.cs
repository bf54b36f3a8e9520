// Shared by the tests: the server stand-in, started once; for each test a new device (its own persistent folder) and a
// reset engine. A test starts the game with Host.Start(Device, Log.Add).
using System;
using System.Collections.Generic;
using System.IO;
using GameServerStub;
using UnityStub;

public abstract class GameFixture : IDisposable
{
	public static readonly GameServer Server = new GameServer();
	public readonly List<string> Log = new List<string>();
	public readonly string Device = Path.Combine(Path.GetTempPath(), "mandrake-device-" + Guid.NewGuid().ToString("N"));

	protected GameFixture()
	{
		Engine.Reset();
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(Device)) Directory.Delete(Device, true);
	}

	static GameFixture()
	{
		Server.Start();
	}
}
