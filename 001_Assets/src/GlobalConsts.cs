using System;

public static class GlobalConsts
{
    /** 잘못된 날짜(2000/1/1 00:00:00) */
    public static readonly DateTime DEFAULT_DATETIME = DateTime.Parse("2000-01-01 00:00:00");
    /// <summary>
    /// A date-only parse yields midnight, so this compares equal to DEFAULT_DATETIME.
    /// </summary>
    public static readonly DateTime DEFAULT_DATE = DateTime.Parse("2000-01-01");
    /** 기본 최대 친구 기반값. */
    public static readonly int DEFAULT_FRIEND_BASE = 10;
    /** 기본 최대 친구 기반값. - 100개 이상시 */
    public static readonly int DEFAULT_FRIEND_UPPER_100 = 20;
    /** 최대 친구수 */
    public static readonly int MAX_FRIEND = 30;
    /** 기본 최대 친구수 보너스 단위. */
    public static readonly int BONUS_UNIT_BASE = 10;
    /** 기본 최대 친구수 보너스 단위. - 100개 이상시 */
    public static readonly int BONUS_UNIT_UPPER_100 = 20;
    /** SERVICE 시간 초당 선물 횟수 제한 */
    public static readonly int PRESENT_LIMIT_TIMEPERSECOND = 20 * 1 * 60 * 60;
    /** 친구 삭제 가능 시간(단위 시간) */
    public static readonly double REMOVE_FRIEND_LIMIT_TIMEPERHOUR = 12;

    public static readonly int MAX_MATERIAL_COUNT = 99;

    /** 한정 탐색 최대 아이디 */
    public static readonly int MAX_LIMITED_EXPLORE_ID = 300;
    /** 무한 탐색 최대 아이디 */
    public static readonly int MAX_UNLIMITED_EXPLORE_ID = 300;

    
    /** 탐색 도움 보상 금액 */
    public static readonly int EXPLORE_HELP_REWEARD_MONEY = 10;

    /** 탐색 도움 요청 간격 */
    public static readonly int EXPLORE_HELP_INTERVAL_HOUR = 6;//6시간 간격
        

    //==================== 페이스북 ===========================


    public static readonly string facebookCertifyURL = "https://graph.facebook.com/me/?access_token=";
    //==================== 단축 이벤트 ===========================

    public static readonly int MAX_INC_SHORT_EVENT_MONEY = 200;
    public static readonly int MAX_INC_SHORT_EVENT_STAR = 20;

	//==================== 삭제 처리 ===========================
	public static readonly int CHUNK_SIZE_COMPLETE_COLLECT_REWARD_BLOCK = 60;

    public class Messages
    {
    }

    public enum AccountType { GUEST = 0, FACEBOOK = 1, SYDEREX = 2 }
    public enum ChangeCoolTimeKeyCategoryType
    {
        ITEM_ID = 1,
        EXPIRE_TIME = 2,
        ITEM_ID_ONLY = 3
    }

    public enum CoolDownType
    {
        Sprinkler = 1,          // 물뿌리개
        GainHeart = 2,          // 하트 획득
        EventWildMandrake = 3,  // 이벤트-숨어있는 마칸드라
        CompositeMeterial = 4,  // 마칸드라-재료
        Pot_1_Seed = 5,         // 1번 씨뿌리개
        Pot_2_Seed = 6,         // 2번 씨뿌리개
        Pot_3_Seed = 7,         // 3번 씨뿌리개
        Pot_4_Seed = 8,         // 4번 씨뿌리개
        Pot_5_Seed = 9,         // 5번 씨뿌리개
        GainMoney = 10,         // 돈 획득
        GainStar = 11,          // 별 획득
		/// <summary>
		/// Implicitly 12, one past GainStar. New cooldown types must go before it to keep it as the
		/// upper bound.
		/// </summary>
		Max_CoolDown
    }
    public enum DeviceType { IOS = 0, ANDROID = 1 }
    public enum EventType
    {
        None = 0,
        CoolTime = 1,
        Explore = 2,
        /// <summary>
        /// Implicitly 3, one past the last real event type.
        /// </summary>
        Max
    }
    public enum ErrorNumber
    {
        // 자작 에러
        ASP_Exception = -2,
        SQL_Exception = -1,
        Success = 0,
        SQL_Unkown = 1,
        UnkownFailed = 2,
        SQL_NotExist_Owner = 10,

        // 테이블키, 패킷 파라매터 관련
        Invalid_UUID = 201,
        Invalid_InputParammeter = 202,

        //PurchaseReceipt 관련
        NotAValidPurchaseToken = 203,
        InsufficientAmountOfPayment = 204,

        // 계정 관련
        NotExistAccountFromID = 500,
        IsExistAccountFromID = 501,
        NotExistAccountFromUUID = 502,
        IsExistAccountFromUUID = 503,
        WrongPassword = 504,
        WrongMandrakeTableKey = 505,

