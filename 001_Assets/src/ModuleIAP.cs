/*
 * Sells a shop item through the store picked by the device's Store_Name setting, then has the
 * server verify the receipt and applies what it grants. ConnectDB has to run before BuyItem, since
 * it fills shopList and wires the store callbacks. BuyItem remembers the chosen row in buyItem.
 * Every store's success path ends in ProcessChangeMoney, which reads buyItem and shopList to build
 * the record. ResultChangeMoney clears the SaveData flag once the server answers; Fail_Connect
 * leaves it set.
 */
using UnityEngine;
using System.Collections.Generic;

//	in-app purchase : store request -> store callback -> server receipt check and currency change
//	a receipt is kept by LocalDataHandler until the server has answered (sceneControl.CheckIAP retries it)
public class ModuleIAP : MonoBehaviour {

	public SysFontText Object_Water_Count;

	private string market;				//	Store_Name : G google, T tstore, N nstore
	private ShopList_v2 shopList;
	private ShopList_v2.ShopInfo buyItem;

	//	shop list (item -> market product) and store callbacks
	public void ConnectDB () {
		market = msystem.SettingDevLoad("Store_Name");
		if ( market == "T" ) {
			// TStore answers by method name on this GameObject, so TStorePurchased and TStoreError
			// must keep the names passed here.
			script_TStore.Initialize(gameObject.name, "TStorePurchased", string.Empty, "TStoreError");
		}
		// These use plain assignment, so calling ConnectDB again replaces the handlers instead of
		// stacking a second copy.
		script_bridge_IAP.m_eventhandler_PurchaseSuccessed	= ProcessChangeMoney;
		script_bridge_IAP.m_eventhandler_PurchaseFailed		= FailPurchase;

		Dictionary<string, string> query = new Dictionary<string, string>();
		query.Add("UserKey", Memory.Instance.userkey);
		query.Add("market_type", MarketType().ToString());
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ShopList_v2>(Memory.Instance.serverUrl + "/ajax_GetShopInfo_v2.aspx", query, GetShopInfo, Fail_GetShopInfo);
	}

	void GetShopInfo ( ShopList_v2 result ) {
		shopList = result;
	}

	void Fail_GetShopInfo ( int result, string msg ) {
		// A failed shop-list request retries at once by re-reading the setting and sending the
		// same request again.
		ConnectDB();
	}

	/// <summary>
	/// Example: "T" gives TStore, "N" gives NStore, and "G" or any other value falls through to
	/// Google.
	/// </summary>
	int MarketType () {
		switch ( market ) {
		case "T": return (int)GlobalConsts.MarketType.TStore;
		case "N": return (int)GlobalConsts.MarketType.NStore;
		}
		return (int)GlobalConsts.MarketType.Google;
	}

	public void BuyItem ( string shopItemId ) {
		// The match compares the id's text form, so shopItemId must be the id written as a plain
		// decimal.
		buyItem = shopList.shopInfos.Find( item => item.id.ToString() == shopItemId );
		// This loading indicator is closed by FailPurchase, ResultChangeMoney or Fail_Connect.
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

		switch ( market ) {
		case "T":
			script_TStore.CallPaymentRequest(msystem.SettingDevLoad("TStore_AppID"), buyItem.product_id);
			break;
		case "N":
			// The Naver completion comes back through ProcessChangeMoneyNStore rather than through
			// the handlers set in ConnectDB.
			script_NaverIAPManager.RequestPayment(buyItem.product_id, buyItem.price_android, shopItemId);
			break;
		default:
			script_bridge_IAP.Purchase(buyItem.iap_id);
			break;
		}
	}

	void TStorePurchased ( string receipt ) {
		ProcessChangeMoney(receipt);
	}

	void TStoreError ( string message ) {
		FailPurchase(message);
	}

	void FailPurchase ( string message ) {
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(114), msystem.TextLoad(3), 0, string.Empty);
	}

	//	naver : script_NaverIAPEventHandler.onPaymentCompleted
	public void ProcessChangeMoneyNStore ( string paymentSeq ) {
		ProcessChangeMoney(paymentSeq);
	}

	void ProcessChangeMoney ( string token ) {
		LocalDataHandler localData = new LocalDataHandler();
		// Every field is written before the SaveData flag, so a flagged record always has its
		// values already stored.
		localData.AESWrite("token", token);
		localData.AESWrite("MarketType", MarketType().ToString());
		localData.AESWrite("IAPID", buyItem.iap_id);
		localData.AESWrite("ShopVersion", shopList.m_Version);
		localData.Write("SaveData", "true");

		ProcessChangeMoney_again(token, MarketType().ToString(), buyItem.iap_id, shopList.m_Version);
	}

	/// <summary>
	/// All values arrive as arguments rather than from fields, so a stored record can be resent
	/// without buyItem or shopList being set.
	/// </summary>
	public void ProcessChangeMoney_again ( string token, string marketType, string iapId, string shopVersion ) {
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("uuid", Memory.Instance.uuid);
		param.Add("user_key", Memory.Instance.userkey);
		param.Add("market_type", marketType);
		param.Add("iap_id", iapId);
		param.Add("shop_version", shopVersion);
		param.Add("token", token);
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<PurchaseInfo>(Memory.Instance.serverUrl + "/ajax_VerifyReceipt.aspx", param, ResultChangeMoney, Fail_Connect);
	}

	//	the server has judged the receipt : the record is done with
	void ResultChangeMoney ( PurchaseInfo result ) {
		// The flag is cleared before the result is checked, so a rejected receipt is not resent
		// either.
		new LocalDataHandler().Write("SaveData", "false");
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

		// A rejected receipt shows the same text 38 as a network failure.
		if ( result.m_Result != (int)GlobalConsts.VerifyReceiptErrorCode.Success ) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
			return;
		}
		int id = (int)result.m_MerchandiseType;
		// Watering cans go into the inventory, refresh the water label and open the find window
		// with kind "2". Anything else is added to the currency at index id, refreshes the top bar
		// and uses kind "1".
		if ( result.m_MerchandiseType == ItemType.WATERINGCAN ) {
			msystem.ChangeItemCount(id, true, result.m_MerchandiseAmount);
			Object_Water_Count.Text = msystem.GetItemHaveCount(Memory.Instance.WateringPotSlotID).ToString();
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("2", id.ToString(), result.m_MerchandiseAmount.ToString());
		} else {
			msystem.ChangeUserData(id, result.m_MerchandiseAmount, true);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("1", id.ToString(), result.m_MerchandiseAmount.ToString());
		}
	}

	//	no answer : the record stays for the next start of the main scene
	void Fail_Connect ( int result, string message ) {
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
	}
}
