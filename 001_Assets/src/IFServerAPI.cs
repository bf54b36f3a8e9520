using System;
using System.Collections.Generic;
using UnityEngine;

#region  UserSearch
/// <summary>
/// Each response here carries result as a plain int. Compare it to the nested Result, e.g. result 0
/// equals (int)Result.Success.
/// </summary>
public struct IsExistNickResponse
{
    public int result;
    public string nick;

    /// <summary>
    /// Casting an int to this enum never throws. An unlisted code such as 3 gives an unnamed value
    /// that matches no member.
    /// </summary>
    public enum Result
    {
        /// <summary>
        /// Each number must stay equal to the code it stands for. Renaming a member is harmless,
        /// renumbering it is not.
        /// </summary>
        Success = 0,       // 정상 응답
        UnkownFailed = 2,         // 알수 없는 에러
        Duplicated_Nick_Name = 545, // 닉네임 중복
    }
}

#endregion

#region Account Function (not used)
public struct ResultUUID
{
    public string uuid;
}
#endregion

#region Flower Function
/// <summary>
/// This shape has no result code; is_success alone reports the outcome.
/// </summary>
public struct ReduceTimeResult
{
    public bool is_success;
    public int type;
    public int star;
    public long item_table_key;
    public int item_id;
    public int item_count;
    public long pod_key;
    public int reduce_time;
    public int next_sprinkler_time;
    /// <summary>
    /// A default instance holds a null list here, so check before iterating.
    /// </summary>
    public List<FlowerDataList2.FlowerData> flowerDatas;
}
#endregion  // Flower Function

#region Illust Function
public struct UseIllustResult
{
    public int result;
    public int cooltime_id;          // 줄어든 쿨타임 대상 아이디
    public int cooltime_item_id;     // 줄일때 사용한 아이템 아이디
    public int cooltime_interval;    // 줄어든 시간
    public int illust_id;            // 사용한 일러스트 아이디

    /// <summary>
    /// Members are out of numeric order, e.g. 557 before 517. Lookup goes by value, not position.
    /// </summary>
    public enum Result
    {
        Success = 0,                    // 정상 응답
        UnkownFailed = 2,                      // 알수 없는 에러
        NotExistAccountFromUUID = 502,         // UUID 로 가입된 계정 정보가 없음
        NOT_EXIST_COOLTIME = 557,              // 쿨타임 시간을 줄일수 없는 상태
        NEED_SYNC_ILLUST = 517,                // [NEED_SYNC] 일러스트 데이터 동기화 필요
        NEED_SYNC_COOLTIME = 537,              // [NEED_SYNC] 쿨타임 동기화 필요
        INVALID_ILLUST_ID = 555,               // [INVALID_ARGUMENT] 타입의 일러스트 아이디
    };
}
#endregion  // Illust Function

#region MyWildFlower Function
/// <summary>
/// Copying this struct copies only the list reference, so both copies share one list.
/// </summary>
public struct MyWildFlowerList
{
    public List<WildFlower> list;
}
#endregion  // MyWildFlower Function

#region Friend Function
/// <summary>
/// Success is a bool instead of a code, so a failure carries no reason.
/// </summary>
public struct RequestAddWildFlowerResult
{
    public bool added;                      // 들꽃 추가 성공 여부
    public WildFlower wild_flower;          // 추가된 들꽃 정보(정상일 경우)
}

public struct RequestHelpWildFlowerResult
{
    public bool success;                    // 들꽃 돕기 성공여부
    public long wild_flower_key;            // 성공시 대상 들꽃 테이블키
    public List<WildFlower> list;           // 정상처리시 내 들꽃 목록
}
#endregion  // Friend Function

