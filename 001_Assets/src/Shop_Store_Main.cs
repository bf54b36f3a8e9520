/*
 * Runs the shop window. ShowList picks a tab, shows a loading indicator, consumes the listed store
 * products and requests the catalogue with the user key and a market code read from the bundled
 * AppSetting JSON. The reply arrives in GetShopInfo, which stores it in getShopDB and draws it
 * through ShowShopList; ViewCate later redraws from that stored reply without a new request.
 * ShowShopList filters rows by the tab's get_type, fills the grid's existing child slots in order,
 * hides the rest, then closes the loading indicator and opens the window. Server settings show or
 * hide the cross-promotion banner and the free-star button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OwlDataAssetComponent;
using Syderex.CodeExtensions;
using SimpleJSON;

public class Shop_Store_Main : MonoBehaviour {

	public GameObject ItemListGrid;
	public GameObject Categori_Group;

	public GameObject CrossBanner_Main;

	public SysFontText Object_Water_Count;

    /// <summary>
    /// Semicolon-separated product identifiers; ResetConsumeAll hands the whole string to the IAP
    /// bridge each time the shop opens.
    /// </summary>
    public static string kIAPSUKStrings = "net.syrezo.mandrakeboys.star1;net.syrezo.mandrakeboys.star2;net.syrezo.mandrakeboys.star3;net.syrezo.mandrakeboys.star4;net.syrezo.mandrakeboys.star5;net.syrezo.mandrakeboys.star6;net.syrezo.mandrakeboys.star7";
    
    tk2dTextMesh _cointext;
    tk2dTextMesh _erutext;
    int Select_id = 0;

    /// <summary>
    /// Selected tab, 0 to 2; ShowShopList maps it to the catalogue get_type (0→2, 1→1, 2→140), and
    /// any other value leaves get_type at 0.
    /// </summary>
    int NowCategori = 0;

    string setIAPID;
    string setPRODUCTID;

    /// <summary>
    /// Rows of the current tab keyed by consecutive indices 0..n-1 in catalogue order, so each key
    /// doubles as the grid child index.
    /// </summary>
    private Dictionary<int, Dictionary<string, string>> ShopDataALL;
    private Dictionary<string, string> ShopData;

	tk2dSpriteCollectionData col_wf;
    AssetBundle get_AssetBundle_WF;

    /// <summary>
    /// Last successful catalogue reply; ShowShopList reads it on every tab switch, so GetShopInfo
    /// must have set it before ViewCate runs.
    /// </summary>
    ShopList_v2 getShopDB;

	private ModuleIAP sceneControl;

	void Awake () {
		sceneControl = GameObject.Find("sceneControl").GetComponent<ModuleIAP>();

		if(sceneControl != null)
		{
			sceneControl.ConnectDB();
		}
	}

	public void ShowList(int categori) {
		if(sceneControl != null)
		{
			sceneControl.Object_Water_Count = Object_Water_Count;
		}

		NowCategori = categori;
        // The loading indicator opened here is closed either by ShowShopList after the reply is
        // drawn or by Fail_GetShopInfo.
        GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

        ResetConsumeAll();

        SetCategoriMenu(categori);

        // Asynchronous: the list is drawn later in the GetShopInfo callback, not before the lines
        // below run.
        ConnectDB();

		Object_Water_Count.Text = msystem.GetItemHaveCount(Memory.Instance.WateringPotSlotID).ToString();

		if(msystem.SettingLoad("cross_promotion_show_android") == "0")
		{
			CrossBanner_Main.SetActive(false);
		}
		else
		{
			// Builds <resource server>/<logo folder>/<image name>.png from three settings; the
			// download callbacks then either show the banner or hide it.
			string url = string.Format("{0}/{1}/{2}.png", new object[] { Memory.Instance.serverUrl_Resource, msystem.SettingDevLoad("LogoResourceFolder"), msystem.SettingLoad("cross_promotion_image_url_android") });

			GetComponent<WebImageDownLoader>().Load(url, dlg_ReloadTexture, dlg_Fail);
		}

		if(msystem.SettingLoad("adpopcorn_menu_view_android") == "0")
		{
			Categori_Group.transform.FindChild("Button_FreeStar").gameObject.SetActive(false);
		}
	}

	private void dlg_ReloadTexture(Texture2D arg_Texture)
	{
		// The downloaded texture goes into the banner FSM's Texture variable before show_win
		// fires, so the window opens with the image already set.
		CrossBanner_Main.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmTexture("Texture").Value = arg_Texture;
		CrossBanner_Main.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	private void dlg_Fail(string arg_error)
	{
		CrossBanner_Main.SetActive(false);
	}

	private void OpenCrossPromotionURL()
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);

		IgaworksUnityAOS.IgaworksUnityPluginAOS.Promotion.showAD(msystem.SettingLoad("cross_promotion_key_android"));
	}

    void ResetConsumeAll() {
        script_bridge_IAP.ConsumeAllItems(kIAPSUKStrings);
    }

    void SetCategoriMenu(int cate) {

        // Turns on the tab toggle named Button_<cate>; for example, cate 1 selects Button_1.
        // ViewCate maps these same names back to categories.
        Categori_Group.transform.FindChild(string.Format("Button_{0}", cate)).GetComponent<UIToggle>().value = true;

    }

    void CloseWin() {
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
        GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	void ResetBackbutton() {
		Memory.Instance.BackButton = false;
	}

	void CloseFreeStarShop() {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_FreeStarShop");
	}

	void OpenStarShop() {
		OpenAdPopcorn();
	}

	void ConnectDB() {
        string url = Memory.Instance.serverUrl + "/ajax_GetShopInfo_v2.aspx"; 
        Dictionary<string, string> query = new Dictionary<string, string>();
        query.Add("UserKey", Memory.Instance.userkey); 

		// Market type comes from AppName in the bundled AppSetting JSON: google 1, Tstore 2,
		// Nstore 3, rakuten 4, anything else 0. string.Compare here is case-sensitive, so "Google"
		// maps to 0.
		TextAsset t = Resources.Load("AppSetting") as TextAsset;
		JSONNode setting = JSON.Parse (t.text);

		string marketType = "0";
		if (string.Compare ((string)setting ["AppName"], "google") == 0) {
			// google 
			marketType = "1";
		}
		else if(string.Compare ((string)setting ["AppName"], "Tstore") == 0) {
			// Tstore 
			marketType = "2";
		}
		else if(string.Compare ((string)setting ["AppName"], "Nstore") == 0) {
			// Nstore 
			marketType = "3";
		}
		else if(string.Compare ((string)setting ["AppName"], "rakuten") == 0) {
			// rakuten 
			marketType = "4";
		}
		query.Add("market_type", marketType); 

        // The reply is parsed as ShopList_v2 and delivered to GetShopInfo; an error code and
        // message go to Fail_GetShopInfo instead.
        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ShopList_v2>(url, query, GetShopInfo, Fail_GetShopInfo);
    }

    void Fail_GetShopInfo(int result, string msg)
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        // Hands over this object with ConnectDB and CloseWin as the method names for the two
        // choices, so one answer retries the same request and the other closes the shop.
        GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(278), msystem.TextLoad(279), gameObject, "ConnectDB", "CloseWin");
    }

    void GetShopInfo(ShopList_v2 result) {
        getShopDB = result;

        ShowShopList();
    }

    void ViewCate(GameObject btn_name) {
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
        // Maps the clicked tab's name to NowCategori; an unrecognised name keeps the current tab
        // and just redraws it.
        switch (btn_name.name) {
            case "Button_0":
                NowCategori = 0;
                break;
            case "Button_1":
                NowCategori = 1;
                break;
            case "Button_2":
                NowCategori = 2;
                break;
        }
        ShowShopList();
    }

    void ShowShopList() {
        int get_type = 0;
        switch (NowCategori) {
            case 0:
                get_type = 2;
                break;
            case 1:
                get_type = 1;
                break;
            case 2:
                get_type = 140;
                break;
        }

        int temp = 0;
        // Rebuilt from scratch on each call. Only entries whose get_type matches the tab are kept,
        // indexed by the running counter temp; for example, matching entries at catalogue
        // positions 3 and 7 become keys 0 and 1.
        ShopDataALL = new Dictionary<int, Dictionary<string, string>>();
        for (int i = 0; i < getShopDB.shopInfos.Count; i++) {
            ShopData = new Dictionary<string, string>();
            if (get_type == getShopDB.shopInfos[i].get_type) {
                ShopData.Add("id", getShopDB.shopInfos[i].id.ToString());
                ShopData.Add("icon", getShopDB.shopInfos[i].icon);
                ShopData.Add("get_type", getShopDB.shopInfos[i].get_type.ToString());
                ShopData.Add("get_value", getShopDB.shopInfos[i].get_value.ToString());
                ShopData.Add("discript", getShopDB.shopInfos[i].description);
                ShopData.Add("price_type", getShopDB.shopInfos[i].price_type.ToString());
                ShopData.Add("price_value", getShopDB.shopInfos[i].price_android.ToString());
                ShopData.Add("dc", getShopDB.shopInfos[i].dc.ToString());
                ShopData.Add("show_new", getShopDB.shopInfos[i].show_new.ToString());

                ShopData.Add("iap_id", getShopDB.shopInfos[i].iap_id);
                ShopData.Add("product_id", getShopDB.shopInfos[i].product_id);

                ShopDataALL.Add(temp, ShopData);

                temp++;
            }
        }

        // Reuses the grid's existing children as slots. With 5 matching rows and 8 children,
        // children 0-4 are filled and 5-7 hidden; with 10 rows and 8 children, only the first 8
        // rows appear.
        for (int i = 0; i < ItemListGrid.transform.childCount; i++) {
            GameObject ShopItem = ItemListGrid.transform.GetChild(i).gameObject;
            if (i < ShopDataALL.Count) {
                ShopItem.SetActive(true);
                tk2dBaseSprite _TK_get_icon = ShopItem.transform.FindChild("get_icon").GetComponent<tk2dBaseSprite>();
                _TK_get_icon.SetSprite(ShopDataALL[i]["icon"]);
                ShopItem.transform.FindChild("get_count").GetComponent<tk2dTextMesh>().text = ShopDataALL[i]["get_value"];

                // Literal "/n" sequences in the description become real line breaks.
                ShopItem.transform.FindChild("item_text").GetComponent<SysFontText>().Text = ShopDataALL[i]["discript"].Replace("/n", System.Environment.NewLine); 

                tk2dBaseSprite _TK_price_icon = ShopItem.transform.FindChild("price_icon").GetComponent<tk2dBaseSprite>();
                _TK_price_icon.SetSprite(msystem.GetIconFromPriceType(ShopDataALL[i]["price_type"]));
                // The "#,###" pattern inserts group separators; for example, 12345 shows as
                // 12,345.
                ShopItem.transform.FindChild("price_value").GetComponent<SysFontText>().Text = string.Format("{0:#,###}", OwlStringExtensions.ToInt(ShopDataALL[i]["price_value"]));
                ShopItem.transform.FindChild("price_value_shadow").GetComponent<SysFontText>().Text = string.Format("{0:#,###}", OwlStringExtensions.ToInt(ShopDataALL[i]["price_value"]));

                // A dc of "0" hides the sale badge; any other value is shown as its text.
                if (ShopDataALL[i]["dc"] == "0") {
                    ShopItem.transform.FindChild("sale").gameObject.SetActive(false);
                }
                else {
                    ShopItem.transform.FindChild("sale").gameObject.SetActive(true);
                    ShopItem.transform.FindChild("sale").GetComponent<tk2dTextMesh>().text = ShopDataALL[i]["dc"];
                }

                // Values 1, 2 and 3 pick the new, hot and best sprites, and 0 hides the icon. Any
                // other value leaves the icon as the previous fill of this reused slot set it.
                switch (ShopDataALL[i]["show_new"])
                {
                    case "0":
                        ShopItem.transform.FindChild("hot_icon").gameObject.SetActive(false);
                        break;

                    case "1":
                        {
                            ShopItem.transform.FindChild("hot_icon").gameObject.SetActive(true);
                            ShopItem.transform.FindChild("hot_icon").GetComponent<tk2dBaseSprite>().SetSprite("UI_shop_new");
                        }
                        break;

                    case "2":
                        {
                            ShopItem.transform.FindChild("hot_icon").gameObject.SetActive(true);
                            ShopItem.transform.FindChild("hot_icon").GetComponent<tk2dBaseSprite>().SetSprite("UI_shop_hot");
                        }
                        break;

                    case "3":
                        {
                            ShopItem.transform.FindChild("hot_icon").gameObject.SetActive(true);
                            ShopItem.transform.FindChild("hot_icon").GetComponent<tk2dBaseSprite>().SetSprite("UI_shop_best");
                        }
                        break;
                }

                ShopItem.GetComponent<Shop_Store_List>().shopItemId = ShopDataALL[i]["id"];
            }
            else {
                ShopItem.SetActive(false);
            }
        }
        // Asks the grid to re-lay its children now that some were activated or hidden.
        ItemListGrid.GetComponent<UIGrid>().repositionNow = true;
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);

        GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
    }

	//전체보기에서 리워드 탭
	void OpenAdPopcorn() {
		Debug.Log("OpenAdPopcorn");
		// Only setting "1" opens the offerwall; any other value shows an alert with the text
		// entries instead.
		if(msystem.SettingLoad("adpopcorn_view") == "1")
		{
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);

            IgaworksUnityAOS.IgaworksUnityPluginAOS.Adpopcorn.openOfferwall();
		}
		else
		{
			GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(309), msystem.TextLoad(3));
		}
    }

}
