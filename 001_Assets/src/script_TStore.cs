/*
 * Static helpers look up the current Unity Android activity through AndroidJavaClass and call its
 * store methods. Initialize passes a target name and three callback names, and the two request
 * methods return the int result from the Java side.
 */
using UnityEngine;

public class script_TStore : MonoBehaviour {

	public static void Initialize(string arg_TargetName, string arg_fn_PurchaseComplete, string arg_fn_CommandComplete, string arg_fn_Error)
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		jo.Call("InitializeTStore",arg_TargetName,arg_fn_PurchaseComplete,arg_fn_CommandComplete,arg_fn_Error);
	}
	
	
	
	public static int CallPaymentRequest(string arg_AppID, string arg_Product)
	{
		Debug.Log("CallPaymentRequest "+arg_AppID);
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		// The int is the Java method's return value, passed back unchanged.
		int Result = jo.Call<int>("PaymentRequest",arg_AppID,arg_Product);
		Debug.Log("CallPaymentRequest "+arg_AppID);
		return Result;
	}
	

	
	public static int CallCommandRequest(string arg_AppID, string arg_Product, string arg_Command, int arg_Option)
	{
		// The activity lookup is rebuilt on every call rather than cached.
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		int Result = jo.Call<int>("CommandRequest",arg_AppID,arg_Product,arg_Command,arg_Option);		
		return Result;
	}
}
