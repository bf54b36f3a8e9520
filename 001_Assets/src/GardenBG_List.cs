/*
 * Fills two grids of garden skins from "db_item_skins": type "2" entries go into the background
 * grid and type "3" entries into the table grid. Each slot shows one of three states: locked with
 * a price, locked with a condition text, or usable, with the installed skin highlighted. A tap on
 * a slot either warns, alerts, asks for a purchase, or asks to apply the skin. Buying goes to the
 * server, and a successful purchase rebuilds both grids through ShowWin. Applying saves the
 * encrypted item id, loads the matching asset bundle into Memory, redraws the garden and closes
 * the window. ShowWin must run before any tap, because taps read the unlock map it fills and the
 * slot names it assigns.
 */
using UnityEngine;
using System.Collections.Generic;
using OwlDataAssetComponent;
using Syderex.CodeExtensions;

public class GardenBG_List : MonoBehaviour 
{
    #region variables - Member
    /// <summary>
    /// Target grids for the two skin types; m_grid points at whichever of the two is being filled.
    /// </summary>
    public UIGrid m_grid_bg;
    public UIGrid m_grid_table;
    private UIGrid m_grid;
    /// <summary>
    /// Database "id" of the last tapped slot, taken from the slot's GameObject name.
    /// ConfirmTouchedItem and ConfirmBuyItem read it later, and a cancel clears it to null.
    /// </summary>
    private string m_set_btn_Name;

    /// <summary>
    /// Installed ids are cached when the grids are built and compared against the skin's "item_id"
    /// column, not its "id" column.
    /// </summary>
    private string m_installedBG_id;
    private string m_installedTB_id;
    /// <summary>
    /// Set by TouchedItem from the skin type and read by ConfirmTouchedItem to choose between the
    /// background and table save keys.
    /// </summary>
    bool m_item_type_bg;

    /// <summary>
    /// Maps each listed slot id to whether it was unlocked when the grids were built. It is filled
    /// with Add, so the same id appearing twice across both lists throws.
    /// </summary>
    Dictionary<string, bool> m_unlock_slot_check;
    #endregion
	
    #region func - Member
    public void ShowWin()
    {
        // A new map is needed on every call because Generate_BG_List uses Add; ShowWin runs again
        // after a purchase, and reusing the old map would throw on ids that are already present.
        m_unlock_slot_check = new Dictionary<string, bool>();

        // Backgrounds are built first, then tables, and both add into the same unlock map.
        Generate_BG_List("2");
        Generate_BG_List("3");

        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(SE_SYSTEM_NUMBER.windowOpen);
        // The PlayMaker state machine on this object plays the actual opening.
        GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
    }

