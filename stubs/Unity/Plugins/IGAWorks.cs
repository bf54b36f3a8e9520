// Stand-in for the IGAWorks SDK (IgaworksUnityAOS: Adbrix, Adpopcorn offerwall, cross-promotion): calls are logged
// ("[sdk] ..."); the offerwall shows nothing. When the device closes it, the SDK's message to its object
// (OnClosedOfferwallPageCallback, as the device would send it) raises OnClosedOfferwallPage.
using System;
using UnityEngine;
using UnityStub;

namespace IgaworksUnityAOS
{
	public class IgaworksUnityPluginAOS : MonoBehaviour
	{
		public static event Action OnClosedOfferwallPage;

		void OnClosedOfferwallPageCallback(string message)
		{
			OnClosedOfferwallPage?.Invoke();
		}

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