        //SQL Action관련 Flag
        NEED_SYNC = 510,
        NEED_SYNC_CURRENCY = 511,             // 재화 싱크
        NEED_SNYC_FLOWERS = 512,              // 꽃 싱크
        NEED_SNYC_MAIL  = 513,                // 우편 싱크
        NEED_SYNC_TUTORIAL = 514,             // 튜토리얼 싱크
        NEED_SYNC_INVENTORY = 515,            // 인벤토리 싱크
        NEED_SYNC_ILLUST = 517,               // 일러스트 싱크

        NEED_SYNC_POD_LEVEL = 518,              // 새싹 싱크

        NEED_SYNC_FRIEND = 519,               // 친구정보 싱크

        NEED_SYNC_SHOP = 520,                 // 판매대 싱크
        NEED_SYNC_DAILYREWARD = 521,          // 데일리 보상 싱크

        NEED_SYNC_USERPUBLICDATA = 522,        //유저 공개정보 

        SHOP_SAME_VERSION = 530,              // 판매대 정보가 최신 버전임
        DAILYREWARD_SAME_VERSION = 531,        // 데일리 보상 정보가 최신 버전임

        SAME_NICK = 532,                      // 기존에 있는 닉네임을 변경하려고함
        FRIEND_FULL = 533,                    // 본인 친구 가득참
        FRIEND_TARGET_FULL = 534,             // 요청한 친구 가득참
        NEED_SYNC_MATERIAL = 535,
        INVALID_TABLE_KEY = 536,              // 요청한 테이블키가 유효하지 않음.
        NEED_SYNC_COOLTIME = 537,               // 쿨타임 정보 갱신( TIME으로 동기화 )
        NOT_EXIST_REQUEST_FRIEND = 538,         // 친구 신청자가 없음
        NOT_ENOUGH_FRIEND_REMOVE_TIME = 539,	// 친구를 삭제한지 12시간이 지나지 않음

        INVITED_FRIEND = 540,
        ALREAY_INVITE_FRIEND = 541,
        NOT_EXIST_FRIEND = 542,

        // 선물 관련
        ALREAY_PRESENT = 543,          

        //계정 삭제 관련 
        Failed_DELETE_ACCOUNT = 544,          // 계정 삭제에 실패함
        Duplicated_Nick_Name = 545,
        InvalidExplorationID = 546,            // 유효하지 않은 탐색 ID
        ExistRunningExplore = 547,              // 현재 진행중인 탐색이 있음
        NotExistRunningExpore = 548,            // 진행중인 탐색이 없음.
        CannotHelpedExploreFriend = 549,
        CannotSuccessExplore = 550,              // 탐색에 성공을 시킬 수 없음.
        AlradyCompletedExplore = 551,           // 이미 완료한 탐색 보상
        NotExistExploreReward = 552,            // 보상 기록이 없음
        INVALID_REWARD_ITEM = 553,              // 유효하지 않은 보상정보

        DUPLICATED_SERVICE_SERIAL = 554,
        INVALID_ILLUST_ID = 555,				// 유효하지 않은 일러스트 ID
        EXIST_ILLUST = 556,                     // 일러스트 정보가 이미 있음.

        NOT_EXIST_COOLTIME = 557,               // 존재하지 않는 쿨타임

        INVALID_EVENT_INFO = 558,               // 유효하지 않은 이벤트
        NEED_SYNC_EVENT = 559,                  // 이벤트 정보쿼리 -> 이벤트 ERROR로 변경

        DUPLICATED_EVENT_TERM = 560,            // 이벤트 기간 중복

        REWARD_SYSTEM_ALREADY_ACQUIRE = 561,    // 방금 획득함- 괜찮습니다.
        REWARD_SYSTEM_INVALID_REWARD_RECORD_ID = 562,      // 유효하지 않은 레코드 ID
        TREASURE_HUNT_FAILED_COMPLETE = 563,    
        TREASURE_HUNT_FAILED_RESET = 564,

        NEED_SYNC_LOGINREWARD_ITEM = 565,
        NEED_SYNC_LOGINREWARD_DAY = 566,

        COUPON_INVALID = 601,          // 쿠폰 코드가 유효하지 않을 때
        COUPON_NOTEXIST_REWARD = 602,  // 저럴리가 없겠지만 쿠폰은 있는데 보상이 없을 때
        COUPON_ALREADY_EXPIRED = 603,  // 기간만료 처리못했을 때 무슨 상황일지는 모르겠지만;
        COUPON_ALREADY_USED_SAME_EVENT = 604,  // 쿠폰 이벤트가 같을 시 재사용 불가 처리
        COUPON_ALREADY_USED = 605,  // 쿠폰 코드가 사용이 된 상태

        RECOMMAND_FAILED_REGISTER_PUBLIC_SERIAL = 611,  // 추천코드 공통시리얼을 통한 추천인을 등록 실패하였을 경우
        RECOMMAND_FAIELD_REGISTER_TARGET_NOT_EXISTS = 612,  // 추천인이 존재하지 않을 경우
        RECOMMEND_FAIELD_REGISTER_TARGET_ALREADY_RECOMMENDED = 613,  // 추천인이 이미 추천되어 있는 경우

