/*
 * Registers the device for push messages through the Android activity, passing the receiver's name
 * and the sender ID from the named settings table. When the device answers through OnInitialized,
 * the token is first stored for GetPushToken and then announced to the subscribers of
 * m_eventhandler_Initialized.
 */
using System;
using UnityEngine;
using OwlDataAssetComponent;

// 푸시 (GCM) 등록. 기기가 등록을 마치면 UnitySendMessage("script_bridge_Push", "OnInitialized", token).
public class script_bridge_Push : MonoBehaviour
{
    public static event Action<string> m_eventhandler_Initialized;

    static script_bridge_Push m_Receiver;
    static string m_PushToken = string.Empty;

    // settingTable 의 Push_SenderID: GCM 발신자 ID
    public static void Initialize(string settingTable)
    {
        m_Receiver = script_bridge_Util.Receiver(m_Receiver);
        script_bridge_Util.CallActivity("InitializePush", m_Receiver.name, OwlDataAssetManager.Instance.GetDataById(settingTable, "value", "Push_SenderID"));
    }

    // 등록 전에는 ""
    public static string GetPushToken()
    {
        return m_PushToken;
    }

    void OnInitialized(string token)
    {
        m_PushToken = token;
        if (m_eventhandler_Initialized != null)
        {
            m_eventhandler_Initialized(token);
        }
    }
}
