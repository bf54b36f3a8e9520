/*
 * Drives the title screen. Awake runs first. It builds the client and content version labels and
 * picks a day or night background and BGM from the server hour. It then opens the daily notice,
 * migration or privacy windows as needed, hides the login button once an account exists, and
 * starts a cached download of the chosen title illustration, whose result reaches the state
 * machine through two callbacks. Start shows the login button, turns voice playback on once per
 * install and starts the tracker session. The remaining methods show progress text, toggle the
 * start button, and open the account, contact and notice views.
 */
using Syderex.CodeExtensions;
using System;
using UnityEngine;

public class title_main : MonoBehaviour
{
    public GameObject NoticeUrlBtn;
    public GameObject grb_icon;
    public GameObject NoticePanel;
    public GameObject PrivacyObj;
    public GameObject connectServer;
    public GameObject loginBtn;
    public GameObject tipPanel;
    public SysFontText ClientVersionObj;
    public SysFontText ClientVersionObj_Shadow;
    public SysFontText ContentVersionObj;
    public GameObject gamestartBtn;
    public GameObject gameTitle;
    public GameObject m_NoticeMigration;
    public tk2dBaseSprite obj_bg;
    public GameObject Obj_Account_Login;
    public GameObject GRB_Icon;
    private string userid;
    private string userpw;
    private string todaynotice;
    private bool todaycheck;
    private bool tutorial;
    private GameObject prograss;
    /// <summary>
    /// Indexed by release_state: 0 and 2 append a tag and 1 appends nothing. Any other value makes
    /// the version label lines throw IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] releaseStateFlag = new String[] { "<<Test>>", String.Empty, "<<Dev>>" };

    private void Start()
    {
        AndroidJNI.AttachCurrentThread();
        // A setting of "0" hides the notice button; any other value leaves it shown.
        if (msystem.SettingLoad("notice_site_open") == "0")
        {
            NoticeUrlBtn.SetActive(false);
        }

        base.GetComponent<PlayMakerFSM>().Fsm.Event("ShowLoginBtn");
        // The INIT flag makes the default apply once. The first run stores it and turns voice on;
        // later runs keep the player's saved voice choice.
        bool voiceStateInit = (bool)Storage.Load("VOICE_PLAY_STATE_INIT_NEW2", false);
        Debug.Log(string.Format("VOICE_PLAY_STATE_INIT_NEW2={0}", voiceStateInit));
        if (!voiceStateInit)
        {
            Storage.Save("VOICE_PLAY_STATE_INIT_NEW2", true);
            Storage.Save("VOICE_PLAY_STATE", true);
            Memory.Instance.VoicePlayState = true;
        }
        Nex8Tracking.Tracker.Instance.Initialize(msystem.SettingLoad("Nex8_aos"));
        Nex8Tracking.Tracker.Instance.OpenedApp();
        Nex8Tracking.Tracker.Instance.SetTrackingMode(Nex8Tracking.Tracker.Mode.Debug);
        Nex8Tracking.Tracker.Instance.StartSession();
    }

    private void Awake()
    {
        //ClientVersion
        int releaseState = msystem.SettingDevLoad("release_state").ToInt();
        string versionClient = msystem.SettingDevLoad("Version_client");
        string buildIdentifier = msystem.SettingDevLoad("Build_identifier");
        // Example: Version_client 1.2.0 and Build_identifier 45 give "1.2.0 (45)", which then
        // fills the placeholder of the loaded format text.
        string versionText = string.Format("{0} ({1})", versionClient, buildIdentifier);
        string clientVersionText = String.Format(msystem.TextLoad(20), versionText);
        ClientVersionObj.Text = string.Format("{0} {1}", clientVersionText, releaseStateFlag[releaseState]);
        ClientVersionObj_Shadow.Text = string.Format("{0} {1}", clientVersionText, releaseStateFlag[releaseState]);

        //ContentVersion
        ContentVersionObj.Text = String.Format(msystem.TextLoad(243), msystem.SettingLoad("Version_contents"));
        //BG
        if (msystem.SettingLoad("day_start_time").ToInt() <= Memory.Instance.SeverTimeHour && Memory.Instance.SeverTimeHour < msystem.SettingLoad("night_start_time").ToInt())
        {
            // Day is the half-open range from day_start_time up to night_start_time. With 6 and
            // 18, hours 6 to 17 get BGM 0 and Garden_BG_0; hour 18 or any hour before 6 gets the
            // night branch.
            Memory.Instance.MainBGM_Play_ID = 0;
            obj_bg.SetSprite(Memory.Instance.Asset_garden_bg_col as tk2dSpriteCollectionData, "Garden_BG_0");
        }
        else
        {
            Memory.Instance.MainBGM_Play_ID = 5;
            obj_bg.SetSprite(Memory.Instance.Asset_garden_bg_col as tk2dSpriteCollectionData, "Garden_BG_1");
        }
        //BGM Setting
        Memory.Instance.MainBGM_Prev = Memory.Instance.MainBGM_Play_ID;
        // The sound object is found by name, so it must exist in the scene; otherwise Find returns
        // null and the next access throws.
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_Main(Memory.Instance.MainBGM_Play_ID);
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);