#region Exploration Function
public struct RequestStartExploreResult
{
    public int result;
    public int explore_id;
    public int use_money;
    public int use_star;
    public int event_key;
    public int event_left_enable_start_time;
    public int event_left_enable_end_time;
    /// <summary>
    /// Codes 502, 511 and 553 keep the same meaning in every response here that lists them.
    /// </summary>
    public enum Result
    {
        Success = 0,    // 정상 응답
        UnkownFailed = 2,      // 알수 없는 에러
        NotExistAccountFromUUID = 502, // UUID 로 가입된 계정 정보가 없음
        InvalidExplorationID = 546,      // 잘못된 탐험 아이디
        ExistRunningExplore = 547,         // 이미 탐험 중 이라 새로운 탐험 진행 불가(탐험이 없을때만 시작가능)
        CannotHelpedExploreFriend = 549,   // 이벤트 탐험 완료 요청은 가능하지만 타인을 도울수 없는 상태
        AlradyCompletedExplore = 551, //탐험 완료후에는 다시 시작할 수 없습니다.
        NEED_SYNC_CURRENCY = 511,                 // [NEED_SYNC] 재화동기화 필요
        INVALID_EVENT_INFO = 558,                 // [INVALID_ARGUMENT] 잘못된 이벤트 정보
        NEED_SYNC_EVENT = 559,                    // [NEED_SYNC] 이벤트 정보 동기화 필요
    };
}

public struct RequestCompleteExploreResult
{
    public int result;             // 실패시 실패코드라인
    public bool is_unlimited_type;
    public int explore_id;         // 성공시 실행한 탐험 아이디
    /// <summary>
    /// reward_item_type is short here, long in RecvMailResult and byte in ItemReward. ItemType's
    /// largest shown value, 140, fits all three.
    /// </summary>
    public short reward_item_type; // 성공시 획득 보상 타입 아이템 타입
    public int reward_item_id;     // 성공시 획득 보상 타입 아이템 아이디
    public int reward_item_count;  // 성공시 획득 보상 타입 아이템 개수
    public int explored_count; // 현재까지 탐험 한 횟수 ( 무한 탐험의 경우에만 해당 )
    public int use_star; //사용한 별 개수
    public enum Result
    {
        Success = 0,                                  // 정상 응답
        UnkownFailed = 2,                                    // 알수 없는 에러
        CannotSuccessExplore = 550,                      // 탐험을 성공 할 수 없는 상태
        InvalidExplorationID = 546,                                 // 잘못된 탐험 아이디
        AlradyCompletedExplore = 551,                   // 이미 완료된 탐험
        INVALID_REWARD_ITEM = 553,                        // 잘못된 보상 아이템 (재화의 종류, 보상 테이블에 없는 아이템 등…)
        NEED_SYNC_CURRENCY = 511,                // [NEED_SYNC] 재화동기화 필요
    };
}

public struct RequestCancelExploreResult
{
    public int result;
    public int explore_id;
    public enum Result
    {
        Success = 0,      // 정상 응답
        UnkownFailed = 2,        // 알수 없는 에러
        NotExistRunningExpore = 548, //진행중인 탐험이 없음
    };
}

public struct RecvHelpExploreRewardResult
{
    public int result;
    public int recv_reward_count;
    public int reward_money;
    public enum Result
    {
        Success = 0,               // 정상 응답
        UnkownFailed = 2,                 // 알수 없는 에러
        NotExistExploreReward = 552, // 탐험 보상이 없음
    };
}
#endregion // Exploration Function

#region  // Reward System functions
public struct RequestRewardOnRewardSystemResponse
{
    public int result;
    public int reward_record_type;     // 받으려고 하는 보상 타입
    public int reward_record_id;         // 받으려고 하는 보상인 경우 해당 ID

    public enum Result
    {
        Success = 0,
        UnkownFailed = 2,
        NotExistAccountFromUUID = 502,             // uuid로 가입된 계정이 없을 경우
        REWARD_SYSTEM_ALREADY_ACQUIRE = 561,        // 이미 보상을 받은 대상
        REWARD_SYSTEM_INVALID_REWARD_RECORD_ID = 562  // 보상 레코드 아이디가 잘못됨
    }
}
#endregion  // Reward System functions

#region  MailFunciton
public struct MailInfo
{
    public int count;                       // 메일 총 갯수
    public int item_not_recv_count;         // 빈공간 없어서 받지 못한 보상이 있는 메일 갯수
}

/// <summary>
/// This Result has no 2 or 502, unlike most responses, so either code casts to an unnamed value.
/// </summary>
public struct RecvMailResult
{
    public int result;
    public long mail_key;                   // 메일 테이블 키
    public long reward_item_type;           // 보상타입(Protocol.ItemType)
    public int reward_item_id;              // 보상타입 Currency일 경우 0
    public int reward_item_count;           // 보상개수(재화의 경우 재화 최대 획득량을 넘어서는 경우에도 보상 지급은 되지 않지만 획득량은 포함)

