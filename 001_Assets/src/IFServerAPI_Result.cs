/*
 * Result structures for server calls, grouped by feature region, for example RandomSeed passes
 * ChangeCoolTimeInfoResult to Request_For_Structured. Most carry an int result code beside the
 * changed values, and some use a bool is_success instead. Nested classes are the elements of the
 * lists some replies carry. Types.ChangeNick and the nested Result enums give names to some of the
 * numeric result codes.
 */
using System;
using System.Collections.Generic;

#region Account Function
public struct AccountInfo_v2
{
    public int result;
    public int accountType;                 // MainMenu.Login
    public string accountID;
}

public struct AccountLoginResult
{
    public int result;
    public string uuid;
    public long key;
    public ulong service_key;
}

public struct CreateAccountResult
{
    public int result;
    public string uuid;
    public long key;
    public ulong service_serial;
    public string user_data;                // <udata>..</udata><ubookn>.. (GetUserData_v3 의 내용)
}

public struct DeleteAccountResult
{
    public int result;
}

public static class Types
{
    /// <summary>
    /// Values for ChangeNickResult.result, cast from GlobalConsts.ErrorNumber so they compare equal
    /// to the numbers the server sends.
    /// </summary>
    public static class ChangeNick
    {
        public const int Success = (int)GlobalConsts.ErrorNumber.Success;
        /// <summary>
        /// A shortage of stars is reported with the NEED_SYNC_CURRENCY code.
        /// </summary>
        public const int NotEnoughtStar = (int)GlobalConsts.ErrorNumber.NEED_SYNC_CURRENCY;
        /// <summary>
        /// A rejected name shares the duplicate-nickname code.
        /// </summary>
        public const int InvalidName = (int)GlobalConsts.ErrorNumber.Duplicated_Nick_Name;
    }
}

public struct ChangeNickResult
{
    public int result;                      // Types.ChangeNick
    public string nick;
    public int use_star;                    // 남은 별
}

public struct GetServerTimeResult
{
    /// <summary>
    /// ServerClock subtracts the local DateTime.Now at arrival from this value and adds that offset
    /// to every later Now, e.g. server 12:00:05 against local 12:00:00 gives +5 seconds.
    /// </summary>
    public DateTime server_datetime;
}
#endregion  // Account Function

#region Currency Function
public struct GetCurrencyResult
{
    public int money;
    public int star;
    public int heart;
}

public struct GetInventoryResult
{
    public int item_id;
    public int item_count;
}

public struct AcquireCouponReward
{
    public int result;                      // 601 ~ 605 : GlobalConsts.ErrorNumber.COUPON_*
}
#endregion  // Currency Function

#region CoolTime Function
public struct AddNewCoolTimeResult
{
    public bool is_success;
    public int id;
    public long endtime;
    public int item_id;
    public int money;
    public int star;
}

/// <summary>
/// Reply to ajax_ChangeCoolTimeInfo_v2 as sent by RandomSeed.RandomSeedItem, and handled in
/// RandomSeed.SetRandomSeed.
/// </summary>
public struct ChangeCoolTimeInfoResult
{
    /// <summary>
    /// SetRandomSeed branches on this flag alone, because this reply carries no result code.
    /// </summary>
    public bool is_success;
    public int id;
    /// <summary>
    /// When RandomSeed reads this value, anything above RANDOM_SEED_PREFIX has the prefix removed
    /// before the seed list is searched by item_id.
    /// </summary>
    public int item_id;
    /// <summary>
    /// SetRandomSeed passes this value as both time arguments of msystem.SaveCoolTimeFromServer.
    /// </summary>
    public long endtime;
    /// <summary>
    /// SetRandomSeed hands money and star to msystem.ChangeUserData with addingStatpoint set to
    /// false.
    /// </summary>
    public int money;
    public int star;
}

public struct ReduceCoolTimeResult
{
    public bool is_success;
    public int id;
    public int item_id;
    public int money;
    public int star;
}

public struct CoolTimeChangeForPotResult
{
    public int result;
    public int cooltime_id;
    public int cooltime_interval;
    public int cooltime_item_id;
    public int use_money;
    public int use_star;

    /// <summary>
    /// Names for the values of result. The numbers match the server's error codes, with 0 for
    /// success.
    /// </summary>
    public enum Result
    {
        SUCCESS = 0,
        NotExistAccountFromUUID = 502,
        NEED_SYNC_CURRENCY = 511,
        NEED_SYNC_COOLTIME = 537,
        NOT_EXIST_COOLTIME = 557,
    }
}

public struct CoolTimeChangeForIllustFromMail
{
    public int result;
    public int cooltime_id;
    public int cooltime_interval;
    public int cooltime_item_id;

    /// <summary>
    /// The same codes as the pot variant, minus the currency and missing-cooldown cases.
    /// </summary>
    public enum Result
    {
        OK = 0,
        NotExistAccountFromUUID = 502,
        NEED_SYNC_COOLTIME = 537,
    }
}