        //공지
        GameObject notice = null;
        // A stored todaynotice is a date in Year-Month-Day form without zero padding, and the
        // notice opens unless it equals today's date. With nothing stored, a pending migration
        // window takes the notice's place.
        if (!String.IsNullOrEmpty(Load.LoadString("todaynotice")))
        {
            Debug.Log("todaynotice=false");
            string strInBox = String.Format("{0}-{1}-{2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            todaynotice = Load.LoadString("todaynotice");
            if (todaynotice != strInBox)
            {
                notice = (UnityEngine.Object.Instantiate(NoticePanel, new Vector3(0f, 0f, 10f), Quaternion.identity) as GameObject);
                notice.GetComponent<title_notice>().ViewStart(0);
            }
        }
        else
        {
            if (NoticeMigration.IsMigrationNeeded())
            {
                NoticeMigration.CreateWindow(m_NoticeMigration);
            }
            else
            {
                Debug.Log("todaynotice=true");
                notice = (UnityEngine.Object.Instantiate(NoticePanel, new Vector3(0f, 0f, 10f), Quaternion.identity) as GameObject);
                notice.GetComponent<title_notice>().ViewStart(0);
            }
        }

        // 개인정보 이용의 건
        if (NoticeMigration.IsMigrationNeeded() == false && Load.LoadString("PrivacyAgreed") != msystem.SettingLoad("privacy_ver"))
        {
            // Placed at z 20, ahead of the notice's 10. It opens only when no migration is pending
            // and the stored agreed version differs from privacy_ver.
            UnityEngine.Object.Instantiate(PrivacyObj, new Vector3(0f, 0f, 20f), Quaternion.identity);
        }

        if (Memory.Instance.Account != (int)MainMenu.Login.NONE)
        {
            // Scaling to zero hides the button while leaving it active, once any account type
            // other than NONE is set.
            loginBtn.transform.localScale = new Vector3(0f, 0f, 0f);
        }

        // Loading Illust Texture
        if (Load.LoadInt("TITLEILLUST") > 0)
        {
            // A TITLEILLUST above 0 selects an illustration row, and its file_name builds both the
            // local cache path and the server URL.
            string _imageKey = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_illust_list_v2", "id", Load.LoadInt("TITLEILLUST").ToString())[0]["file_name"];
            string _fileName = string.Format("file://{0}/{1}.png", Application.persistentDataPath, _imageKey);
            // RKey is a random number, so each request URL differs.
            string _url = string.Format("{0}/{1}/Illust/{2}.png?RKey={3}", new object[]
            {
                Memory.Instance.serverUrl_Resource,
                msystem.SettingDevLoad("AssetBundlesFolder"),
                _imageKey,
                UnityEngine.Random.Range(0, 100000)
            });
            string _name = string.Format("{0}.png", _imageKey);
            // The downloaded texture goes to dlg_ReloadTexture; on failure, dlg_Fail clears it
            // through the state machine.
            base.GetComponent<WebImageDownLoader>().Load_Cache(_name, _fileName, _url, new WebImageDownLoader.delegate_RecProc(this.dlg_ReloadTexture), new WebImageDownLoader.delegate_Fail(this.dlg_Fail));
        }
    }

    private void dlg_Fail(string arg_error)
    {
        base.GetComponent<PlayMakerFSM>().Fsm.Event("del_texture");
    }

    private void dlg_ReloadTexture(Texture2D arg_Texture)
    {
        // The texture is stored in the FSM variable before the event is sent, so set_texture acts
        // on the new image.
        base.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmTexture("Texture").Value = arg_Texture;
        base.GetComponent<PlayMakerFSM>().Fsm.Event("set_texture");
    }

    // Update title data progress bar
    public void ShowDownloadData(int no, int max, int txt)
    {
        this.connectServer.SetActive(true);
        // txt selects a format text whose {0} and {1} are filled with no and max, for example 3
        // and 10.
        this.connectServer.transform.FindChild("Label").GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(txt), no, max);
    }

    public void HideDownloadData()
    {
        this.connectServer.SetActive(false);
    }

    private void ShowStartBtn()
    {
        GameObject.Find("GameStart_User").gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("Show");
    }
    private void HideStartBtn()
    {
        GameObject.Find("GameStart_User").gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("Hide");
    }

    private void Open_Account_Panel()
    {
        GameObject accountPanel = UnityEngine.Object.Instantiate(Obj_Account_Login, new Vector3(0f, 0f, 100f), Quaternion.identity) as GameObject;
        accountPanel.GetComponent<Account_Main>().ShowWindow("title");
    }

    private void ContectUS()
    {
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
        // question_send_type selects email or a web page. Any other value only plays the sound.
        if (msystem.SettingLoad("question_send_type") == "email")
        {
            GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_SendEmail();
        }
        else if (msystem.SettingLoad("question_send_type") == "url")
        {
            // svkey fills the placeholder in question_send_url and is also sent, escaped, as
            // user_num.
            string questionAddress = string.Format(msystem.SettingLoad("question_send_url"), Memory.Instance.svkey);
            string appVersion = string.Format("{0} [{1}]", msystem.SettingDevLoad("Version_client"), msystem.SettingLoad("Version_contents"));

            var deviceInfo = script_bridge_DeviceInfo.GetDeviceInfo();
            // The placeholders reorder the fields: OS X, model Z and version Y give "X Y / Z".
            string deviceType = string.Format("{0} {2} / {1}", deviceInfo.m_OS, deviceInfo.m_Model, deviceInfo.m_Version);

            // Each parameter is escaped separately, but questionAddress is used as is. The
            // parameters are added after "?", so that address is expected to have no query of its
            // own.
            string url = string.Format("{0}?user_num={1}&device_ver={2}&app_ver={3}", questionAddress, WWW.EscapeURL(Memory.Instance.svkey), WWW.EscapeURL(deviceType), WWW.EscapeURL(appVersion));
            WebViewer.Create(url, new Rect(0, 100, 0, 0));
        }
    }

    private void OpenNotice()
    {
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
        WebViewer.Create(msystem.SettingLoad("notice_site_url"), new Rect(0, 100, 0, 0));
    }
}