    void Generate_BG_List(string a_type)
    {
        // Only "2" selects the background grid; any other type falls through to the table grid.
        // Each call refreshes just one of the two installed ids.
        if (a_type == "2")
        {
            m_installedBG_id = Memory.Instance.garden_bg_id;

            m_grid = m_grid_bg;

        }
        else
        {
            m_installedTB_id = Memory.Instance.garden_table_id;

            m_grid = m_grid_table;
        }


        // The loop below reads keys 0 to Count-1, so the result is expected to be indexed
        // contiguously from zero.
        Dictionary<int, Dictionary<string, string>> source = OwlDataAssetManager.Instance.FindData("db_item_skins", "type", a_type);
        Dictionary<int, Dictionary<string, string>> source2 = new Dictionary<int, Dictionary<string, string>>();
        
        int copyIndex = 0;
        // Keeps rows whose "get" is "1" and rows whose "get" is "2" only once their unlock
        // condition is met; any other value is dropped. Example: rows get=1, get=2 (still locked),
        // get=1 end up as source2 keys 0 and 1.
        for (int a = 0; a < source.Count; ++a)
        {
            if (source[a]["get"] == "1")
            {
                source2[copyIndex] = source[a];
                ++copyIndex;
            }
            else if (source[a]["get"] == "2" && msystem.CheckSlotUnLock(source[a]["condition"], source[a]["value"]))
            {
                source2[copyIndex] = source[a];
                ++copyIndex;
            }
        }


        // Each child of the grid is a pre-made slot. Slots beyond the filtered count are hidden,
        // and entries beyond the number of slots get no slot.
        for (int i = 0; i < m_grid.transform.childCount; i++)
        {
            tk2dSlicedSprite temp = m_grid.transform.GetChild(i).GetComponent<tk2dSlicedSprite>();
            if (i < source2.Count)
            {
                temp.gameObject.SetActive(true);


                // The literal text "/n" in the database name is turned into a real line break.
                temp.transform.FindChild("item").GetComponent<tk2dSprite>().SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, source2[i]["sprite"]);
                temp.transform.FindChild("item_name").GetComponent<SysFontText>().Text =source2[i]["name"].Replace("/n", System.Environment.NewLine);
                // Renaming the slot to the database id is what lets TouchedItem find its row from
                // the tapped GameObject.
                temp.name = source2[i]["id"];

                // This check is made again here because a "get" = "1" row passes the filter while
                // still locked.
                bool unlock_state = msystem.CheckSlotUnLock(source2[i]["condition"], source2[i]["value"]);

                GameObject lockGO = temp.transform.FindChild("lock").gameObject;
                GameObject buyInfo = lockGO.transform.FindChild("buy_item").gameObject;
                GameObject lockinfo = lockGO.transform.FindChild("lock_text").gameObject;

                // Unlocked slots hide the whole lock overlay. Condition "5" shows the price with
                // its currency icon. Any other locked condition shows the unlock requirement text.
                if (unlock_state)
                    lockGO.SetActive(false);
                else if (source2[i]["condition"] == "5")
                {
                    buyInfo.SetActive(true);
                    buyInfo.transform.FindChild("price_icon").GetComponent<tk2dSprite>().SetSprite(msystem.GetIconFromPriceType(source2[i]["price_type"]));
                    buyInfo.transform.FindChild("price").GetComponent<tk2dTextMesh>().text = source2[i]["price"];

                    lockinfo.SetActive(false);
                }
                else
                {
                    buyInfo.SetActive(false);
                    lockinfo.SetActive(true);
                    lockinfo.GetComponent<SysFontText>().Text = msystem.SlotUnlockConditionString(
                                                                source2[i]["condition"],
                                                                source2[i]["value"]);
                }

                // TouchedItem later uses this value to decide between the purchase or lock path
                // and the apply path.
                m_unlock_slot_check.Add(source2[i]["id"], unlock_state);

                // A badge name of "-" hides the badge. Otherwise the installed skin gets
                // "UI_shop_on" and every other skin gets its own badge.
                string hoticon = msystem.Hot_icon_name(source2[i]["state"]);
                if (hoticon == "-")
                    temp.transform.FindChild("state_icon").gameObject.SetActive(false);
                else
                {
                    temp.transform.FindChild("state_icon").gameObject.SetActive(true);
                    if (m_installedBG_id == source2[i]["item_id"] || m_installedTB_id == source2[i]["item_id"])
                        temp.transform.FindChild("state_icon").GetComponent<tk2dBaseSprite>().SetSprite("UI_shop_on");
                    else
                        temp.transform.FindChild("state_icon").GetComponent<tk2dBaseSprite>().SetSprite(hoticon);
                }

                // The grid name check limits the highlight to the grid of the matching type. The
                // installed slot gets the "UI_seed_growing" frame and a forced "UI_shop_on" badge,
                // even when its badge was hidden above; every other slot gets "UI_seed_select".
                if (m_installedBG_id == source2[i]["item_id"] && m_grid.name == m_grid_bg.name)
                {
                    temp.SetSprite("UI_seed_growing");

                    if (!temp.transform.FindChild("state_icon").gameObject.activeSelf)
                        temp.transform.FindChild("state_icon").gameObject.SetActive(true);
                    temp.transform.FindChild("state_icon").GetComponent<tk2dBaseSprite>().SetSprite("UI_shop_on");
                }
                else if (m_installedTB_id == source2[i]["item_id"] && m_grid.name == m_grid_table.name)
                {
                    temp.SetSprite("UI_seed_growing");

                    if (!temp.transform.FindChild("state_icon").gameObject.activeSelf)
                        temp.transform.FindChild("state_icon").gameObject.SetActive(true);
                    temp.transform.FindChild("state_icon").GetComponent<tk2dBaseSprite>().SetSprite("UI_shop_on");
                }
                else
                    temp.SetSprite("UI_seed_select");

            }
            else
                temp.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Every flow here ends by calling this, so the close sound and the "close_win" state machine
    /// event always go together.
    /// </summary>
    void CloseWin()
    {
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(SE_SYSTEM_NUMBER.windowClose);
        GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
    }

    void ResetBackbutton()
    {
        Memory.Instance.BackButton = false;
    }
    #endregion

    #region Touched SET
    /// <summary>
    /// The parameter is the tapped slot GameObject, not an id. Its name is the skin's database id,
    /// and the first matching row is used.
    /// </summary>
    public void TouchedItem(GameObject item_id)
    {
        m_set_btn_Name = item_id.name;
        Dictionary<string, string> chk = OwlDataAssetManager.Instance.FindData("db_item_skins", "id", m_set_btn_Name)[0];

        //선택 예외처리
        if (m_installedBG_id == chk["item_id"] && m_grid_bg.name == item_id.transform.parent.name)
        {
            GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(SE_SYSTEM_NUMBER.warning);
            return;
        }
        else if (m_installedTB_id == chk["item_id"] && m_grid_table.name == item_id.transform.parent.name)
        {
            GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(SE_SYSTEM_NUMBER.warning);
            return;
        }


        //구매 확인
        if (!m_unlock_slot_check[item_id.name])
        {
            // Condition "5" is the purchasable lock. The list holds the price type at index 0 and
            // the amount at index 1, which is the same order ConfirmBuyItem reads.
            if (chk["condition"] == "5")
            {
                List<string> priceSet = new List<string>();
                priceSet.Add(chk["price_type"]);
                priceSet.Add(chk["price"]);
                GameObject.Find("mainControl").GetComponent<Main_Control>().ConfirmMoney(priceSet, string.Format(msystem.TextLoad((int)Txt.garden_name_26),
                                    chk["name"].Replace("/n", System.Environment.NewLine)), msystem.TextLoad((int)Txt.common_ok), this.gameObject, "ConfirmBuyItem", "CancelTouchedItem");

            }
            else
                GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad((int)Txt.common_desert_lock_text), msystem.TextLoad((int)Txt.common_ok), 0, string.Empty);

            // Returning here keeps locked skins from ever reaching the apply confirmation.
            return;
        }

        // Type "3" selects the table message and flag; any other type is treated as a background.
        int error_msg = (int)Txt.garden_name_37;
        m_item_type_bg = true;
        if (chk["type"] == "3")
        {
            error_msg = (int)Txt.garden_name_39;
            m_item_type_bg = false;
        }

        // Confirm calls back by method name on this object: ConfirmTouchedItem on accept,
        // CancelTouchedItem on cancel.
        GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(string.Format(msystem.TextLoad(error_msg), chk["name"].Replace("/n", System.Environment.NewLine)), msystem.TextLoad((int)Txt.common_ok), gameObject, "ConfirmTouchedItem",
                                                                            "CancelTouchedItem", true, 0, null);
    }

