// Stand-in for the game's server and resource server: runs GameServer as a program until Ctrl+C or end of input.
using System;
using System.Threading;

namespace GameServerStub
{
	static class Program
	{
		static void Main()
		{
			using (GameServer server = new GameServer())
			{
				server.Log = Console.WriteLine;
				server.Start();
				Console.WriteLine("game server {0}  resource server {1}  (Ctrl+C or end of input stops)", server.GameUrl, server.ResourceUrl);
				ManualResetEventSlim done = new ManualResetEventSlim();
				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set(); };
				new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
				done.Wait();
			}
		}
	}
}
