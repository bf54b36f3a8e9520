/*
 * Drives Google Play purchases through the Android activity and forwards the device's outcome to
 * two static callbacks. Initialize sends the receiver's name, which the device uses to address
 * OnPurchaseSuccessed and OnPurchaseFailed, together with the public key read from the named
 * settings table. Purchase and ConsumeAllItems only pass their IDs on to the device.
 */
using System;
using UnityEngine;
using OwlDataAssetComponent;

// Google Play 결제. 기기가 결과를 UnitySendMessage("script_bridge_IAP", "OnPurchaseSuccessed" | "OnPurchaseFailed", 영수증 | 메시지) 로 보낸다.
public class script_bridge_IAP : MonoBehaviour
{
    public static Action<string> m_eventhandler_PurchaseSuccessed;
    public static Action<string> m_eventhandler_PurchaseFailed;

    static script_bridge_IAP m_Receiver;

    // settingTable 의 IAP_PublicKey: Google Play 라이선스 공개 키
    public static void Initialize(string settingTable)
    {
        m_Receiver = script_bridge_Util.Receiver(m_Receiver);
        script_bridge_Util.CallActivity("InitializeIAP", m_Receiver.name, OwlDataAssetManager.Instance.GetDataById(settingTable, "value", "IAP_PublicKey"));
    }

    public static void Purchase(string iapId)
    {
        script_bridge_Util.CallActivity("PurchaseIAP", iapId);
    }

    // skus: ';' 로 이은 상품 ID
    public static void ConsumeAllItems(string skus)
    {
        script_bridge_Util.CallActivity("ConsumeAllItems", skus);
    }

    void OnPurchaseSuccessed(string receipt)
    {
        // A result that arrives while no handler is attached is dropped.
        if (m_eventhandler_PurchaseSuccessed != null)
        {
            m_eventhandler_PurchaseSuccessed(receipt);
        }
    }

    void OnPurchaseFailed(string message)
    {
        if (m_eventhandler_PurchaseFailed != null)
        {
            m_eventhandler_PurchaseFailed(message);
        }
    }
}
