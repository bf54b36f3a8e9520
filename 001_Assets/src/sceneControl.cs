/*
 * Runs the garden scene: startup, server syncing and opening and closing its pop-up windows. Start
 * chains server calls for user properties, then login-reward state, then the reward list, and may
 * end in the daily reward panel; once Close_DailyReward runs, a stored unfinished purchase can be
 * retried. Start also lays out the five pots, fetches the server hour for the background and
 * starts the analytics sessions. Each Open_ method instantiates a prefab and keeps the instance
 * either in a private _get_ field or in one of the three UI layer slots on Memory.Instance, which
 * is what CloseAllWin later destroys. Flower and cooldown data from the server is written into
 * msystem storage before the matching garden objects reload.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using IgaworksUnityAOS;
using OwlDataAssetComponent;
using Syderex.CodeExtensions;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Needs HttpRequester and assetbundleControl components on the same GameObject, because
/// GetComponent results are used without null checks.
/// </summary>
public class sceneControl : MonoBehaviour
{
  /// <summary>
  /// Public obj_ fields are prefabs serialized on this MonoBehaviour. Where a private _get_ field
  /// follows one, it holds the live instance this class opened, so CloseAllWin can destroy it.
  /// </summary>
  public GameObject obj_FlowerWaitFx;
  public GameObject obj_FlowerJabchoFx;
  public GameObject obj_Shop_PotList;
  private GameObject _get_Shop_PotList;
  public GameObject obj_Garden_ItemInfo;
  private GameObject _get_Garden_ItemInfo;
  public GameObject obj_Garden_DorongInfo;
  public GameObject obj_Menu_Panel;
  private GameObject _get_Menu_Panel;
  public GameObject obj_InGameNotice;
  private GameObject _get_InGameNotice;
  public GameObject obj_CollectionBoolMand;
  public GameObject obj_CollectionBoolIllust;
  public GameObject obj_CollectionBoolStory;
  private GameObject _get_CollectionBoolPanel;
  public GameObject obj_GameOption;
  private GameObject _get_GameOption;
  public GameObject obj_GameHelp;
  private GameObject _get_GameHelp;
  public GameObject obj_FlowerInfo;
  private GameObject _get_FlowerInfo;
  public GameObject obj_Garden_PotInfo;
  private GameObject _get_Garden_PotInfo;
  public GameObject obj_Garden_Select_Pot;
  public GameObject obj_StaffInfo;
  private GameObject _get_StaffInfo;
  public GameObject obj_DailyRewardPanel;
  private GameObject _get_DailyRewardPanel;
  public GameObject obj_MailPanel;
  private GameObject _get_MailPanel;
  public GameObject obj_NewFindMandPanel;
  public GameObject obj_Shop_Store;
  private GameObject _get_Shop_Store;
  public GameObject obj_FriendPanel;
  private GameObject _get_FriendPanel;
  public GameObject obj_FriendFindPanel;
  private GameObject _get_FriendFindPanel;
  public GameObject obj_FriendRequestPanel;
  private GameObject _get_FriendRequestPanel;
  public GameObject obj_FriendEditPanel;
  private GameObject _get_FriendEditPanel;
  public GameObject obj_FriendInvitePanel;
  public GameObject obj_HouseMain;
  private GameObject _get_HouseMain;
  public GameObject obj_HousePanelMix;
  private GameObject _get_HousePanelMix;
  public GameObject obj_HouseInfo;
  private GameObject _get_HouseInfo;
  public GameObject obj_HouseInfoMix;
  public GameObject obj_StoryPanel;
  private GameObject _get_StoryPanel;
  public GameObject obj_DetailIllustPanel;
  private GameObject _get_DetailIllustPanel;
  public GameObject obj_DetailMandrakePanel;
  public GameObject obj_DetailMandrakeMixPanel;
  private GameObject _get_DetailMandrakePanel;
  public GameObject obj_RegistAccount;
  private GameObject _get_RegistAccount;
  public GameObject obj_Tamhum_Main;
  private GameObject _get_Tamhum_Main;
  public GameObject obj_Tamhum_List;
  private GameObject _get_Tamhum_List;
  public GameObject obj_Tamhum_Gogo;
  private GameObject _get_Tamhum_Gogo;
  public GameObject obj_Tamhum_Goguma_result;
  private GameObject _get_Tamhum_Goguma_result;
  public GameObject obj_Tamhum_Goguma;
  public GameObject obj_ChangePass_Panel;
  public GameObject obj_Combine_Panel;
  private GameObject _get_Combine_Panel;
  public GameObject obj_Combine_Info;
  private GameObject _get_Combine_Info;
  public GameObject obj_Combine_Inven;
  public GameObject obj_Meterial_Combine;
  public GameObject obj_Meterial_Sell;
  public GameObject obj_House_EditPanel;
  public GameObject obj_CollectionReward;
  public GameObject obj_Garden_Pot_List;
  public GameObject obj_GardenBG_List;
  /// <summary>
  /// Flower objects gathered by Show_PotInfo, four per open pot in pot order. SettingFlowerData
  /// relies on this order to match server rows by index.
  /// </summary>
  public List<GameObject> get_flower_list = new List<GameObject>();

  private void Start()
  {
    // Both count checks compare current counts with the cached values in Memory. Those caches
    // change only in GetUserData, which runs when the response arrives, so both calls here see the
    // same cached values.
    this.CheckDailyReward();
    this.CheckMandrakeCount();
    this.GetComponent<assetbundleControl>().SetAssetBundleFx();
    IgaworksUnityPluginAOS.Common.setUserId(Memory.Instance.userkey);
    // The ad is shown only when the setting is exactly the string "1"; any other value skips it.
    if (msystem.SettingLoad("cross_promotion_main_show_android") == "1")
      IgaworksUnityPluginAOS.Promotion.showAD(msystem.SettingLoad("cross_promotion_main_key_android"));
    // The saved flag makes this retention event fire once per local save, not once per launch.
    if (!Load.LoadBool("TutorialEnd_GameStart"))
    {
      IgaworksUnityPluginAOS.Adbrix.retention("TutorialEnd_GameStart");
      Save.SaveBool("TutorialEnd_GameStart", true);
    }
    LiveOpsControl.LiveOpsStartUp();
    LiveOpsControl.SetLiveOpsPushEnable(Load.LoadBool("SET_PUSH"));
    // Must run before any SyncFlowerData, because it fills get_flower_list, which
    // SettingFlowerData indexes.
    this.Show_PotInfo();
    this.CheckDayNight();
    UnDisposableObjectsManager.m_obj_EventManager.GetComponent<EventManager>().GetEventListFromServer();
    Main_Control.GetInstance().ShowEventBanner(true);
  }

  /// <summary>
  /// Unity passes true when the app goes to the background and false when it returns. Each branch
  /// ends or starts the session on both trackers so the tracked time excludes the paused period.
  /// </summary>
  private void OnApplicationPause(bool pause)
  {
    LiveOpsControl.OnApplicationPause(pause);
    if (pause)
    {
      Debug.Log("MandrakeBoys - Paused");
      IgaworksUnityPluginAOS.Common.endSession();
      Nex8Tracking.Tracker.Instance.EndSession();
    }
    else
    {
      Debug.Log("MandrakeBoys - Resume");
      IgaworksUnityPluginAOS.Common.startSession();
      Nex8Tracking.Tracker.Instance.StartSession();
    }
  }

  /// <summary>
  /// Destroys every window reference this class or the Memory layer slots hold. A slot keeps only
  /// the last window opened into it, because opening another window into the same slot overwrites
  /// the reference.
  /// </summary>
  public void CloseAllWin()
  {
    // Cleared first so back-button handling stops before the windows go away.
    Memory.Instance.BackButton = false;
    if (Memory.Instance.UI_Layer_1 != null)
      Object.Destroy(Memory.Instance.UI_Layer_1);
    if (Memory.Instance.UI_Layer_2 != null)
      Object.Destroy(Memory.Instance.UI_Layer_2);
    if (Memory.Instance.UI_Layer_3 != null)
      Object.Destroy(Memory.Instance.UI_Layer_3);
    if (this._get_Combine_Panel != null)
      Object.Destroy(this._get_Combine_Panel);
    // The explore list and run windows are checked only while the explore main window exists.
    if (this._get_Tamhum_Main != null)
    {
      Object.Destroy(this._get_Tamhum_Main);
      if (this._get_Tamhum_List != null)
        Object.Destroy(this._get_Tamhum_List);
      // The run window is not destroyed here. Instead it gets a close_win event on its PlayMaker
      // FSM, and the main BGM is resumed. GameObject.Find throws if no soundControl object exists.
      if (this._get_Tamhum_Gogo != null)
      {
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_ResumeMain();
        this._get_Tamhum_Gogo.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
      }
    }
    // Help, option and account windows are handled only while the menu panel exists.
    if (this._get_Menu_Panel != null)
    {
      Object.Destroy(this._get_Menu_Panel);
      if (this._get_GameHelp != null)
        Object.Destroy(this._get_GameHelp);
      if (this._get_GameOption != null)
        Object.Destroy(this._get_GameOption);
      if (this._get_RegistAccount != null)
        Object.Destroy(this._get_GameOption);
    }
    // Event focus is closed before the info window goes, for both the flower and the pot info.
    if (this._get_FlowerInfo != null)
    {
      GameObject.Find("mainControl").GetComponent<Main_Control>().CloseEventFocus();
      Object.Destroy(this._get_FlowerInfo);
    }
    if (this._get_Garden_PotInfo != null)
    {
      GameObject.Find("mainControl").GetComponent<Main_Control>().CloseEventFocus();
      Object.Destroy(this._get_Garden_PotInfo);
    }
    if (this._get_Garden_ItemInfo != null)
      Object.Destroy(this._get_Garden_ItemInfo);
    if (this._get_Shop_PotList != null)
      Object.Destroy(this._get_Shop_PotList);
    if (this._get_MailPanel != null)
      Object.Destroy(this._get_MailPanel);
    // UnLoadAsset is called while the component is still reachable, since Destroy would remove it.
    if (this._get_HouseMain != null)
    {
      this._get_HouseMain.GetComponent<House_Panel>().UnLoadAsset();
      Object.Destroy(this._get_HouseMain);
    }
    if (this._get_HousePanelMix != null)
    {
      this._get_HousePanelMix.GetComponent<House_Panel_Mix>().UnLoadAsset();
      Object.Destroy(this._get_HousePanelMix);
    }
    if (this._get_Shop_Store != null)
      Object.Destroy(this._get_Shop_Store);
    if (this._get_FriendPanel != null)
    {
      Object.Destroy(this._get_FriendPanel);
      if (this._get_FriendFindPanel != null)
        Object.Destroy(this._get_FriendFindPanel);
      if (this._get_FriendRequestPanel != null)
        Object.Destroy(this._get_FriendRequestPanel);
      if (this._get_FriendEditPanel != null)
        Object.Destroy(this._get_FriendEditPanel);
    }
    if (this._get_DetailIllustPanel != null)
      Object.Destroy(this._get_DetailIllustPanel);
    if (this._get_DetailMandrakePanel != null)
      Object.Destroy(this._get_DetailMandrakePanel);
    // Unity defers Destroy to the end of the frame, after which its overloaded == reports the
    // field as null. Open_HouseInfo relies on that check to build a fresh instance.
    if (!(this._get_HouseInfo != null))
      return;
    Object.Destroy(this._get_HouseInfo);
  }

  /// <summary>
  /// The house editor goes into UI layer 2 at z 50, so CloseAllWin removes it with that layer.
  /// </summary>
  public void Open_HouseEditPanel()
  {
    Memory.Instance.UI_Layer_2 = Object.Instantiate(this.obj_House_EditPanel, new Vector3(0.0f, 0.0f, 50f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_2.GetComponent<House_EditPanel>().ShowHouseEditPanel();
  }

  /// <summary>
  /// Error handler in the structured requester's (result, error) shape; it only hides the loading
  /// indicator.
  /// </summary>
  private void Fail_Connect(int result, string error)
  {
    GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
  }

  /// <summary>
  /// The two variants exist because HttpRequester's error delegate takes no arguments, while the
  /// structured requester's takes (int, string). Both still call ShowDailyPanel, which then uses
  /// whatever DRewardRecv and DailyRewardResult already hold.
  /// </summary>
  private void Fail_Connect_DailyReward()
  {
    this.ShowDailyPanel();
  }

  private void Fail_Connect_DailyReward2(int result, string error)
  {
    this.ShowDailyPanel();
  }

  /// <summary>
  /// Adapts the two-argument error shape to the no-argument handler below.
  /// </summary>
  private void Fail_ReStart(int result, string error)
  {
    this.Fail_ReStart_NoneResult();
  }

  private void Fail_ReStart_NoneResult()
  {
    GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
    // The "1_update" string is passed through to Alert as is.
    GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(270), msystem.TextLoad(3), 1, "1_update");
  }

  /// <summary>
  /// Builds the same parameter set as CheckDailyReward. A count is included only when it differs
  /// from its cached value; with a cached 10 and a current 12, cnt_Mandrake is "12". When the
  /// illustration counts are equal, the method returns before cnt_Illust is added.
  /// </summary>
  public void CheckMandrakeCount()
  {
    string uri = Memory.Instance.serverUrl + "/ajax_GetUserProperties_v2.aspx";
    Dictionary<string, string> inParam = new Dictionary<string, string>();
    inParam.Add("uuid", Memory.Instance.uuid);
    inParam.Add("user_key", Memory.Instance.userkey);
    int allMandrakeCount = msystem.GetAllMandrakeCount();
    if (Memory.Instance.SetMandrakeCountTemp != allMandrakeCount)
      inParam.Add("cnt_Mandrake", allMandrakeCount.ToString());
    int illustHaveCount = msystem.GetIllustHaveCount();
    if (Memory.Instance.SetIllustCountTemp == illustHaveCount)
      return;
    inParam.Add("cnt_Illust", illustHaveCount.ToString());
  }

  /// <summary>
  /// Shows the loading indicator; SettingFlowerData or Fail_ReStart hides it again.
  /// </summary>
  public void SyncFlowerData()
  {
    GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
    string uri = Memory.Instance.serverUrl + "/ajax_GetFlowerList.aspx";
    Dictionary<string, string> inParam = new Dictionary<string, string>();
    inParam.Add("user_key", Memory.Instance.userkey);
    inParam.Add("uuid", Memory.Instance.uuid);
    UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<FlowerDataList2>(uri, inParam, new HttpRequester_ForStructure.Response_Success_Function<FlowerDataList2>(this.SettingFlowerData), new HttpRequester_ForStructure.Response_Error_Function(this.Fail_ReStart));
  }

  /// <summary>
  /// The loop bound comes from the use_flower_count setting. flowerDatas and get_flower_list must
  /// each have at least that many entries, or indexing throws. Row i updates flower object i, so
  /// the server order must match the pot and flower order built by Show_PotInfo.
  /// </summary>
  private void SettingFlowerData(FlowerDataList2 flowerData)
  {
    for (int index = 0; index < msystem.SettingLoad("use_flower_count").ToInt(); ++index)
    {
      string pod_key = flowerData.flowerDatas[index].pod_key.ToString();
      string podId = flowerData.flowerDatas[index].podid.ToString();
      int mandrakeid = flowerData.flowerDatas[index].mandrakeid;
      int rare = flowerData.flowerDatas[index].rare;
      int seedtype = flowerData.flowerDatas[index].seedtype;
      int endtimeScalar = flowerData.flowerDatas[index].endtime_scalar;
      string endtimeScalarOrigin = flowerData.flowerDatas[index].endtime_scalar_origin.ToString();
      int restTime = flowerData.flowerDatas[index].resttime;
      // Turns remaining seconds into a past timestamp. With resttime 90 and now at 12:00:00, the
      // stored time is 11:58:30, written with DateTime.ToString in the current culture.
      DateTime dateTime = DateTime.Now.AddSeconds((double) (restTime * -1));
      msystem.ChangeFlowerTime(pod_key, podId, dateTime.ToString(), endtimeScalar, mandrakeid, rare, seedtype, endtimeScalarOrigin);
      // Reloads only after ChangeFlowerTime, so the flower reads the updated record.
      this.get_flower_list[index].GetComponent<Garden_Flower>().LoadFlower();
    }
    GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
  }

  /// <summary>
  /// Uses the XML form requester on this GameObject, so its no-argument error handler is
  /// Fail_ReStart_NoneResult.
  /// </summary>
  public void SyncCooltimeData()
  {
    GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
    string uri = Memory.Instance.serverUrl + "/ajax_GetCooltimeData_v2.aspx";
    Dictionary<string, string> inParam = new Dictionary<string, string>();
    inParam.Add("UUID", Memory.Instance.uuid);
    inParam.Add("user_key", Memory.Instance.userkey);
    this.GetComponent<HttpRequester>().Request_Form(uri, inParam, new HttpRequester.delegate_RecProc(this.LoadCooltimeData), new HttpRequester.delegate_ErrorHandler(this.Fail_ReStart_NoneResult));
  }

  /// <summary>
  /// The XPath "//row" matches row elements at any depth. GetNamedItem returns null for a missing
  /// attribute, so a row lacking any of the four attributes throws on .Value. With no rows, nothing
  /// is saved, but the loading indicator still closes and the alert still shows.
  /// </summary>
  private void LoadCooltimeData(XmlDocument xmldata)
  {
    XmlNodeList xmlNodeList = xmldata.SelectNodes("//row");
    for (int index = 0; index < xmlNodeList.Count; ++index)
    {
      string cooltimeId = xmlNodeList.Item(index).Attributes.GetNamedItem("id").Value;
      string endtimeScalarOrigin = xmlNodeList.Item(index).Attributes.GetNamedItem("endtime_scalar_origin").Value;
      string resttimeScalar = xmlNodeList.Item(index).Attributes.GetNamedItem("resttime_scalar").Value;
      string itemId = xmlNodeList.Item(index).Attributes.GetNamedItem("item_id").Value;
      msystem.SaveCoolTimeFromServer(cooltimeId.ToInt(), resttimeScalar, endtimeScalarOrigin, itemId);
    }
    GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
    GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(105), msystem.TextLoad(3), 0, string.Empty);
  }

  /// <summary>
  /// ShowDorong runs at once, before and regardless of the network call. The time request sends an
  /// empty parameter set, and on failure only the loading indicator is closed.
  /// </summary>
  public void CheckDayNight()
  {
    GameObject.Find("Garden_Dorongi").GetComponent<Garden_Dorong>().ShowDorong();
    string uri = Memory.Instance.serverUrl + "/ajax_GetServerTime.aspx";
    Dictionary<string, string> inParam = new Dictionary<string, string>();
    UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetServerTimeResult>(uri, inParam, new HttpRequester_ForStructure.Response_Success_Function<GetServerTimeResult>(this.SetDayNight), new HttpRequester_ForStructure.Response_Error_Function(this.Fail_Connect));
  }

  private void SetDayNight(GetServerTimeResult result)
  {
    // DateTime.Hour gives 0 to 23 from the server's clock, not the device clock.
    Memory.Instance.SeverTimeHour = result.server_datetime.Hour;
    GameObject.Find("Garden_MainBg").GetComponent<Garden_Background>().ChangeBackground();
  }

  /// <summary>
  /// First step of the daily reward chain. Counts are sent only when changed: with a cached
  /// illustration count of 5 and a current 7, cnt_Illust is "7". Once GetUserData caches 7, the
  /// next call leaves it out.
  /// </summary>
  public void CheckDailyReward()
  {
    string uri = Memory.Instance.serverUrl + "/ajax_GetUserProperties_v2.aspx";
    Dictionary<string, string> inParam = new Dictionary<string, string>();
    inParam.Add("uuid", Memory.Instance.uuid);
    inParam.Add("user_key", Memory.Instance.userkey);
    int allMandrakeCount = msystem.GetAllMandrakeCount();
    if (Memory.Instance.SetMandrakeCountTemp != allMandrakeCount)
      inParam.Add("cnt_Mandrake", allMandrakeCount.ToString());
    int illustHaveCount = msystem.GetIllustHaveCount();
    if (Memory.Instance.SetIllustCountTemp != illustHaveCount)
      inParam.Add("cnt_Illust", illustHaveCount.ToString());
    this.GetComponent<HttpRequester>().Request_Form(uri, inParam, new HttpRequester.delegate_RecProc(this.GetUserData), new HttpRequester.delegate_ErrorHandler(this.Fail_Connect_DailyReward));
  }

  /// <summary>
  /// The XML content is not read. A successful response just refreshes both caches and moves on to
  /// the login-reward check.
  /// </summary>
  private void GetUserData(XmlDocument xmldata)
  {
    Memory.Instance.SetMandrakeCountTemp = msystem.GetAllMandrakeCount();
    Memory.Instance.SetIllustCountTemp = msystem.GetIllustHaveCount();
    this.CheckDailyLoginEventState();
  }

  private void CheckDailyLoginEventState()
  {
    string uri = Memory.Instance.serverUrl + "/ajax_GetLoginRewardState.aspx";
    Dictionary<string, string> inParam = new Dictionary<string, string>();
    inParam.Add("uuid", Memory.Instance.uuid);
    inParam.Add("user_key", Memory.Instance.userkey);
    // The structured requester's error shape needs the two-argument failure handler.
    UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<LoginRewardState>(uri, inParam, new HttpRequester_ForStructure.Response_Success_Function<LoginRewardState>(this.ResultDailyLoginEventState), new HttpRequester_ForStructure.Response_Error_Function(this.Fail_Connect_DailyReward2));
  }

  /// <summary>
  /// A positive wait until the next reward sets DRewardRecv to 1; zero or negative sets 0. On a
  /// non-success result, both DRewardRecv and DDayCount keep their earlier values, and the check
  /// below uses them.
  /// </summary>
  private void ResultDailyLoginEventState(LoginRewardState result)
  {
    if (result.result == (int) GlobalConsts.ErrorNumber.Success)
    {
      if (result.leftNextLoginRewardSecond > 0)
        Memory.Instance.DRewardRecv = 1;
      else
        Memory.Instance.DRewardRecv = 0;
      Memory.Instance.DDayCount = result.nextLoginRewardDay;
    }
    // When DRewardRecv is 1 the chain stops: no list is fetched, no panel is shown, and
    // Close_DailyReward and CheckIAP are not reached from this path.
    if (Memory.Instance.DRewardRecv != 0)
      return;
    Memory.Instance.ResetTreasureMandrake = true;
    string uri = Memory.Instance.serverUrl + "/ajax_GetLoginRewardInfoList.aspx";
    Dictionary<string, string> inParam = new Dictionary<string, string>();
    inParam.Add("uuid", Memory.Instance.uuid);
    inParam.Add("user_key", Memory.Instance.userkey);
    UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<LoginRewardInfoList>(uri, inParam, new HttpRequester_ForStructure.Response_Success_Function<LoginRewardInfoList>(this.ResultGetDailyRewardList), new HttpRequester_ForStructure.Response_Error_Function(this.Fail_Connect_DailyReward2));
  }

  /// <summary>
  /// Rebuilds DailyRewardResult with keys 0 to n-1 in list order, all values stored as strings;
  /// with seven entries, keys run 0 to 6. On a non-success result the previous dictionary stays,
  /// and the panel is still shown.
  /// </summary>
  private void ResultGetDailyRewardList(LoginRewardInfoList result)
  {
    if (result.result == (int) GlobalConsts.ErrorNumber.Success)
    {
      Memory.Instance.DailyRewardResult = new Dictionary<int, Dictionary<string, string>>();
      for (int index = 0; index < result.loginRewardList.Count; ++index)
      {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("day", result.loginRewardList[index].loginDay.ToString());
        dictionary.Add("item_id", result.loginRewardList[index].itemID.ToString());
        dictionary.Add("item_type", result.loginRewardList[index].itemType.ToString());
        dictionary.Add("item_count", result.loginRewardList[index].itemCount.ToString());
        Memory.Instance.DailyRewardResult.Add(index, dictionary);
      }
    }
    this.ShowDailyPanel();
  }

  /// <summary>
  /// A purchase retry is offered only when the plain "SaveData" value is exactly "true". The
  /// confirm dialog gets this GameObject and the callback names as strings, so renaming IAPConfirm
  /// or IAPCancel means updating these strings.
  /// </summary>
  private void CheckIAP()
  {
    LocalDataHandler localDataHandler = new LocalDataHandler();
    if (localDataHandler.Read("SaveData") == "true")
    {
      Debug.Log((object) "have token");
      GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Confirm(msystem.TextLoad(461), msystem.TextLoad(3), this.gameObject, "IAPConfirm", "IAPCancel", false, 0.0f, (string) null);
    }
    else
      Debug.Log((object) "The File is not Exist");
  }

  /// <summary>
  /// Returns silently if no object named sceneControl exists. Otherwise the four AES-stored values
  /// are passed in the order token, market type, IAP id, shop version.
  /// </summary>
  private void IAPConfirm()
  {
    LocalDataHandler localDataHandler = new LocalDataHandler();
    GameObject gameObject = GameObject.Find("sceneControl");
    if (!((Object) gameObject != (Object) null))
      return;
    gameObject.GetComponent<ModuleIAP>().ProcessChangeMoney_again(localDataHandler.AESRead("token"), localDataHandler.AESRead("MarketType"), localDataHandler.AESRead("IAPID"), localDataHandler.AESRead("ShopVersion"));
  }

  private void IAPCancel()
  {
  }

  /// <summary>
  /// Same dictionary layout as ResultGetDailyRewardList, filled from the DailyRewardList field
  /// names.
  /// </summary>
  private void LoadDailyRewardListResult(DailyRewardList result)
  {
    if (result.result == (int) GlobalConsts.ErrorNumber.Success)
    {
      Memory.Instance.DailyRewardResult = new Dictionary<int, Dictionary<string, string>>();
      for (int index = 0; index < result.rewardList.Count; ++index)
      {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("day", result.rewardList[index].day.ToString());
        dictionary.Add("item_id", result.rewardList[index].item_id.ToString());
        dictionary.Add("item_type", result.rewardList[index].item_type.ToString());
        dictionary.Add("item_count", result.rewardList[index].item_count.ToString());
        Memory.Instance.DailyRewardResult.Add(index, dictionary);
      }
    }
    this.ShowDailyPanel();
  }

  /// <summary>
  /// The panel opens only when DRewardRecv is 0. It is kept in _get_DailyRewardPanel so
  /// Close_DailyReward can destroy it, and it gets the shared reward dictionary as it stands.
  /// </summary>
  private void ShowDailyPanel()
  {
    if (Memory.Instance.DRewardRecv != 0)
      return;
    this._get_DailyRewardPanel = Object.Instantiate(this.obj_DailyRewardPanel, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
    this._get_DailyRewardPanel.GetComponent<daily_reward_main>().StartWindow(Memory.Instance.DailyRewardResult);
  }

  /// <summary>
  /// CheckIAP runs after the reward panel is removed, so a purchase retry prompt never opens on top
  /// of it.
  /// </summary>
  public void Close_DailyReward()
  {
    if (this._get_DailyRewardPanel != null)
      Object.Destroy(this._get_DailyRewardPanel);
    this.CheckIAP();
  }

  public void CheckGardenTamhum()
  {
    GameObject.Find("Garden_Tamhum_Time").GetComponent<main_tamhum_check>().ShowWindow();
  }

  /// <summary>
  /// For each of pots 1 to 5, objects named PotN and PotN_buy must exist and be active.
  /// GameObject.Find returns null otherwise, and .gameObject then throws. Pots are hidden by
  /// scaling to zero, not by deactivating them, so later Find calls still reach them.
  /// </summary>
  public void Show_PotInfo()
  {
    for (int index = 1; index <= 5; ++index)
    {
      GameObject pot = GameObject.Find(string.Format("Pot{0}", index)).gameObject;
      GameObject potBuy = GameObject.Find(string.Format("Pot{0}_buy", index)).gameObject;
      // Memory.Instance.pot_id is indexed 1 to 5, so it needs at least six entries.
      if (msystem.SettingLoad(string.Format("pot{0}_system_open", index)) == "1")
      {
        // A stored cooldown for the pot's id shows the pot and hides its buy button. Without one,
        // the buy button shows with text formatted from TextLoad(48) and the pot number. Both
        // branches call StartCheck.
        if (msystem.LoadCoolTime(Memory.Instance.pot_id[index]) != null)
        {
          pot.GetComponent<Garden_Pot>().StartCheck();
          pot.transform.localScale = new Vector3(1f, 1f, 1f);
          potBuy.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
        }
        else
        {
          pot.GetComponent<Garden_Pot>().StartCheck();
          GameObject.Find(string.Format("Pot{0}_buy", index)).gameObject.transform.FindChild("PotBuy_Text").GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(48), index);
          pot.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
          potBuy.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        // Flowers are added only for open pots. With pots 1 and 3 open, entries 0 to 3 are pot 1's
        // Flower1 to Flower4 and entries 4 to 7 are pot 3's.
        for (int flowerIndex = 1; flowerIndex <= 4; ++flowerIndex)
          this.get_flower_list.Add(pot.transform.FindChild(string.Format("Flower{0}", flowerIndex)).gameObject);
      }
      else
      {
        // A pot not opened by its setting hides both the pot and its buy button and adds no
        // flowers.
        pot.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
        potBuy.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
      }
    }
    // The pot container is scaled up only after every pot has been set, so partial states are not
    // shown.
    GameObject.Find("Garden_Pot").gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
  }

  public void Open_Garden_DorongInfo()
  {
    Memory.Instance.UI_Layer_1 = Object.Instantiate(this.obj_Garden_DorongInfo, new Vector3(0.0f, 0.0f, 200f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_1.GetComponent<Garden_DorongInfo>().ShowDorongInfo();
  }

  public void Open_ChangePass(string a_question)
  {
    ((Object.Instantiate(this.obj_ChangePass_Panel, new Vector3(0.0f, 0.0f, 50f), Quaternion.identity) as GameObject).GetComponent<Menu_ChangePass>()).ShowWindow(a_question);
  }

  /// <summary>
  /// Any earlier combine panel is destroyed first, so at most one is tracked in the field.
  /// </summary>
  public void Open_Combine_Main()
  {
    if (this._get_Combine_Panel != null)
      Object.Destroy(this._get_Combine_Panel);
    this._get_Combine_Panel = Object.Instantiate(this.obj_Combine_Panel, new Vector3(0.0f, 0.0f, 200f), Quaternion.identity) as GameObject;
    this._get_Combine_Panel.GetComponent<combine_main>().ShowCombineMain();
  }

  public void Open_Combine_Info(string item_id)
  {
    Memory.Instance.UI_Layer_1 = Object.Instantiate(this.obj_Combine_Info, new Vector3(0.0f, 0.0f, 150f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_1.GetComponent<combine_info>().ShowCombineInfo(item_id);
  }

  public void Open_Combine_Inven()
  {
    Memory.Instance.UI_Layer_1 = Object.Instantiate(this.obj_Combine_Inven, new Vector3(0.0f, 0.0f, 150f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_1.GetComponent<combine_inven>().ShowMaterialInven();
  }

  public void Open_Material_Combine(string material_id)
  {
    Memory.Instance.UI_Layer_2 = Object.Instantiate(this.obj_Meterial_Combine, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_2.GetComponent<combine_mate_combine>().ShowMaterialCombine(material_id);
  }

  public void Open_Material_Sell(string material_id)
  {
    Memory.Instance.UI_Layer_2 = Object.Instantiate(this.obj_Meterial_Sell, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_2.GetComponent<combine_mate_sell>().ShowMaterialSell(material_id);
  }

  /// <summary>
  /// Kept in its own field so CloseAllWin can close it together with the list and run windows.
  /// </summary>
  public void Open_Tamhum_Main()
  {
    this._get_Tamhum_Main = Object.Instantiate(this.obj_Tamhum_Main, new Vector3(0.0f, 0.0f, 200f), Quaternion.identity) as GameObject;
    this._get_Tamhum_Main.GetComponent<Tamhum_Main>().ShowWindow();
  }

  public void Open_Tamhum_List(string area_id)
  {
    Memory.Instance.UI_Layer_1 = Object.Instantiate(this.obj_Tamhum_List, new Vector3(0.0f, 0.0f, 70f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_1.GetComponent<Tamhum_List>().ShowWindow(area_id);
  }

  /// <summary>
  /// Kept so CloseAllWin can send the run window its close event and resume the main BGM.
  /// </summary>
  public void Open_Tamhum_Gogo(GetRunningExploreResult result)
  {
    this._get_Tamhum_Gogo = Object.Instantiate(this.obj_Tamhum_Gogo, new Vector3(0.0f, 0.0f, 150f), Quaternion.identity) as GameObject;
    this._get_Tamhum_Gogo.GetComponent<Tamhum_Gogo>().ShowWindow(result);
  }

  public void Open_Tamhum_Goguma()
  {
    Memory.Instance.UI_Layer_1 = Object.Instantiate(this.obj_Tamhum_Goguma, new Vector3(0.0f, 0.0f, 70f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_1.GetComponent<Tamhum_goguma_main>().ShowWindow();
  }

  /// <summary>
  /// The result window's instance is stored, but CloseAllWin does not read that field.
  /// </summary>
  public void Open_Tamhum_Goguma_Result(List<Dictionary<string, string>> a_result, int select_id, int move_count_max, List<string> temp_box_layer)
  {
    this._get_Tamhum_Goguma_result = Object.Instantiate(this.obj_Tamhum_Goguma_result, new Vector3(0.0f, 0.0f, 50f), Quaternion.identity) as GameObject;
    this._get_Tamhum_Goguma_result.GetComponent<Tamhum_goguma_result>().ShowWindow(a_result, select_id, move_count_max, temp_box_layer);
  }

  public void Open_RegistAccount()
  {
    Memory.Instance.UI_Layer_2 = Object.Instantiate(this.obj_RegistAccount, new Vector3(0.0f, 0.0f, 50f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_2.GetComponent<Account_Main>().ShowWindow("menu");
  }

  /// <summary>
  /// a_cate defaults to "1"; return_obj and send_msg are passed on unchanged to the collection
  /// book.
  /// </summary>
  public void Open_CollectionBook_Mand(string a_cate = "1", GameObject return_obj = null, string send_msg = null)
  {
    Memory.Instance.UI_Layer_2 = Object.Instantiate(this.obj_CollectionBoolMand, new Vector3(0.0f, 0.0f, 50f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_2.GetComponent<CollectionBook_Mandrake>().ShowCollectionList_Mandrake(a_cate, return_obj, send_msg);
  }

  public void Open_CollectionBook_Illust(GameObject return_obj = null, string send_msg = null)
  {
    Memory.Instance.UI_Layer_2 = Object.Instantiate(this.obj_CollectionBoolIllust, new Vector3(0.0f, 0.0f, 50f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_2.GetComponent<CollectionBook_Illust>().ShowCollectionList_Illust(return_obj, send_msg);
  }

  public void Open_CollectionBook_Story(string a_cate)
  {
    Memory.Instance.UI_Layer_2 = Object.Instantiate(this.obj_CollectionBoolStory, new Vector3(0.0f, 0.0f, 50f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_2.GetComponent<CollectionBook_Story>().ShowCollectionList_Story(a_cate);
  }

  public void Open_CollectionReward_Panel(string a_cate)
  {
    Memory.Instance.UI_Layer_2 = Object.Instantiate(this.obj_CollectionReward, new Vector3(0.0f, 0.0f, 50f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_2.GetComponent<CollectionReward_Panel>().ShowCollectionReward(a_cate);
  }

  /// <summary>
  /// Type 2 picks the mix prefab; both prefabs must carry a mandrakeDetail component, since the
  /// same call follows either way.
  /// </summary>
  public void Open_DetailMandrakePanel(int mandrake_type, int mandrake_id)
  {
    if (mandrake_type == 2)
      Memory.Instance.UI_Layer_3 = Object.Instantiate(this.obj_DetailMandrakeMixPanel, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
    else
      Memory.Instance.UI_Layer_3 = Object.Instantiate(this.obj_DetailMandrakePanel, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_3.GetComponent<mandrakeDetail>().ViewMandrakeStart(mandrake_type, mandrake_id);
  }

  public void Open_DetailIllustPanel(string item_id, bool illust_first = false)
  {
    Memory.Instance.UI_Layer_3 = Object.Instantiate(this.obj_DetailIllustPanel, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_3.GetComponent<illustscene>().IllustViewStart(item_id, illust_first);
  }

  /// <summary>
  /// Placed at z -10, unlike the other windows. The instance is stored but not closed by
  /// CloseAllWin.
  /// </summary>
  public void Open_StoryPanel(int item_id, int after_illust_id = 0, bool illust_first = false)
  {
    this._get_StoryPanel = Object.Instantiate(this.obj_StoryPanel, new Vector3(0.0f, 0.0f, -10f), Quaternion.identity) as GameObject;
    this._get_StoryPanel.GetComponent<Story_Panel>().ShowStory(item_id, after_illust_id, illust_first);
  }

  public void Open_FriendRequest_Panel()
  {
    Memory.Instance.UI_Layer_1 = Object.Instantiate(this.obj_FriendRequestPanel, new Vector3(0.0f, 0.0f, 150f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_1.GetComponent<Friend_Request>().ShowRequestFriend();
  }

  public void Open_FriendFind_Panel()
  {
    Memory.Instance.UI_Layer_1 = Object.Instantiate(this.obj_FriendFindPanel, new Vector3(0.0f, 0.0f, 150f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_1.GetComponent<Friend_Find>().ShowFindFriend();
  }

  public void Open_FriendEdit_Panel()
  {
    Memory.Instance.UI_Layer_1 = Object.Instantiate(this.obj_FriendEditPanel, new Vector3(0.0f, 0.0f, 150f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_1.GetComponent<Friend_Edit>().ShowWindow();
  }

  public void Open_Friend_Invite_Panel()
  {
    Memory.Instance.UI_Layer_1 = Object.Instantiate(this.obj_FriendInvitePanel, new Vector3(0.0f, 0.0f, 50f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_1.GetComponent<Friend_Invite>().ShowWindow();
  }

  public void Open_Friend_Panel()
  {
    this._get_FriendPanel = Object.Instantiate(this.obj_FriendPanel, new Vector3(0.0f, 0.0f, 200f), Quaternion.identity) as GameObject;
    this._get_FriendPanel.GetComponent<Friend_GetList>().ShowList();
  }

  /// <summary>
  /// An existing info window is reused and only refreshed. Open_HouseInfoMix shares this same
  /// field, so whichever variant was created first is the one reused.
  /// </summary>
  public void Open_HouseInfo(GameObject a_toggle, string group_id)
  {
    if (this._get_HouseInfo == null)
      this._get_HouseInfo = Object.Instantiate(this.obj_HouseInfo, new Vector3(0.0f, 576f, 200f), Quaternion.identity) as GameObject;
    this._get_HouseInfo.GetComponent<House_Info>().ShowHouseInfo(a_toggle, group_id);
  }

  public void Open_HouseInfoMix(GameObject a_toggle, string mix_id)
  {
    if (this._get_HouseInfo == null)
      this._get_HouseInfo = Object.Instantiate(this.obj_HouseInfoMix, new Vector3(0.0f, 576f, 200f), Quaternion.identity) as GameObject;
    this._get_HouseInfo.GetComponent<House_Info_Mix>().ShowHouseInfoMix(a_toggle, mix_id);
  }

  public void Open_House_Main()
  {
    this._get_HouseMain = Object.Instantiate(this.obj_HouseMain, new Vector3(0.0f, 0.0f, 300f), Quaternion.identity) as GameObject;
    this._get_HouseMain.GetComponent<House_Panel>().ShowHouse();
  }

  /// <summary>
  /// Closes every tracked window before the mix house opens.
  /// </summary>
  public void Open_House_Mix()
  {
    this.CloseAllWin();
    this._get_HousePanelMix = Object.Instantiate(this.obj_HousePanelMix, new Vector3(0.0f, 0.0f, 300f), Quaternion.identity) as GameObject;
    this._get_HousePanelMix.GetComponent<House_Panel_Mix>().ShowHouse();
  }

  /// <summary>
  /// Unity names instances after their prefab plus "(Clone)". Finding that name reuses an open
  /// store and only switches its category, instead of stacking a second one.
  /// </summary>
  public void Open_Shop_Store(int categori = 0)
  {
    if ((bool) GameObject.Find("Shop_Store(Clone)"))
    {
      GameObject.Find("Shop_Store(Clone)").GetComponent<Shop_Store_Main>().ShowList(categori);
    }
    else
    {
      Memory.Instance.UI_Layer_2 = Object.Instantiate(this.obj_Shop_Store, new Vector3(0.0f, 0.0f, 30f), Quaternion.identity) as GameObject;
      Memory.Instance.UI_Layer_2.GetComponent<Shop_Store_Main>().ShowList(categori);
    }
  }

  public void Open_Mail_List()
  {
    Memory.Instance.UI_Layer_1 = Object.Instantiate(this.obj_MailPanel, new Vector3(0.0f, 0.0f, 50f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_1.GetComponent<mail_main>().ShowList();
  }

  /// <summary>
  /// The instance is not stored, so CloseAllWin does not close it. The item type "mail_mandrake"
  /// chooses the mail view; every other type uses the generic item view.
  /// </summary>
  public void Open_NewFindItem(string item_type, string item_id, string get_count = "1")
  {
    GameObject newFind = Object.Instantiate(this.obj_NewFindMandPanel, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
    if (item_type == "mail_mandrake")
      newFind.GetComponent<NewFind_Mandrake>().ShowMandrakeMail(item_type, item_id, get_count);
    else
      newFind.GetComponent<NewFind_Mandrake>().ShowGetItem(item_type, item_id, get_count);
  }

  /// <summary>
  /// item_type 2 chooses the mix view. As above, the instance is not tracked.
  /// </summary>
  public void Open_NewFind(int item_type, int item_id, int type)
  {
    GameObject newFind = Object.Instantiate(this.obj_NewFindMandPanel, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
    if (item_type == 2)
      newFind.GetComponent<NewFind_Mandrake>().ShowMandrakeMix(item_type, item_id, type);
    else
      newFind.GetComponent<NewFind_Mandrake>().ShowMandrake(item_type, item_id, type);
  }

  /// <summary>
  /// The "0" passed as the second argument is forwarded unchanged to ShowWindow.
  /// </summary>
  public void Open_Shop_PotList(int pot_id)
  {
    Memory.Instance.UI_Layer_1 = Object.Instantiate(this.obj_Shop_PotList, new Vector3(0.0f, 0.0f, 150f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_1.GetComponent<Shop_PotList_Main>().ShowWindow(pot_id, "0");
  }

  public void Open_Garden_PotInfo(int pot_id)
  {
    this._get_Garden_PotInfo = Object.Instantiate(this.obj_Garden_PotInfo, new Vector3(0.0f, 576f, 200f), Quaternion.identity) as GameObject;
    this._get_Garden_PotInfo.GetComponent<Garden_Pot_info>().ShowWindow(pot_id);
  }

  public void Open_Garden_PotChange(string a_pot_id, string a_pot_sprite)
  {
    Memory.Instance.UI_Layer_2 = Object.Instantiate(this.obj_Garden_Pot_List, new Vector3(0.0f, 0.0f, 30f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_2.GetComponent<Garden_Pot_List>().ShowWin(a_pot_id, a_pot_sprite);
  }

  public void Open_GardenBG_Change()
  {
    Memory.Instance.UI_Layer_2 = Object.Instantiate(this.obj_GardenBG_List, new Vector3(0.0f, 0.0f, 30f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_2.GetComponent<GardenBG_List>().ShowWin();
  }

  public void Open_FlowerInfo(GameObject get_flower, int flower_id)
  {
    this._get_FlowerInfo = Object.Instantiate(this.obj_FlowerInfo, new Vector3(0.0f, 576f, 200f), Quaternion.identity) as GameObject;
    this._get_FlowerInfo.GetComponent<Garden_Flower_info>().ShowFlowerInfo(get_flower, flower_id);
  }

  public void Open_Garden_ItemInfo(GameObject get_obj, int item_id)
  {
    Memory.Instance.UI_Layer_1 = Object.Instantiate(this.obj_Garden_ItemInfo, new Vector3(0.0f, 0.0f, 200f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_1.GetComponent<Garden_item_info>().ShowWindow(get_obj, item_id);
  }

  public void Open_Menu_Panel()
  {
    this._get_Menu_Panel = Object.Instantiate(this.obj_Menu_Panel, new Vector3(0.0f, 0.0f, 200f), Quaternion.identity) as GameObject;
    this._get_Menu_Panel.GetComponent<Menu_Panel>().ShowMenu();
  }

  public void Open_InGameNotice()
  {
    this._get_InGameNotice = Object.Instantiate(this.obj_InGameNotice, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
    this._get_InGameNotice.GetComponent<title_notice>().ViewStart(1);
  }

  public void Open_GameOption()
  {
    Memory.Instance.UI_Layer_1 = Object.Instantiate(this.obj_GameOption, new Vector3(0.0f, 0.0f, 50f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_1.GetComponent<Menu_Config>().ShowConfig();
  }

  public void Open_GameHelp()
  {
    Memory.Instance.UI_Layer_1 = Object.Instantiate(this.obj_GameHelp, new Vector3(0.0f, 0.0f, 50f), Quaternion.identity) as GameObject;
    Memory.Instance.UI_Layer_1.GetComponent<Menu_Help>().ShowHelp();
  }

  /// <summary>
  /// Subject and body come from db_text rows "72" and "73". The body's placeholders get svkey and a
  /// CRLF line break, and the recipient comes from the question_send_email setting.
  /// </summary>
  public void Open_SendEmail()
  {
    string svkey = Memory.Instance.svkey;
    string address = msystem.SettingLoad("question_send_email");
    string subject = this.MyEscapeURL(OwlDataAssetManager.Instance.GetDataById("db_text", "text", "72"));
    string body = this.MyEscapeURL(string.Format(OwlDataAssetManager.Instance.GetDataById("db_text", "text", "73"), svkey, "\r\n"));
    Application.OpenURL("mailto:" + address + "?subject=" + subject + "&body=" + body);
  }

  private string MyEscapeURL(string url)
  {
    return WWW.EscapeURL(url).Replace("+", "%20");
  }

  /// <summary>
  /// The staff window gets no setup call; it is only placed in UI layer 1.
  /// </summary>
  public void Open_WhoMakedGame()
  {
    Memory.Instance.UI_Layer_1 = Object.Instantiate(this.obj_StaffInfo, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
  }
}