public struct GainMoneyForCoolTimeResult
{
    public int result;
    public int id;
    public long endtime;
    public int item_id;
    public int gain_money;
}

public struct GainStarForCoolTimeResult
{
    public int result;
    public int id;
    public long endtime;
    public int item_id;
    public int gain_money;
    public int gain_star;
}

public struct GainMaterialForCoolTimeResult
{
    public int result;
    public long endtime;
    public int material_id;
    public int material_count;
}
#endregion  // CoolTime Function

#region Flower Function
public struct FlowerDataList2
{
    /// <summary>
    /// Each element describes one pot, keyed by pod_key; GetFlowersResult carries a single element
    /// of the same class.
    /// </summary>
    public List<FlowerData> flowerDatas;

    public class FlowerData
    {
        public long pod_key;
        public int podid;
        public int mandrakeid;
        public int rare;
        public int seedtype;
        public int endtime_scalar;
        public long endtime_scalar_origin;
        public int resttime;
    }
}

public struct GetFlowersResult
{
    public FlowerDataList2.FlowerData flower;
}

public struct HarvestResult_v2
{
    public bool is_success;
    public long pod_key;
    public int pod_id;
    public long next_endTime_scalar;
    public int next_id;
    public int next_rare;
    public int next_seed_type;
    public int harvest_id;
    public int harvest_rare;
    public int inc_money;
}

public struct IncMandrakeCurrencyResult
{
    public int result;
    public int mandrake_id;
    public int use_star;
}
#endregion  // Flower Function

#region Illust Function
public struct GetIllustResult
{
    public string illust;
}

public struct BuyIllustResult
{
    public int result;
    public int illust_id;
    public int money;
    public int star;
}
#endregion  // Illust Function

#region Material Function
public struct AcquireMaterialForCurrencyResult
{
    public int result;
    public int material_id;
    public int material_count;
    public int money;
    public int star;
}

public struct AcquireMaterialForItemResult
{
    public int result;
    public int material_id;
    public int material_count;
    public int item_id;
    public int item_count;
}

public struct AcquireMaterialForMaterialResult
{
    public int result;
    public int use_material_id;
    public int use_material_count;
    public int material_id;
    public int material_count;
    public int money;
    public int star;
}

public struct CompositeMandrakeResult
{
    public int result;
    public int mandrake_composite_id;
    public int money;
    public int star;
    public int use1_material_id;
    public int use1_material_count;
    public int use2_material_id;
    public int use2_material_count;
    public int use3_material_id;
    public int use3_material_count;
}
#endregion  // Material Function

#region Exploration Function
public struct GetRunningExploreResult
{
    public int result;
    public int explore_id;
    public int left_complete_in_second;
    public bool is_unlimited_type;
    public int explred_count;
    public int reward_item_type;
    public int reward_item_id;
    public int reward_item_count;
    /// <summary>
    /// Elements are the nested HelperFriend class below.
    /// </summary>
    public List<HelperFriend> helper_friend_list;

    public class HelperFriend
    {
        public long user_key;
        public string nick;
        public int avata;
        public int cnt_mandrake;
        public int cnt_illust;
        public string comment;
        public bool is_my_friend;
    }
}

public struct EventEnableListResult
{
    public List<EventState> event_state_list;
}
#endregion  // Exploration Function

#region Treasure Hunt Function
public struct GetTreasureHuntStateListResponse
{
    public int result;
    /// <summary>
    /// Elements are the nested TreasureHuntState class, one per slot_idx.
    /// </summary>
    public List<TreasureHuntState> stete_list;

    public class TreasureHuntState
    {
        public int mandrake_type;
        public int mandrake_id;
        public bool is_complete;
        public int slot_idx;
        public int left_expire_second;
    }
}

public struct CompleteTreasureHuntResponse
{
    public int result;
    public int use_star;
    public int reward_money;
    public int reward_star;
    public int reward_inventory_item_id;
    public int reward_inventory_item_count;
    public int reward_material_item_id;
    public int reward_material_item_count;
}
#endregion  // Treasure Hunt Function

#region Login Reward
public struct LoginRewardInfoList
{
    public int result;
    /// <summary>
    /// One entry per loginDay, with the item type, id and count given for that day.
    /// </summary>
    public List<LoginRewardInfo> loginRewardList;

    public class LoginRewardInfo
    {
        public int loginDay;
        public int itemID;
        public int itemType;
        public int itemCount;
    }
}
#endregion  // Login Reward

#region MailFunction
public struct MailList
{
    public List<MailItem> mails;

    /// <summary>
    /// One element of mails; is_item_recv tells whether the attached item has already been taken.
    /// </summary>
    public class MailItem
    {
        public long idx;
        public int item_type;
        public int item_id;
        public int item_count;
        public bool is_item_recv;
        public int delta_time;
        public string mail_title;
        public string message;
    }
}
#endregion  // MailFunction

#region RecommandFunction
public struct RecommendRewardInfoListResult
{
    public int result;
}
#endregion  // RecommandFunction