    public enum Result
    {
        Success = 0,                            // 정상 응답
        NEED_SNYC_MAIL = 513,                   // [NEED_SYNC] 우편정보 동기화 필요
        INVALID_REWARD_ITEM = 553,              // [INVALID_ARGUMENT] 잘못된 보상 아이템 (재화의 종류, 보상 테이블에 없는 아이템 등…)
        InvalidExplorationID = 546              // [INVALID_ARGUMENT] 잘못된 테이블 키
    }
}
#endregion  //MailFunction

#region Currency Function
public struct TutorialRewardForCurrencyResult
{
    public int result;
    public long tutorial_key;
    public int tutorial_id;
    public int tutorial_current_value;
    public int tutorial_next_value;  //들꽃 갯수
    public int money;
    public int star;
    public int heart;

    public enum Result
    {
        Success = 0,                         // 정상 응답
        NEED_SYNC_CURRENCY = 511,            // [NEED_SYNC] 재화동기화 필요
        NEED_SYNC_TUTORIAL = 514,
    }
}
#endregion // Currency Function

#region : Tutorial Function
/// <summary>
/// Shares its tutorial fields with the two tutorial reward results; only the reward part differs.
/// </summary>
public struct TutorialIncValueResult
{
    public int result;
    public long tutorial_key;
    public int tutorial_id;
    public int tutorial_current_value;
    public int tutorial_next_value;  //들꽃 갯수

    public enum Result
    {
        Success = 0,                         // 정상 응답
        NEED_SYNC_TUTORIAL = 514,            // [NEED_SYNC] 튜토리얼 동기화 필요
    }
}

public struct TutorialRewardForItemResult
{
    public int result;
    public long tutorial_key;
    public int tutorial_id;
    public int tutorial_current_value;
    public int tutorial_next_value;  // 들꽃 갯수
    public long item_table_key;      // 아이템 테이블 키
    public int item_id;              // 아이템 아이디
    public int item_count;           // 아이템 수량

    public enum Result
    {
        Success = 0,                         // 정상 응답
        NEED_SYNC_INVENTORY = 515,           // [NEED_SYNC] 아이템 동기화 필요
        NEED_SYNC_TUTORIAL = 514,            // [START] 튜토리얼 동기화 필요
    }
}
#endregion  // Tutorial Function

#region : UnityAds Function
/// <summary>
/// A 641 failure waits on cooldownExpireLeftTime, a 642 failure on playCountResetLeftTime.
/// </summary>
public struct UnityAdsRequestRewardResponse
{
    public int result;
    public short rewardItemType;
    public int rewardItemID;
    public int rewardItemCount;
    public int playCount;                 // 오늘 광고 시청 회수
    public int leftPlayCount;             // 광고를 시청 할 수 있는 남은 횟수
    public int playCountResetLeftTime;    // 시청 가능 횟수 리셋 되기 까지 남은 시간
    public int cooldownExpireLeftTime;    // 다음 광고 시청 가능 시간 남은 시간(-값이면 이미 시청 가능하다는 뜻) 
    public int totalPlayCount;

    public enum Result
    {
        Success = 0,                            // 정상 응답
        UnkownFailed = 2,                              // 알수 없는 에러
        Invalid_InputParammeter = 202,                 // 잘못된 입력값
        NotExistAccountFromUUID = 502,                 // UUID 로 가입된 계정 정보가 없음
        UNITY_ADS_NOT_EXPIRE_COOLDOWN = 641,           // 쿨타임이 끝나지 않음          
        UNITY_ADS_NOT_ENOUGH_DAILY_PLAY_COUNT = 642,   // 시청 가능 횟수를 초과 함
        NEED_SYNC_UNITY_ADS = 643,                     // Uniy Ads 재생 정보 동기화
        /// <summary>
        /// 510 is the general sync code, distinct from 643 for ad play state.
        /// </summary>
        NEED_SYNC = 510
    };
}

