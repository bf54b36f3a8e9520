// Stand-in for UnityAdsHelper (the game's copy of the Unity Ads sample helper): a video is always at hand; ShowAd is
// logged and plays nothing. The ad service's answer arrives as the device would send it, a message to the
// "UnityAdsHelper" object: HandleShowResult("Finished") rewards the viewer through the open Garden_DorongInfo window
// (GetUnityAdsReward); "Skipped" or "Failed" only take the loading spinner away.
using UnityEngine;
using UnityStub;

public class UnityAdsHelper : MonoBehaviour
{
	public static bool IsReady() { return true; }

	public static void ShowAd()
	{
		Engine.Bridge("sdk", "UnityAdsHelper", "ShowAd", null);
		if (GameObject.Find("UnityAdsHelper") == null) DontDestroyOnLoad(new GameObject("UnityAdsHelper").AddComponent<UnityAdsHelper>());
	}

	void HandleShowResult(string result)
	{
		if (result == "Finished") GameObject.Find("Garden_DorongInfo(Clone)")?.SendMessage("GetUnityAdsReward");
		else GameObject.Find("mainControl")?.SendMessage("CloseLoading");
	}
}