        COLLECTQUEST_WRONG_ID = 631, // 잘못된 CollectQuest ID가 전달되었을 떄
        COLLECTQUEST_NOT_ENOUGH_CONDITION = 632, // 수집미션 조건이 만족하지 않은 경우
        COLLECTQUEST_ALREADY_COMPLETE = 633, // 이미 완료된 수집미션 관련 보상을 받으려 한 경우
        COLLECTQUEST_WRONG_REWARD = 634, // 수집미션 관련 보상의 값이 잘못된 경우

        UNITY_ADS_NOT_EXPIRE_COOLDOWN = 641, // 유니티 애드 보상의 쿨타임이 만료되지 않은 경우
        UNITY_ADS_NOT_ENOUGH_DAILY_PLAY_COUNT = 642, // 유니티 애드 보상의 일일 제한 횟수
        NEED_SYNC_UNITY_ADS = 643,              // 유니티 애드 정보 갱신

        UnkownException = 1300,
        WrongRequest_WrongBrower = 1302,				// 지원하지 않는 브라우저에서의 요청(예. IE 및 모바일 브라우저 등)
        WrongRequest_GET = 1033,
        Failed_IOSPush = 1034,
        Failed_AndroidPush = 1035,
        Failed_Regist_Facebook = 1036,
        INSERT_BLOCK_USER = 1037,                           // 차단된 계정의 접근
        REQUEST_FROM_BLOCK_USER = 1038,                     // 차단된 계정의 요청
        FAILED_CERTIFY_FACEBOOK = 1039,                     // 페이스북 인증 실패
        Failed_Excute_SQL = 1040,							// Query 실행 실패
    }
    public enum ItemType
    {
        None = 0,           // 지정되지 않음
        UserData = 1,       // 재화 및 기본 정보
        Inventory = 2,      // 아이템
        Mandrake_Normal = 3,     // 마칸드라
        Mandrake_Rare = 4,     // 레어마칸드라
        Mandrake_Composite = 5,     // 마칸드라 조합물
        Material = 6,     // 재료
        Explore = 7,		// 마칸드라 탐색
        BADGE = 8,			// 배지
        Illust = 9,         // 일러스트
        // 콜다운
        CoolDown = 100,
        EVENTSYSTEM = 101,   // 이벤트 시스템
        FLOWER = 102,       // 꽃
        TUTORIAL = 103,     // 튜토리얼
        FLOWER_TIME = 104,  // 남은 시간
        POT_LEVEL = 105,//새싹 레벨
    }
    public enum ItemType_1_ItemNumber
    {
        Money = 1,          // 돈
        Star = 2,           // 별
        Heart = 8,          // 하트
    }
    public enum ItemType_2_ItemNumber
    {
        Watering = 140,     // 물뿌리개
    }
    public enum MarketType { Apple = 0, Google = 1, TStore = 2, NStore = 3 }
    public enum RewardRecordType
    {
        TwitterShareMandrakeNormal = 2,
        TwitterShareMandrakeRare = 3,
        TwitterShareMandrakeMix = 4
    }
    public enum SystemConstants
    {
        SHOP_VERSION = 1,       // 사용안함(통합버전)
        ANDROID_ACCESS_TOKEN = 2,
        IOS_ACCESS_TOKEN = 3,
        DAILYREWARD_VERSION = 4, //오픈 90년 - 이 값이 256으로 밀림
    }

    public enum VerifyReceiptErrorCode
    {
        Success = 0,
        Unknown = 1,
        NotExistConfigInfo = 2,
        InvalidReceiveData = 3,
        InvalidReceiptData = 4

    }
    /// <summary>
    /// Maps a mandrake count to a friend limit, capped at MAX_FRIEND. Integer division truncates
    /// toward zero, so 50 gives 10 + 5 = 15 and 99 gives 19. A negative count can push the result
    /// below DEFAULT_FRIEND_BASE: -15 gives 10 + (-1) = 9.
    /// </summary>
    public static int GetMaxFriend(int mandrakeCount)
    {
        int maxFriend = DEFAULT_FRIEND_BASE;
        if (mandrakeCount > 100)
        {
            // Above 100 the count restarts from 20 and grows by one per 20 extra mandrakes. 101
            // gives 20 + 1/20 = 20, 140 gives 22 and 300 gives 30. The divisor here is
            // DEFAULT_FRIEND_UPPER_100, so changing that value moves both the starting point and
            // the step.
            maxFriend = DEFAULT_FRIEND_UPPER_100 + (mandrakeCount - 100) / DEFAULT_FRIEND_UPPER_100;
        }
        else
        {
            // Exactly 100 takes this branch: 10 + 100/10 = 20. That meets the 101 result, so the
            // limit does not drop at the boundary.
            maxFriend = DEFAULT_FRIEND_BASE + mandrakeCount / BONUS_UNIT_BASE;
        }

        // Applied after either branch. For example, 320 gives 31 and is clamped to 30.
        if (maxFriend > MAX_FRIEND) { return MAX_FRIEND; }


        return maxFriend;
    }

}