/// <summary>
/// Same counters as the reward response, but without reward fields and with fewer failure codes.
/// </summary>
public struct UnityAdsStateResponse
{
    public int result;
    public int playCount;                 // 오늘 광고 시청 회수
    public int leftPlayCount;             // 광고를 시청 할 수 있는 남은 횟수
    public int playCountResetLeftTime;    // 시청 가능 횟수 리셋 되기 까지 남은 시간
    public int cooldownExpireLeftTime;    // 다음 광고 시청 가능 시간 남은 시간(-값이면 이미 시청 가능하다는 뜻) 
    public int totalPlayCount;

    public enum Result
    {
        Success = 0,                               // 정상 응답
        UnkownFailed = 2,                                 // 알수 없는 에러
        NotExistAccountFromUUID = 502,                    // UUID 로 가입된 계정 정보가 없음           
    };
}
#endregion // Unity Ads Function

#region : Pod Function
/// <summary>
/// pod_number and pod_level are short, so their values range only from -32768 to 32767.
/// </summary>
public struct UpgradePodResult
{
    public int result;
    public short pod_number;
    public short pod_level;
    public int money;
    public int star;

    public enum Result
    {
        Success = 0,                            // 정상 응답
        NEED_SYNC_CURRENCY = 511,                // [NEED_SYNC] 재화동기화 필요
        NEED_SYNC_POD_LEVEL = 518,              // [NEED_SYNC] 포드 레벨 동기화 필요
    }
}
#endregion  // Pod Function

#region : Mandrake
/// <summary>
/// As with the friend results, success is a bool, so a failure carries no code.
/// </summary>
public struct WildFlowerHarvestResult
{
    public bool success;                    // 들꽃 수확 성공여부
    public long wild_flower_key;            // 성공시 대상 들꽃 테이블키
    public int mandrake_id;                 // 성공시 획득 만드레이크 아이디
    public int rare;                        // 획득시 만드레이크 레어도
    public int money;                       // 획득 골드 양
}

public struct SellMaterialResult
{
    public int result;
    public int material_id;                    // 판매 대상 만드레이크 아이디
    public int material_count;
    public int money;

    public enum Result
    {
        Success = 0,                            // 정상 응답
        NotExistAccountFromUUID = 502,     // UUID 로 가입된 계정 정보가 없음
        NEED_SYNC_MATERIAL = 535,           // [NEED_SYNC] 재료 보유 정보  동기화 필요
        INVALID_TABLE_KEY = 536,            // [INVALID_ARGUMENT] 정상 테이블 키가 아님
    }
}
#endregion // MandrakeFunction

#region received item Function
/// <summary>
/// item_type is a byte, so only types 0 to 255 fit. Every ItemType shown, up to 140, does.
/// </summary>
public struct ItemReward
{
    public bool is_success;                 // 보상여부(레미의 요정의 보급에서 보상 요청시에만 유효)
    public int item_id; //0 for cash
    public int item_count;
    public byte item_type;
}
#endregion

#region : ActionPoint

/// <summary>
/// The single-friend result names the sender in uuid_friend; the all-friends result below has no
/// such field.
/// </summary>
public struct RecvPresentFromFriendResult
{
    public int result;
    public string uuid_friend;
    public int item_id;
    public long item_table_key;
    public int item_count;

    public enum Result
    {
        Success = 0,                     // 정상 응답
        NEED_SYNC_FRIEND = 519,              // [NEED_SYNC] 친구 동기화 필요
        NEED_SYNC_INVENTORY = 515,            // [NEED_SYNC] 아이템 동기화 필요
    }
}

public struct RecvPresentFromFriendAllResult
{
    public int result;
    public int item_id;
    public long item_table_key;
    public int item_count;

    /// <summary>
    /// Same codes as the single-friend result, listed in another order.
    /// </summary>
    public enum Result
    {
        Success = 0,                     // 정상 응답
        NEED_SYNC_INVENTORY = 515,           // [NEED_SYNC] 아이템 동기화 필요
        NEED_SYNC_FRIEND = 519,              // [NEED_SYNC] 친구 동기화 필요
    }
}
#endregion // : Action Point

#region  // RecommandFunction

