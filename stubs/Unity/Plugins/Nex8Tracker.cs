// Stand-in for the Nex8 tracking SDK's public Tracker (its internal interfaces are in the game's tree): calls are logged.
using UnityStub;

namespace Nex8Tracking
{
	public class Tracker
	{
		public enum Mode { Release, Debug }

		public static Tracker Instance { get; } = new Tracker();

		static void Log(string call, params object[] args) { Engine.Bridge("sdk", "Nex8Tracking.Tracker", call, args); }
		public void Initialize(string appKey) { Log("Initialize", appKey); }
		public void OpenedApp() { Log("OpenedApp"); }
		public void SetTrackingMode(Mode mode) { Log("SetTrackingMode", mode); }
		public void StartSession() { Log("StartSession"); }
		public void EndSession() { Log("EndSession"); }
	}
}
