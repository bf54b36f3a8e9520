/*
 * Sends utility calls from Unity to the current Android activity: each call fetches
 * UnityPlayer.currentActivity, calls the named Java method on it and then disposes the wrapper.
 * Receiver makes a GameObject that survives scene changes and is named after the component type,
 * so native replies have a target.
 */
using UnityEngine;

// 기기 (Android 액티비티) 쪽 유틸
public static class script_bridge_Util
{
    public static void Initialize()
    {
        CallActivity("InitializeUtil");
    }

    // iOS 는 scheme 으로 본다 (이 빌드는 Android)
    public static bool IsAppInstalled(string androidPackage, string iosScheme)
    {
        using (AndroidJavaObject activity = Activity())
        {
            return activity.Call<bool>("IsAppInstalled", androidPackage);
        }
    }

    public static void SetClipboard(string text)
    {
        CallActivity("SetClipboard", text);
    }

    public static void OpenLobi()
    {
        CallActivity("OpenLobi");
    }

    // 기기가 UnitySendMessage 로 결과를 보낼 오브젝트 (이름 = 타입 이름, 씬이 바뀌어도 남는다)
    public static T Receiver<T>(T current) where T : MonoBehaviour
    {
        // A destroyed component compares equal to null in Unity, so a receiver lost this way is
        // recreated rather than returned.
        if (current != null)
        {
            return current;
        }
        GameObject receiver = new GameObject(typeof(T).Name);
        Object.DontDestroyOnLoad(receiver);
        return receiver.AddComponent<T>();
    }

    public static void CallActivity(string method, params object[] args)
    {
        using (AndroidJavaObject activity = Activity())
        {
            activity.Call(method, args);
        }
    }

    static AndroidJavaObject Activity()
    {
        // Only the class wrapper is disposed here; the returned activity is disposed by the
        // caller's using block.
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }
}
