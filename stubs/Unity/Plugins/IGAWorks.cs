// Stand-in for the IGAWorks SDK (IgaworksUnityAOS: Adbrix, Adpopcorn offerwall, cross-promotion): calls are logged
// ("[sdk] ..."); the offerwall never opens, so OnClosedOfferwallPage is never raised.
using System;
using UnityEngine;
using UnityStub;

namespace IgaworksUnityAOS
{
	public class IgaworksUnityPluginAOS : MonoBehaviour
	{
#pragma warning disable CS0067
		public static event Action OnClosedOfferwallPage;
#pragma warning restore CS0067

		public static void InitPlugin() { Log("InitPlugin"); }

		static void Log(string call, params object[] args) { Engine.Bridge("sdk", "IgaworksUnityPluginAOS", call, args); }

		public static class Common
		{
			public static void startApplication() { Log("Common.startApplication"); }
			public static void startSession() { Log("Common.startSession"); }
			public static void endSession() { Log("Common.endSession"); }
			public static void setUserId(string userId) { Log("Common.setUserId", userId); }
		}

		public static class Adpopcorn
		{
			public static void openOfferwall() { Log("Adpopcorn.openOfferwall"); }
			public static void setAdpopcornOfferwallEventListener() { Log("Adpopcorn.setAdpopcornOfferwallEventListener"); }
		}

		public static class Promotion
		{
			public static void showAD(string activityName) { Log("Promotion.showAD", activityName); }
		}

		public static class Adbrix
		{
			public static void retention(string activityName) { Log("Adbrix.retention", activityName); }
		}
	}
}
