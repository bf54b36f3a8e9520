/*
 * Shows the friend-invite screen and handles its actions. Start shows the loading indicator, locks
 * the share buttons behind a cover and asks the server for the player's recommend state. Meanwhile
 * it fills ten reward slots from the db_friend_invite table. When the server returns a non-empty
 * public serial, the buttons unlock and the serial is cached in myPublicSerialText. A reward-info
 * request is then chained, and its callbacks close the loading indicator. The cached serial is the
 * state shared by the clipboard copy, the Facebook, LINE and Twitter posts, and the check that
 * stops a player from registering their own serial.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Serialization;


using Syderex;
using Syderex.SnsPost;

using Veltalor;

using OwlDataAssetComponent;

using UnityEngine;
using Object = UnityEngine.Object;


public class Friend_Invite : MonoBehaviour {
    // struct -----------------------------
    [System.Serializable]
    public class UILinker {
        public UIInput FriendPublicSerialInput;
        public SysFontText MyPublicSerialInput;
        public GameObject SnsPostCoverObject;
        public tk2dSlicedSprite CopyButtonImage;
        public tk2dSlicedSprite FacebookButtonImage;
        public tk2dSlicedSprite LineButtonImage;
        public tk2dSlicedSprite TwitterButtonImage;
        public BoxCollider CopyButtonCollider;
        public BoxCollider FacebookButtonCollider;
        public BoxCollider LineButtonCollider;
        public BoxCollider TwitterButtonCollider;
    }

    // define -----------------------------
    private static readonly string[] kCopyButtonImage = { "UI_Btn_small", "UI_Btn_small" };
    /// <summary>
    /// Index 0 is the enabled sprite and index 1 the disabled one, chosen by flag in
    /// setButtonImageActive; the copy button uses the same name in both slots, so its look never
    /// changes.
    /// </summary>
    private static readonly string[] kFacebookButtonImage = { "UI_Btn_Login_FB", "UI_Btn_Login_FB_off" };
    private static readonly string[] kLineButtonImage = { "UI_Btn_SNS_LINE", "UI_Btn_SNS_LINE_off" };
    private static readonly string[] kTwitterButtonImage = { "UI_Btn_SNS_twitter", "UI_Btn_SNS_twitter_off" };

    /// <summary>
    /// Relative page names passed to NetworksUtility.QueryToServer, one per request method below.
    /// </summary>
    private static readonly string kRequestRecommendStatePage = "ajax_UpdateRecommendState.aspx";
    private static readonly string kRequestGetRecommendRewardInfoListPage = "ajax_GetRecommendRewardInfoList.aspx";
    private static readonly string kRegisterRecommendTargetPage = "ajax_RegisterRecommendTarget.aspx";

    // param ======================================
    public UILinker UI;
    /// <summary>
    /// Start indexes this array from 0 to 9, so the inspector must fill at least ten entries.
    /// </summary>
    public GameObject[] Item;
    /// <summary>
    /// Stays null until requestRecommendState receives a non-empty serial; after that the copy
    /// button, the three share posts and the self-invite check all read it.
    /// </summary>
    private string myPublicSerialText;

    // property ------------------
    public HttpRequester Http {
        // These properties look the component up on every access rather than caching it;
        // GetComponent yields null if the GameObject lacks the component.
        get { return gameObject.GetComponent<HttpRequester>(); }
    }

    public PlayMakerFSM FSM {
        get { return gameObject.GetComponent<PlayMakerFSM>(); }
    }

    public Syderex.SnsPost.SnsPost SNS {
        get { return gameObject.GetComponent<Syderex.SnsPost.SnsPost>(); }
    }

    // method ------------------
    void Start() {
        // The loading indicator shown here is only closed by a server callback, either on an error
        // or at the end of the reward-info request.
        Main_Control.GetInstance().ShowLoading();
        UI.SnsPostCoverObject.SetActive(true);
        // Buttons start disabled with both their sprite and collider, so nothing can be shared
        // before the server has supplied a serial.
        setButtonImageActive(false);
        setButtonColliderActive(false);
        // This request is asynchronous; the slot setup below runs while it is in flight.
        requestRecommendState(Memory.Instance.userkey, Memory.Instance.uuid);
        Dictionary<int, Dictionary<string, string>> temp_MandInfo = new Dictionary<int, Dictionary<string, string>>();
        tk2dSprite temp_icon_sprite = null;
        // Row i comes from the first match of id i+1, so i = 0 reads id "1" and fills Item[0].
        // Position and scale use the invariant culture, so "0.5" parses the same on every device
        // locale.
        for(int i = 0; i < 10; ++i) {
            temp_MandInfo[i] = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_friend_invite", "id", (i + 1).ToString())[0];
            temp_icon_sprite = Item[i].GetComponentInChildren<tk2dSprite>();
            temp_icon_sprite.SetSprite(temp_MandInfo[i]["icon"]);
            temp_icon_sprite.transform.localPosition = new Vector3(float.Parse(temp_MandInfo[i]["pos_x"], CultureInfo.InvariantCulture), float.Parse(temp_MandInfo[i]["pos_y"], CultureInfo.InvariantCulture), 0);
            temp_icon_sprite.scale = new Vector3(float.Parse(temp_MandInfo[i]["scale_x"], CultureInfo.InvariantCulture), float.Parse(temp_MandInfo[i]["scale_y"], CultureInfo.InvariantCulture), 1);
            // The reward amount is shown with a leading plus sign, for example "5" becomes "+5".
            Item[i].GetComponentInChildren<SysFontText>().Text = "+" + temp_MandInfo[i]["value"];
        }
    }

    public void OnInputPublicSerialClicked() {
        Debug.Log("OnInputPublicSerialClicked");
        Main_Control.GetInstance().ShowLoading();
        // The entered serial is upper-cased with the invariant culture, so "ab12" is sent and
        // compared as "AB12".
        registerRecommendTarget(Memory.Instance.userkey, Memory.Instance.uuid, UI.FriendPublicSerialInput.value.ToUpperInvariant());
    }

    public void OnCopyToClipboardClicked() {
        Debug.Log("OnCopyToClipboardClicked");
        // Copies the cached serial. This button's collider stays disabled until
        // requestRecommendState has stored a serial.
        script_bridge_Util.SetClipboard(myPublicSerialText);
        Main_Control.GetInstance().MsgBox(msystem.TextLoad(435), msystem.TextLoad(3), 0, string.Empty);
    }

    public void OnCloseButtonClicked() {
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
        // The window closes through the PlayMaker state machine's close_win event, not by
        // deactivating the object here.
        FSM.SendEvent("close_win");
    }

    public void OnFacebookPostClicked() {
        Debug.Log("OnFacebookPostClicked");
        string temp_LinkTitle = string.Empty;
        temp_LinkTitle = msystem.TextLoad(441);
        // The loaded title is passed both as the link title and as argument {1} of the description
        // format, with the player's serial as {0}.
        SNS.PostToFacebook(temp_LinkTitle,
                           "栽培少年",
                           string.Format(msystem.TextLoad(418), myPublicSerialText, temp_LinkTitle),
                           string.Empty,
                           string.Empty,
                           "http://www.facebook.com");
    }

    public void OnLinePostClicked() {
        Debug.Log("OnLinePostClicked");
        string temp_LinkTitle = string.Empty;
        temp_LinkTitle = msystem.TextLoad(441);
        // Unlike the Facebook text, the LINE and Twitter messages are URL-escaped as UTF-8 before
        // being handed to SnsPost.
        string temp_LineMessage = WWW.EscapeURL(string.Format(msystem.TextLoad(419),
                                                               myPublicSerialText,
                                                               temp_LinkTitle), Encoding.UTF8);
        SNS.PostToLine(temp_LineMessage);
    }

    public void OnTwitterPostClicked() {
        Debug.Log("OnTwitterPostClicked");
        string temp_LinkTitle = string.Empty;
        temp_LinkTitle = msystem.TextLoad(441);
        string temp_TweetMessage = WWW.EscapeURL(string.Format(msystem.TextLoad(420),
                                                               myPublicSerialText,
                                                               temp_LinkTitle), Encoding.UTF8);
        SNS.PostToTwitter(temp_TweetMessage);
    }

    public void ShowWindow() {
        // Opening is likewise driven by the state machine, through the show_win event.
        FSM.SendEvent("show_win");
    }

    private void setButtonImageActive(bool flag) {
        UI.CopyButtonImage.SetSprite(kCopyButtonImage[flag ? 0 : 1]);
        UI.FacebookButtonImage.SetSprite(kFacebookButtonImage[flag ? 0 : 1]);
        UI.LineButtonImage.SetSprite(kLineButtonImage[flag ? 0 : 1]);
        UI.TwitterButtonImage.SetSprite(kTwitterButtonImage[flag ? 0 : 1]);
    }
    
    private void setButtonColliderActive(bool flag) {
        UI.CopyButtonCollider.enabled = flag;
        UI.FacebookButtonCollider.enabled = flag;
        UI.LineButtonCollider.enabled = flag;
        UI.TwitterButtonCollider.enabled = flag;
    }

    /// <summary>
    /// Fetches the player's recommend state. On success it sets the button lock state and the
    /// serial display, then chains requestGetRecommendRewardInfoList, which leaves the loading
    /// indicator open until that second call finishes.
    /// </summary>
    private void requestRecommendState(string my_user_key, string my_uuid) {
        NetworksUtility.QueryToServer<RecommendStateResult>(
            kRequestRecommendStatePage,
            (RecommendStateResult packet)=> {
                Debug.Log(string.Format("requestRecommendState.{0}", packet.result));
                if(packet.result == (int) NetworksUtility.ERROR_CODE.COMMON_SUCCEEDED) {
                    // A serial counts as present only when the string is neither null nor empty.
                    bool recommend_public_serial_is_exist = string.IsNullOrEmpty(packet.recommend_public_serial) ? false : true;
                    setButtonImageActive(recommend_public_serial_is_exist);
                    setButtonColliderActive(recommend_public_serial_is_exist);
                    // The cover object is shown exactly when no serial exists, which is the
                    // inverse of the button state.
                    UI.SnsPostCoverObject.SetActive( recommend_public_serial_is_exist ? false : true );
                    if(recommend_public_serial_is_exist == true) {
                        myPublicSerialText = packet.recommend_public_serial;
                        UI.MyPublicSerialInput.Text = packet.recommend_public_serial;
                    }
                    requestGetRecommendRewardInfoList(Memory.Instance.userkey, Memory.Instance.uuid);
                } else if(packet.result == (int) NetworksUtility.ERROR_CODE.LOGIN_NG_INVALID_API) {
                    Debug.Log("critical error : return to update scene.");
                    Main_Control.GetInstance().CloseLoading();
                    Memory.Instance.BackButton = false;
                    Memory.Instance.userid = null;
                    Memory.Instance.userkey = null;
                    Memory.Instance.user_nick = null;
                    Memory.Instance.Account = (int)Memory.AccountStatus.NONE;
                    Application.LoadLevelAsync("1_update");
                } else {
                    Debug.Log("requestRecommendState.error");
                    Main_Control.GetInstance().CloseLoading();
                    Main_Control.GetInstance().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
                    Main_Control.GetInstance().CloseLoading();
                }
            },
            (int result, string message)=> {
                Debug.Log("requestRecommendState.error");
                Main_Control.GetInstance().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
                Main_Control.GetInstance().CloseLoading();
            },
            "user_key", my_user_key,
            "uuid", my_uuid
        );
    }

    private void requestGetRecommendRewardInfoList(string my_user_key, string my_uuid) {
        NetworksUtility.QueryToServer<RecommendRewardInfoListResult>(
            kRequestGetRecommendRewardInfoListPage,
            (RecommendRewardInfoListResult packet)=> {
                Debug.Log(string.Format("requestGetRecommendRewardInfoList.{0}", packet.result));
                // Only the result code is logged; this callback's main effect is closing the
                // loading indicator left open by the chain from Start.
                Main_Control.GetInstance().CloseLoading();
            },
            (int result, string message)=> {
                Debug.Log("requestGetRecommendRewardInfoList.error");
                Main_Control.GetInstance().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
                Main_Control.GetInstance().CloseLoading();
            },
            "user_key", my_user_key,
            "uuid", my_uuid
        );
    }

    /// <summary>
    /// Registers another player's public serial as the one who invited this player, and maps each
    /// server result code to its own message.
    /// </summary>
    private void registerRecommendTarget(string my_user_key, string my_uuid, string target_user_public_serial) {
        // Entering your own serial is rejected locally with an alert, and no request is sent.
        if(target_user_public_serial == myPublicSerialText) {
            Main_Control.GetInstance().Alert(msystem.TextLoad(408), msystem.TextLoad(3), 0, string.Empty);
            Main_Control.GetInstance().CloseLoading();
            return;
        }

        NetworksUtility.QueryToServer<RecommendRegisterTargetResult>(
            kRegisterRecommendTargetPage,
            (RecommendRegisterTargetResult packet)=> {
                Debug.Log(string.Format("registerRecommendTarget.{0}", packet.result));
                if(packet.result == (int) NetworksUtility.ERROR_CODE.COMMON_SUCCEEDED) {
                    Main_Control.GetInstance().MsgBox(msystem.TextLoad(411), msystem.TextLoad(3), 0, string.Empty);
                } else if(packet.result == (int) NetworksUtility.ERROR_CODE.RECOMMEND_REGISTER_TARGET_USER_PUBLIC_SERIAL_IS_ALREADY_RECEIVED) {
                    Main_Control.GetInstance().Alert(msystem.TextLoad(410), msystem.TextLoad(3), 0, string.Empty);
                } else if(packet.result == (int) NetworksUtility.ERROR_CODE.RECOMMEND_REGISTER_TARGET_USER_PUBLIC_SERIAL_NOT_FOUND) {
                    Main_Control.GetInstance().Alert(msystem.TextLoad(409), msystem.TextLoad(3), 0, string.Empty);
                } else if(packet.result == (int) NetworksUtility.ERROR_CODE.LOGIN_NG_INVALID_API) {
                    Debug.Log("critical error : return to update scene.");
                    Main_Control.GetInstance().CloseLoading();
                    Memory.Instance.BackButton = false;
                    Memory.Instance.userid = null;
                    Memory.Instance.userkey = null;
                    Memory.Instance.user_nick = null;
                    Memory.Instance.Account = (int)Memory.AccountStatus.NONE;
                    Application.LoadLevelAsync("1_update");
                } else {
                    Debug.Log("registerRecommendTarget.error");
                    Main_Control.GetInstance().CloseLoading();
                    Main_Control.GetInstance().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
                    Main_Control.GetInstance().CloseLoading();
                }
                // This runs after every branch above, so loading is closed whichever result code
                // came back.
                Main_Control.GetInstance().CloseLoading();
            },
            (int result, string message)=> {
                Debug.Log("registerRecommendTarget.error");
                Main_Control.GetInstance().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
                Main_Control.GetInstance().CloseLoading();
            },
            "user_key", my_user_key,
            "uuid", my_uuid,
            "target_user_public_serial", target_user_public_serial
        );
    }
}
