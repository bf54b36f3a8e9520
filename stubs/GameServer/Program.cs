// Stand-in for the game's server and resource server: runs GameServer as a program until Ctrl+C or end of input.
// An operator's line on standard input, "block <service number>" or "unblock <service number>", blocks an account.
using System;
using System.Threading;

namespace GameServerStub
{
	static class Program
	{
		static void Main()
		{
			using (GameServer server = new GameServer { StateFile = GameServer.DefaultStateFile })
			{
				server.Log = Console.WriteLine;
				server.Start();
				Console.WriteLine("game server {0}  resource server {1}  (Ctrl+C or end of input stops)", server.GameUrl, server.ResourceUrl);
				ManualResetEventSlim done = new ManualResetEventSlim();
				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set(); };
				new Thread(() => {
					string line;
					while ((line = Console.In.ReadLine()) != null) {
						string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
						if (words.Length == 2 && (words[0] == "block" || words[0] == "unblock"))
							Console.WriteLine(server.Block(words[1], words[0] == "block") ? "{0}ed {1}" : "no account {1}", words[0], words[1]);
					}
					done.Set();
				}) { IsBackground = true }.Start();
				done.Wait();
			}
		}
	}
}
