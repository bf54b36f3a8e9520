/*
 * Forwards calls from Unity to a static Java class through AndroidJavaClass, passing the Android
 * ID with each call. A component reached via GetInstance sends DAU again each time the app resumes
 * from pause.
 */
using UnityEngine;

public class script_EEline : MonoBehaviour
{
    public static readonly string ANDROID_CSID = "YOUR_ANDROID_CSID";
    public static readonly string IOS_CSID = "YOUR_IOS_CSID";
    public static readonly string IOS_URL_SCHEME = "fbYOUR_FACEBOOK_APP_ID";

    public void Initialize()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.veltalor.libs.lib_EEline");
        jc.CallStatic("Initialize");
    }

    public void CPIA(string arg_CP, string arg_UID, string arg_Sale)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.veltalor.libs.lib_EEline");
        // The two empty strings fill Java parameter slots ahead of the caller's three values, so
        // the argument order must match the Java method.
        jc.CallStatic("CPIA", ANDROID_CSID, "", "", arg_CP, arg_UID, arg_Sale);
    }

    public void DAU()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.veltalor.libs.lib_EEline");
        jc.CallStatic("DAU", ANDROID_CSID);
    }

    public static script_EEline GetInstance()
    {
        // The lookup is by object name, so renaming this object would make the next call create
        // another one.
        GameObject gobj = GameObject.Find("script_EElineObject");
        if (gobj == null)
        {
            gobj = new GameObject();
            gobj.name = "script_EElineObject";
            return gobj.AddComponent<script_EEline>();
        }
        else
        {
            return gobj.GetComponent<script_EEline>();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // A false pauseStatus means the app is resuming.
        if (!pauseStatus)
        {
            DAU();
        }
    }
}