    void ConfirmTouchedItem()
    {
        // The id written to storage is the row's "item_id", encrypted the same way the storage
        // keys are.
        string encypted_item_id = new SimpleAES().Encrypt(OwlDataAssetManager.Instance.FindData("db_item_skins", "id", m_set_btn_Name)[0]["item_id"]);

        GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad((int)Txt.garden_name_36), msystem.TextLoad((int)Txt.common_ok), 0, string.Empty);
        GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
        //item_Buy Request Not need - using only UserData            

        if (m_item_type_bg)
        {
            // The id is saved before the bundle loads because the loader reads it back from
            // storage rather than from this method.
            Save.SaveString((new SimpleAES()).Encrypt("KEY-GardenBG_ID"), encypted_item_id);
            GetAssetBundleGardenBG();
        }
        else
        {
            Save.SaveString((new SimpleAES()).Encrypt("KEY-GardenTable_ID"), encypted_item_id);
            GetAssetBundleGardenTable();
        }

    }

    #region ChangeGardenBG
    void GetAssetBundleGardenBG()
    {
        // The saved id is decrypted into Memory, or falls back to "0" when nothing is stored. That
        // id then names both the bundle and, in the callback, its assets.
        if (!string.IsNullOrEmpty(Load.LoadString((new SimpleAES()).Encrypt("KEY-GardenBG_ID"))))
            Memory.Instance.garden_bg_id = (new SimpleAES()).Decrypt(Load.LoadString((new SimpleAES()).Encrypt("KEY-GardenBG_ID")));
        else
            Memory.Instance.garden_bg_id = "0";

        base.GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("garden_bg_{0}.unity3d", Memory.Instance.garden_bg_id), GetAssetBundleGardenBG);
    }

    /// <summary>
    /// Loads the sprite collection "atlas_garden_bg_{id}", then one texture and one material for
    /// each texture in the collection. With 2 textures, it loads "atlas0", "atlas1", "atlas0
    /// material" and "atlas1 material". Unload(false) frees the bundle but keeps these loaded
    /// objects, so the lists in Memory stay usable for ChangeBackground.
    /// </summary>
    void GetAssetBundleGardenBG(AssetBundle tmp_AssetBundle)
    {
        Memory.Instance.Asset_garden_bg_col = tmp_AssetBundle.Load(string.Format("atlas_garden_bg_{0}", Memory.Instance.garden_bg_id), typeof(tk2dSpriteCollectionData));
        {
            tk2dSpriteCollectionData obj = Memory.Instance.Asset_garden_bg_col as tk2dSpriteCollectionData;
            Memory.Instance.Asset_garden_bg_atlas = new List<object>();
            Memory.Instance.Asset_garden_bg_mat = new List<object>();

            for (int atlasNumb = 0; atlasNumb < obj.textures.Length; atlasNumb++)
            {
                Memory.Instance.Asset_garden_bg_atlas.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", atlasNumb)));
                Memory.Instance.Asset_garden_bg_mat.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", atlasNumb)));
            }
        }
        tmp_AssetBundle.Unload(false);

        GameObject.Find("Garden_MainBg").GetComponent<Garden_Background>().ChangeBackground();
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

        CloseWin();
    }
    #endregion

    #region ChangeGardenTable
    void GetAssetBundleGardenTable()
    {
        // Same flow as the background loader, but the table id falls back to "100" when nothing is
        // stored.
        if (!string.IsNullOrEmpty(Load.LoadString((new SimpleAES()).Encrypt("KEY-GardenTable_ID"))))
            Memory.Instance.garden_table_id = (new SimpleAES()).Decrypt(Load.LoadString((new SimpleAES()).Encrypt("KEY-GardenTable_ID")));
        else
            Memory.Instance.garden_table_id = "100";

        base.GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("garden_table_{0}.unity3d", Memory.Instance.garden_table_id), GetAssetBundleGardenTable);
    }

    /// <summary>
    /// Mirrors the background callback, filling the table collection, atlas and material lists
    /// before redrawing the garden.
    /// </summary>
    void GetAssetBundleGardenTable(AssetBundle tmp_AssetBundle)
    {
        Memory.Instance.Asset_garden_table_col = tmp_AssetBundle.Load(string.Format("atlas_garden_table_{0}", Memory.Instance.garden_table_id), typeof(tk2dSpriteCollectionData));
        {
            tk2dSpriteCollectionData obj = Memory.Instance.Asset_garden_table_col as tk2dSpriteCollectionData;
            Memory.Instance.Asset_garden_table_atlas = new List<object>();
            Memory.Instance.Asset_garden_table_mat = new List<object>();

            for (int atlasNumb = 0; atlasNumb < obj.textures.Length; atlasNumb++)
            {
                Memory.Instance.Asset_garden_table_atlas.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", atlasNumb)));
                Memory.Instance.Asset_garden_table_mat.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", atlasNumb)));
            }
        }
        tmp_AssetBundle.Unload(false);

        GameObject.Find("Garden_MainBg").GetComponent<Garden_Background>().ChangeBackground();
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

        CloseWin();
    }
    #endregion 

    //UNlock MSG Cancel
    void CancelTouchedItem()
    {
        // Clearing the name means a later confirm without a new tap has no slot to look up.
        m_set_btn_Name = null;
    }
    #endregion

    #region Item Buy
    /// <summary>
    /// Indexes user data by the price type and compares it with the amount. If enough is held, a
    /// purchase request is sent with both current balances and the skin's "value" as the
    /// illustration id; otherwise the shop prompt opens. Type "1" charges money and type "2"
    /// charges stars; any other type sends neither field.
    /// </summary>
    void ConfirmBuyItem(List<string> a_price)
    {
        if (msystem.LoadUserData()[a_price[0].ToInt()] >= a_price[1].ToInt())
        {
            GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(SE_SYSTEM_NUMBER.buy);
            //Net Loading - start
            GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

            string url = Memory.Instance.serverUrl + "/ajax_BuyIllust.aspx";

            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("user_key", Memory.Instance.userkey);
            param.Add("uuid", Memory.Instance.uuid);
            param.Add("current_money", msystem.LoadUserData()[(int)OwlSaveKeyName.Money].ToString());
            param.Add("current_star", msystem.LoadUserData()[(int)OwlSaveKeyName.Star].ToString());
            param.Add("illust_id", OwlDataAssetManager.Instance.FindData("db_item_skins", "id", m_set_btn_Name)[0]["value"]);

            if (a_price[0] == "1")
            {
                param.Add("money", a_price[1]);
                param.Add("star", "0"); //MONEY TYPE (1=money, 2=star)
            }
            else if (a_price[0] == "2")
            {
                param.Add("money", "0");
                param.Add("star", a_price[1]);
            }

            // The loading indicator stays up until one of the result or failure handlers closes
            // it.
            UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<BuyIllustResult>(
                                                url, param, ResultBuySeedItem, Fail_Connect);
        }
        else
            GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(a_price[0].ToInt() + 30), msystem.TextLoad((int)Txt.common_ok), a_price[0].ToInt());

    }

    /// <summary>
    /// On success, the bought id and the server's balances are stored, and ShowWin rebuilds both
    /// grids so the slot appears unlocked. The two sync codes fetch fresh data from the server
    /// instead. Any other result uses the failure path.
    /// </summary>
    void ResultBuySeedItem(BuyIllustResult result)
    {

        if (result.result == (int)GlobalConsts.ErrorNumber.Success)
        {
            msystem.SaveSeedShopData(result.illust_id);
            msystem.ChangeUserData((int)OwlSaveKeyName.Money, result.money, false);
            msystem.ChangeUserData((int)OwlSaveKeyName.Star, result.star, false);

            
            GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
            GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

            ShowWin();
        }
        else if (result.result == (int)GlobalConsts.ErrorNumber.NEED_SYNC_CURRENCY)
            SyncDataNow();
        else if (result.result == (int)GlobalConsts.ErrorNumber.NEED_SYNC_ILLUST)
            SyncIllustData();
        else //FAIL
            Fail_Connect(0, "error");
    }

    /// <summary>
    /// Both sync requests send only the user key and uuid; their handlers close loading, show an
    /// update alert and close the window.
    /// </summary>
    void SyncDataNow()
    {
        string url = Memory.Instance.serverUrl + "/ajax_GetCurrency.aspx";

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("user_key", Memory.Instance.userkey);
        param.Add("uuid", Memory.Instance.uuid);

        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetCurrencyResult>(url, param, GetUserDataResult, Fail_Connect);
    }

    void SyncIllustData()
    {
        string url = Memory.Instance.serverUrl + "/ajax_GetIllust.aspx";

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("user_key", Memory.Instance.userkey);
        param.Add("uuid", Memory.Instance.uuid);

        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetIllustResult>(url, param, this.GetIllustResult, Fail_Connect);
    }

    void GetUserDataResult(GetCurrencyResult result)
    {
        // Only money, star and heart are replaced from the server before the whole array is saved
        // back.
        int[] data = msystem.LoadUserData();

        data[(int)OwlSaveKeyName.Money] = result.money;
        data[(int)OwlSaveKeyName.Star] = result.star;
        data[(int)OwlSaveKeyName.Heart] = result.heart;

        msystem.SaveUserData(data);
        GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);

        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad((int)Txt.common_update), msystem.TextLoad((int)Txt.common_ok), 0, string.Empty);
        CloseWin();
    }

    void GetIllustResult(GetIllustResult result)
    {
        Memory.Instance.LoadIllustData = result.illust;
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad((int)Txt.common_update), msystem.TextLoad((int)Txt.common_ok), 0, string.Empty);
        CloseWin();
    }

    /// <summary>
    /// Shared by network failures and unexpected result codes: it closes loading, asks the user to
    /// retry, and closes the window.
    /// </summary>
    void Fail_Connect(int result, string message)
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad((int)Txt.common_retry), msystem.TextLoad((int)Txt.common_ok), 0, string.Empty);
        CloseWin();
    }
    #endregion
}