public struct RecommendRegisterTargetResult
{
    public int result;
    public enum Result
    {
        Success = 0,                         // 정상 응답
        UnkownFailed = 2,                           // 알수 없는 에러
        NotExistAccountFromUUID = 502,          // UUID 로 가입된 계정 정보가 없음
        RECOMMAND_FAIELD_REGISTER_TARGET_NOT_EXISTS = 612,     // 대상 시리얼을 가진 유저가 존재하지 않음
        RECOMMEND_FAIELD_REGISTER_TARGET_ALREADY_RECOMMENDED = 613      // 이미 추천을 받아서 새로 등록 할 수 없음
    };
}


public struct RecommendStateResult
{
    public int result;
    public string recommend_public_serial;
    public int recommended_count;
    public bool is_recommend_target;
    public int limit_mandrake_count;
    public enum Result
    {
        Success = 0,                         // 정상 응답
        UnkownFailed = 2,                           // 알수 없는 에러
        NotExistAccountFromUUID = 502,          // UUID 로 가입된 계정 정보가 없음
    };
}
#endregion    // RecommandFunction

#region  : Treasure Hynt Function
/// <summary>
/// Only a code comes back, with no hunt state attached.
/// </summary>
public struct ResetTreasureHuntResponse
{
    public int result;

    public enum Result
    {
        Success = 0,   // 정상 응답
        UnkownFailed = 2, // 알수 없는 에러
        NotExistAccountFromUUID = 502,  // 계정이 없는 경우
        TREASURE_HUNT_FAILED_RESET = 564  // 리셋 실패
    }
}
#endregion  // Treasure Hynt Function

#region : Login Reward
/// <summary>
/// leftNextLoginRewardSecond is an int of seconds, so it spans up to about 68 years.
/// </summary>
public struct LoginRewardState
{
    public int result;
    public short nextLoginRewardDay;
    public int leftNextLoginRewardSecond;
    public enum Result
    {
        Success = 0,
        UnkownFailed = 2,
        NotExistAccountFromUUID = 502,       // uuid로 가입된 계정이 없을 경우
    }
}

/// <summary>
/// 565 and 566 are separate codes, split by item and day in their names, though both carry the same
/// note.
/// </summary>
public struct LoginRewardAcquireResponse
{
    public int result;
    public short rewardLoginDay;
    public short rewardItemType;
    public int rewardItemID;
    public int rewardItemCount;
    public enum Result
    {
        Success = 0,
        UnkownFailed = 2,
        NotExistAccountFromUUID = 502,                // uuid로 가입된 계정이 없을 경우
        NEED_SYNC_LOGINREWARD_ITEM = 565,            // [NEED_SYNC] 로그인 보상 정보 동기화 필요
        NEED_SYNC_LOGINREWARD_DAY = 566,            // [NEED_SYNC] 로그인 보상 정보 동기화 필요
        INVALID_REWARD_ITEM = 553,               // 잘못된 보상 아이템
        NEED_SYNC = 510,                         // [NEED_SYNC] 재화, 유료재화, 스태미너 정보 동기화 필요
    }
}
#endregion // Login Reward

#region : Collect Quest
public struct IsCompleteCollectQuest
{
    public int result;
    public int collectQuestID;
    public bool isComplete;
    public enum Result
    {
        Success = 0,
        UnkownFailed = 2,
        NotExistAccountFromUUID = 502,                // uuid로 가입된 계정이 없을 경우
        COLLECTQUEST_WRONG_ID = 631
    }
}

public struct RequestCompleteCollectQuestResponse
{
    public int result;
    public int collectQuestID;
    public short rewardItemType;
    public int rewardItemID;
    public int rewardItemCount;
    public enum Result
    {
        Success = 0,
        UnkownFailed = 2,
        NotExistAccountFromUUID = 502,                // uuid로 가입된 계정이 없을 경우
        COLLECTQUEST_WRONG_ID = 631,                 // 잘못된 컬렉트 퀘스트 ID
        COLLECTQUEST_NOT_ENOUGH_CONDITION = 632,     // 컬렉트 퀘스트 조건 달성하지 못함
        COLLECTQUEST_ALREADY_COMPLETE = 633,         // 컬렉트 퀘스트 이미 완료 (보상을 다른 기기에서 딴 경우)
        COLLECTQUEST_WRONG_REWARD = 634              // 컬렉트 퀘스트 보상 문제

    }
} // Collect Quest
#endregion
