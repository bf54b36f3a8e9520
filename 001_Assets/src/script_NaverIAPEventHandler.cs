/*
 * Receives payment results as strings for the in-app store. On completion the JSON's
 * receipt.paymentSeq is handed to ModuleIAP, but only while a "Shop_Store(Clone)" object exists.
 * Cancel and error close the loading overlay and show an alert, the error using the JSON's message
 * field. The product-info, payment-sequence and receipt callbacks only log.
 */
using UnityEngine;
using SimpleJSON;

public class script_NaverIAPEventHandler : MonoBehaviour
{
    public void onPaymentCompleted(string arg_Result)
    {
        Debug.Log("onPaymentCompleted " + arg_Result);
        // A completed payment that arrives with no shop open is logged and otherwise ignored.
        if(GameObject.Find("Shop_Store(Clone)"))
        {
            JSONNode param = JSON.Parse(arg_Result);
            string paymentSeq = (string)param["receipt"]["paymentSeq"];
            // 아이템 지급 후 서버에서 처리
            GameObject.Find("sceneControl").GetComponent<ModuleIAP>().ProcessChangeMoneyNStore(paymentSeq);
        }
    }

    public void onPaymentCanceled(string arg_Result)
    {
        Debug.Log("onPaymentCanceled " + arg_Result);
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(114), msystem.TextLoad(3), 0, string.Empty);
    }

    public void onReceivedProductInfos(string arg_Result)
    {

        Debug.Log("Unity - onReceivedProductInfos");

    }

    public void onReceivedPaymentSeq(string arg_Result)
    {
        Debug.Log("Unity - onReceivedPaymentSeq");
    }

    public void onReceivedReceipt(string arg_Result)
    {
        Debug.Log("Unity - nReceivedReceipt");
    }

    /// <summary>
    /// Shows the provider's own message text instead of a localized string.
    /// </summary>
    public void onError(string arg_Result)
    {
        JSONNode param = JSON.Parse(arg_Result);
        string strErrorMsg = (string)param["message"];

        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(strErrorMsg, msystem.TextLoad(3), 0, string.Empty);
    }
}
