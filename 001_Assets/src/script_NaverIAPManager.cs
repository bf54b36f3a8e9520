/*
 * Static helpers that forward payment requests to the current Android activity by calling its
 * methods RequestPayment, RequestProductInfo and RequestReceipt through the Unity Java bridge.
 * Nothing is returned here.
 */
using UnityEngine;

public class script_NaverIAPManager : MonoBehaviour
{
    public static void RequestPayment(string productCode, int paymentPrice, string extra)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("RequestPayment", productCode, paymentPrice, extra);
    }

    /// <summary>
    /// Codes are joined with a trailing separator: {"a","b"} gives "a|b|", and an empty array sends
    /// an empty string.
    /// </summary>
    public static void RequestProductInfos(string[] productCodes)
    {
        string strProductInfo = string.Empty;
        for (int i = 0; i < productCodes.Length; i++)
        {
            strProductInfo += productCodes[i];
            strProductInfo += "|";
        }

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("RequestProductInfo", strProductInfo);
    }

    public static void RequestReceipt(string paymentSeq)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("RequestReceipt", paymentSeq);
    }
}
