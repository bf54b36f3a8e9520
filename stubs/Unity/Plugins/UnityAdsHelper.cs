// Stand-in for UnityAdsHelper (the Unity Ads sample helper script): no ad is ever ready; ShowAd is logged.
using UnityEngine;
using UnityStub;

public class UnityAdsHelper : MonoBehaviour
{
	public static bool IsReady() { return false; }
	public static void ShowAd() { Engine.Bridge("sdk", "UnityAdsHelper", "ShowAd", null); }
}
