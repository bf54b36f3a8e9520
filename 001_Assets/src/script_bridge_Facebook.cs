/*
 * Starts Facebook login and logout through the Android activity and turns the device's answer into
 * one of three static callbacks. Initialize gets the receiver from script_bridge_Util and passes
 * its name to the device, which uses that name to deliver results to ResultFacebook.
 */
using System;
using UnityEngine;

// Facebook 로그인. 기기가 결과를 UnitySendMessage("script_bridge_Facebook", "ResultFacebook", result) 로 보낸다:
// "LoginFailed", "Logout", 그 밖에는 성공 "<id>?<email>?<token>" (Account_StartGame.ResultFacebook 과 같은 형식)
public class script_bridge_Facebook : MonoBehaviour
{
    public static Action<string> m_eventhandler_LoginSuccessed;
    public static Action<string> m_eventhandler_LoginFailed;
    public static Action<string> m_eventhandler_Logout;

    static script_bridge_Facebook m_Receiver;

    public static void Initialize()
    {
        m_Receiver = script_bridge_Util.Receiver(m_Receiver);
        script_bridge_Util.CallActivity("InitializeFacebook", m_Receiver.name);
    }

    public static void Login()
    {
        script_bridge_Util.CallActivity("FacebookLogin");
    }

    public static void Logout()
    {
        script_bridge_Util.CallActivity("FacebookLogout");
    }

    void ResultFacebook(string result)
    {
        // Any result other than the two fixed words counts as a success, so the success handler
        // receives the raw "<id>?<email>?<token>" string to split itself.
        Action<string> handler = m_eventhandler_LoginSuccessed;
        if (result == "LoginFailed")
        {
            handler = m_eventhandler_LoginFailed;
        }
        else if (result == "Logout")
        {
            handler = m_eventhandler_Logout;
        }
        if (handler != null)
        {
            handler(result);
        }
    }
}
