/*
 * Shows and plants seeds that come from an event rather than the shop, as a subclass of Seed that
 * uses its inherited getDB row, detail view and pot index. ShowInfo fills the detail view with a
 * grade star, a completion marker and free-planting controls. BuyItem opens a confirm dialog whose
 * callbacks lead to PlantSeed. PlantSeed picks the seed item id and sends a cooltime request that
 * spends no money or stars. Both the result handler and the transport-failure handler end by
 * sending "close_win" to the parent panel's PlayMaker FSM.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Syderex.CodeExtensions;

public class EventSeed : Seed
{
    public EventSeed(GameObject arg_obj_DetailView, int arg_PotID, string arg_SeedID, bool arg_Event) : base(arg_obj_DetailView, arg_PotID, arg_SeedID, arg_Event)
    {
    }

    public override void ShowInfo()
    {
        base.ShowInfo();
        // Set after base.ShowInfo so this value replaces whatever the base call left.
        UpdateTime = false;

        // A random_set of "-" or "0" hides the grade star. Any other value, for example "3", shows
        // the sprite "UI_grade_star_3".
        if (getDB["random_set"] == "-" || getDB["random_set"] == "0")
        {
            m_DetailView.seed_grade.gameObject.SetActive(false);
        }
        else
        {
            m_DetailView.seed_grade.gameObject.SetActive(true);
            m_DetailView.seed_grade.SetSprite(string.Format("UI_grade_star_{0}", getDB["random_set"]));
        }

        m_DetailView.m_Complete.SetActive(false);
        // The marker appears only when every entry in this item's mandrake list is owned at least
        // once. With 3 entries of which 2 are owned, 2 != 3 and it stays hidden. An empty list
        // gives 0 == 0, so it shows. The loop reads keys 0..Count-1, so the list's keys must run
        // from 0 without gaps.
        Dictionary<int, Dictionary<string, string>> get_mand_list = msystem.MandrakeListCreate(getDB["item_id"]);
        int get_com_count = 0;

        for (int cnt = 0; cnt < get_mand_list.Count; cnt++)
        {
            int get_mand_count = msystem.GetMandCount(get_mand_list[cnt]["type"].ToInt(), get_mand_list[cnt]["id"].ToInt());

            if (get_mand_count > 0)
            {
                get_com_count++;
            }
        }

        if (get_mand_list.Count == get_com_count)
        {
            m_DetailView.m_Complete.SetActive(true);
        }

        // Event seeds are planted for free, so the price icon and price value are hidden.
        m_DetailView.random_seeding_btn.SetActive(true);
        m_DetailView.have_label_1.SetActive(true);
        m_DetailView.have_label_2.SetActive(true);
        m_DetailView.random_seeding_price_icon.SetActive(false);
        m_DetailView.random_seeding_price_value.SetActive(false);
        m_DetailView.have_label_1.GetComponent<SysFontText>().Text = msystem.TextLoad(374);
        m_DetailView.have_label_2.GetComponent<SysFontText>().Text = msystem.TextLoad(374);
        // "{1}" is appended to the loaded text. The text itself must hold {0}, which receives the
        // cooltime setting. discript_3 goes at the end, with each literal "/n" turned into a line
        // break.
        _discript2.Text = string.Format(msystem.TextLoad(463) + "{1}", msystem.SettingLoad("shop_seed_cooltime"), getDB["discript_3"].Replace("/n", Environment.NewLine));

        Closing();
    }
    
    public override void BuyItem()
    {
        // The detail view object is passed with the callback names PlantSeed and PlantSeedError,
        // so the player's choice comes back as one of those calls instead of planting directly.
        Main_Control.GetInstance().ConfirmTypeTwoBtn(
            string.Format( msystem.TextLoad(47), getDB["name"]),
            msystem.TextLoad(427),
            msystem.TextLoad(30),
            m_obj_DetailView,
            "PlantSeedError",
            "PlantSeed",
            "PlantSeedError");
    }

    public override void PlantSeed()
    {
        // A random_set of exactly "-" draws a seed row between get_min and get_max and uses that
        // row's item_id. Any other value plants this item's own m_ItemID.
        int seedItemId = 0;

        // -값일 경우 이벤트 보상 리스트(접시꽃, 랜덤리스트), 다를 경우 일반 묘목
        if (getDB["random_set"].Equals("-"))
        {
            // 랜덤 리스트 받아온 뒤, 랜덤하게 묘목을 설정
            Dictionary<string, string> tmp_get_seed_db_data = GetRandomSeedID(getDB["get_min"], getDB["get_max"]);
            seedItemId = tmp_get_seed_db_data["item_id"].ToInt();
        }
        else
        {
            seedItemId = m_ItemID;
        }

        // The cooltime is keyed by this pot's id. cooltime_item_id carries EVENT_SEED_PREFIX +
        // seedItemId, and the completion handler subtracts the prefix again: with seed 120 it
        // sends prefix+120 and looks up 120. use_money and use_star are "0", while the current
        // local totals are sent along.
        Veltalor.NetworksUtility.QueryToServer<ChangeCoolTimeForEventResult>("ajax_ChangeCoolTimeForEvent.aspx",
            complete_ChangeCoolTimeForEvent, 
            fail_ChangeCoolTimeForEvent,
            "user_key", Memory.Instance.userkey,
            "uuid", Memory.Instance.uuid,
            "event_key", UnDisposableObjectsManager.m_EventManager.GetEventKey_Seed(getDB["item_id"].ToInt()).ToString(),
            "cooltime_id", Memory.Instance.pot_id[pot_id].ToString(),
            "cooltime_item_id", (EVENT_SEED_PREFIX + seedItemId).ToString(),
            "cooltime_interval", msystem.SettingLoad("event_cooltime"),
            "use_money", "0",
            "use_star", "0",
            "current_money", msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Money].ToString(),
            "current_star", msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Star].ToString());

        // The loading overlay is closed by CloseLoading on the success path.
        ShowLoading(true);
    }

    /// <summary>
    /// On success the server's cooltime is stored, with the interval passed for both time
    /// arguments. The returned use_money and use_star are then applied through ChangeUserData, and
    /// the top bar and pot info are redrawn.
    /// </summary>
    private void complete_ChangeCoolTimeForEvent(ChangeCoolTimeForEventResult arg_Result)
    {
        Veltalor.DebuggingUtility.Log("complete_ChangeCoolTimeForEvent");

        if (arg_Result.result == (int)GlobalConsts.ErrorNumber.Success)
        {
            msystem.SaveCoolTimeFromServer(arg_Result.cooltime_id, arg_Result.cooltime_interval.ToString(), arg_Result.cooltime_interval.ToString(), arg_Result.cooltime_item_id.ToString());
            msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, arg_Result.use_money, false);
            msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, arg_Result.use_star, false);
            GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
            GameObject.Find("sceneControl").GetComponent<sceneControl>().Show_PotInfo();
            GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
            // The seed name comes from the first db_seed_list row matching the returned item id
            // minus the prefix, so that row must exist.
            GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(
                string.Format(msystem.TextLoad(37),
                OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", (arg_Result.cooltime_item_id - EVENT_SEED_PREFIX).ToString())[0]["name"]),
                msystem.TextLoad(3),
                0,
                string.Empty);

            // Removes the consumed seed event using the event_key the server sent back.
            UnDisposableObjectsManager.m_EventManager.RemoveEvent(EventManager.TYPE.Seed, arg_Result.event_key);

            GameObject.Find("sceneControl").GetComponent<assetbundleControl>().SetAssetBundleFx();
        }
        else
        {
            // Any result other than Success shows the generic error and then resyncs cooltimes
            // from the server so local timers match it.
            Veltalor.DebuggingUtility.Log("Result of ChangeCoolTimeForEvent is not a SUCCESS");
            Fail_Connect(0, "error");
            GameObject.Find("sceneControl").GetComponent<sceneControl>().SyncCooltimeData();
        }

        // Runs after both branches, so the detail window closes whatever the result.
        m_DetailView.Parent_panel.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
    }

    /// <summary>
    /// Transport failure shows the same error and closes the window, but skips the cooltime resync
    /// done for a non-success result.
    /// </summary>
    private void fail_ChangeCoolTimeForEvent(int arg_Result, string arg_Msg)
    {
        Veltalor.DebuggingUtility.Log("fail_ChangeCoolTimeForEvent", arg_Result.ToString(), arg_Msg);
        Fail_Connect(0, "error");
        m_DetailView.Parent_panel.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
    }
}
