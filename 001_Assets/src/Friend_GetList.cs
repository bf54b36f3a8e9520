/*
 * Loads and shows the friend screen through a chain of server calls and callbacks: ShowList,
 * SetUserState, ShowFriendList, the icon atlas loading, ViewFriendList and then
 * ShowRequestFriendCount. The player's own profile fields go into Memory.Instance. The friend list
 * XML is cached in loadXmlData so the delete toggle can rebuild the slots without a new request.
 * Avatar icon atlases come from asset bundles one group at a time, and each bundle callback moves
 * load_group_index forward and calls CheckFriendIconLoad again. The loading overlay is closed and
 * "show_win" is sent only at the end of the chain, in GetRequestCount or in the explore-help
 * reward callbacks, and menu taps lead to other panels or to Friend_Present.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using Syderex.CodeExtensions;
using OwlDataAssetComponent;

public class Friend_GetList : MonoBehaviour {

    /// <summary>
    /// Grid whose child named "0_user" holds the player's own slot; the remaining children, in
    /// order, are reused as friend slots, and friends beyond the child count get no slot.
    /// </summary>
    public GameObject Object_Friend_Grid;
    /// <summary>
    /// Shown, with the count in Object_Request_Count, only when GetRequestCount reads a pending
    /// request count above zero.
    /// </summary>
    public GameObject Object_Request_Badge;
    public tk2dTextMesh Object_Request_Count;
    public SysFontText Object_Friend_Count;
    /// <summary>
    /// Shows the held watering pots against the "water_limit_from_friend" setting.
    /// </summary>
    public SysFontText Object_Water_Count;
    public GameObject Object_FriendInviteButton;
    /// <summary>
    /// Set back to the off sprite whenever the list is reloaded from the server, matching
    /// Mode_delete being cleared there.
    /// </summary>
    public tk2dBaseSprite Object_Btn_RemoveToggle;
    /// <summary>
    /// Keys of friends whose "is_explore_help_reward" attribute is "1", refilled in each
    /// ViewFriendList; only its count is read, to decide whether to claim the rewards.
    /// </summary>
    List<string> SetTamhumPresent = new List<string>();

    /// <summary>
    /// Last friend list response, kept so CreateFriendList and ViewFriendList can rebuild the slots
    /// without sending the request again.
    /// </summary>
    XmlDocument loadXmlData;
    /// <summary>
    /// When true, friend slots hide their present buttons and show "user_del"; Button_2 toggles it
    /// and ShowFriendList clears it.
    /// </summary>
    bool Mode_delete = false;
    /// <summary>
    /// Set by GetRequestCount; until that response arrives it stays 0, so Button_1 shows the alert
    /// instead of opening the request panel.
    /// </summary>
    int requestCount;
    /// <summary>
    /// Position in load_group_list of the next group to load. It is never reset, so a later
    /// CreateFriendList loads only the groups appended since the last pass.
    /// </summary>
    int load_group_index = 0;
    int load_group_count = 0;
    /// <summary>
    /// Distinct icon group names ("mix" or a mandrake group) that the shown avatars need; entries
    /// are only ever added.
    /// </summary>
    List<string> load_group_list = new List<string> ();
    /// <summary>
    /// Loaded atlases keyed by the bare group name, which is the key ListSlot looks them up by.
    /// </summary>
    Dictionary<string, tk2dSpriteCollectionData> load_icon_col = new Dictionary<string, tk2dSpriteCollectionData> ();

    // 화면 띄우고 자료 세팅 해 줌.
    public void ShowList () {
        // A setting value of "0" hides the invite button; any other value leaves it as it is.
        if (msystem.SettingLoad ("friend_invite_menu_view_android") == "0") {
            Object_FriendInviteButton.SetActive (false);
        }
        // The overlay stays up through the whole request chain until GetRequestCount or the reward
        // callbacks close it.
        GameObject.Find ("mainControl").GetComponent<Main_Control>().ShowLoading ();
        SetUserState ();
    }

    //======================================================================================
    //  UI
    //======================================================================================

    void CloseWin () {
        GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (1);
        this.GetComponent<PlayMakerFSM> ().Fsm.Event ("close_win");
    }

    /// <summary>
    /// The case is chosen by the tapped GameObject's name, so a renamed button object no longer
    /// matches any case and does nothing beyond the sound.
    /// </summary>
    void TouchMenuBtn (GameObject a_btn) {
        GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);
        switch (a_btn.name) {
            // 친구찾기
        case "Button_0":
            GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_FriendFind_Panel ();
            break;
            // 친구요청
        case "Button_1":
            // requestCount comes from the last GetRequestCount response.
            if (requestCount <= 0) {
                GameObject.Find ("mainControl").GetComponent<Main_Control> ().Alert (msystem.TextLoad (133), msystem.TextLoad (3), 0, string.Empty);
            } else {
                GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_FriendRequest_Panel ();
            }
            break;
            // 친구삭제모드
        case "Button_2":
            // Delete mode is toggled on the tapped button's own sprite, and the slots are redrawn
            // from the cached XML through CreateFriendList rather than a new request.
            tk2dBaseSprite btn_sprite = a_btn.GetComponent<tk2dBaseSprite> ();
            if (!Mode_delete) {
                Mode_delete = true;
                btn_sprite.SetSprite ("UI_Btn_Menu_del_on");
            } else {
                Mode_delete = false;
                btn_sprite.SetSprite ("UI_Btn_Menu_del_off");
            }
            CreateFriendList ();
            break;
            // 친구추가화면
        case "Button_3":
            GameObject.Find ("sceneControl").GetComponent<sceneControl> ().Open_Friend_Invite_Panel ();
            break;
            // 전체 보내기
        case "Button_4":
            this.GetComponent<Friend_Present>().PresentSendAll ();
            break;
            // 전체 받기
        case "Button_5":
            // Take-all is refused when pending water gifts plus held pots exceed the limit: with a
            // limit of 10, 8 pots held and 3 pending gifts, 3 + 8 = 11 > 10, so the alert is
            // shown. WaterGetCount is counted in ListSlot.
            if (Memory.Instance.WaterGetCount + msystem.GetItemHaveCount (Memory.Instance.WateringPotSlotID) > OwlStringExtensions.ToInt (msystem.SettingLoad ("water_limit_from_friend"))) {
                GameObject.Find ("mainControl").GetComponent<Main_Control> ().Alert (msystem.TextLoad (145), msystem.TextLoad (3), 0, string.Empty);
            } else {
                this.GetComponent<Friend_Present>().PresentTakeAll ();
            }
            break;
        default:
            break;
        }
    }
    //======================================================================================
    //	URL
    //======================================================================================

    // 유저 데이터 서버 전달
    void SetUserState () {
        string URL = Memory.Instance.serverUrl + "/ajax_GetUserProperties_v2.aspx";

        Dictionary<string, string> FormData = new Dictionary<string, string>();
        FormData.Add ("uuid", Memory.Instance.uuid);
        FormData.Add("user_key", Memory.Instance.userkey);
        // The local mandrake and illustration counts are sent along with the identity fields.
        FormData.Add ("cnt_Mandrake", msystem.GetAllMandrakeCount ().ToString () );
        FormData.Add ("cnt_Illust", msystem.GetIllustHaveCount ().ToString ());         

        // The failure callback is SetUserState itself, which rebuilds the form with freshly read
        // counts; the chain continues only through GetUserData.
        this.GetComponent<HttpRequester>().Request_Form(URL, FormData, GetUserData, SetUserState);
    }

    void GetUserData (XmlDocument xmlUserData) {
        GameObject Slot = Object_Friend_Grid.transform.FindChild ("0_user").gameObject;

        string get_cntmandrake = xmlUserData.SelectNodes ("//cntmandrake").Item (0).InnerText;
        string get_cntillust = xmlUserData.SelectNodes ("//cntillust").Item (0).InnerText;
        // Each value is the text of the first matching element anywhere in the response;
        // ViewFriendList later fills the player's own slot from these Memory.Instance fields.
        Memory.Instance.user_nick = xmlUserData.SelectNodes ("//nickname").Item (0).InnerText;
        Memory.Instance.user_comment = xmlUserData.SelectNodes ("//comment").Item (0).InnerText;
        Memory.Instance.user_avataid = xmlUserData.SelectNodes ("//avata").Item (0).InnerText;
        Memory.Instance.user_illustid = xmlUserData.SelectNodes ("//avataillust").Item (0).InnerText;
        Memory.Instance.user_badge_id = xmlUserData.SelectNodes ("//badge_id").Item (0).InnerText;
        Memory.Instance.user_cntmandrake = xmlUserData.SelectNodes("//cntmandrake").Item(0).InnerText;
        Memory.Instance.user_cntillust= xmlUserData.SelectNodes("//cntillust").Item(0).InnerText;

        // Avatar id "0" becomes "1", the same mapping CreateFriendList and ListSlot apply to
        // friends' avatars.
        if(Memory.Instance.user_avataid == "0")
        {
            Memory.Instance.user_avataid = "1";
        }

        ShowFriendList ();
    }

    // 친구 목록 불러오기
    public void ShowFriendList () {
        // Each reload starts outside delete mode and with the water gift count cleared, because
        // ListSlot counts the gifts again.
        Mode_delete = false;
        Memory.Instance.WaterGetCount = 0;

        // 삭제 버튼 끄기
        Object_Btn_RemoveToggle.SetSprite ("UI_Btn_Menu_del_off");

        string URL = Memory.Instance.serverUrl + "/ajax_GetFriendList_v2.aspx";

        Dictionary<string, string> FormData = new Dictionary<string, string>();
        FormData.Add ("uuid", Memory.Instance.uuid);
        FormData.Add("user_key", Memory.Instance.userkey);

        // The failure callback is ShowFriendList itself, so a failed request is built and sent
        // again.
        this.GetComponent<HttpRequester>().Request_Form(URL, FormData, GetFriendList, ShowFriendList);
    }
    void GetFriendList (XmlDocument xmlFriendList) {
        loadXmlData = xmlFriendList;

        // Both counts are the first matching element's text; Convert.ToInt32 throws
        // FormatException when that text is not an integer.
        Memory.Instance.friendcount = System.Convert.ToInt32 (loadXmlData.SelectNodes ("//friend_count").Item (0).InnerText);
        Memory.Instance.friendMax = System.Convert.ToInt32 (xmlFriendList.SelectNodes ("//maxfriend_count").Item (0).InnerText);

        // Shown as, for example, "12 / 50".
        Object_Friend_Count.Text = string.Format ("{0} / {1}", Memory.Instance.friendcount, Memory.Instance.friendMax);

        Object_Water_Count.Text = string.Format ("{0} / {1}", msystem.GetItemHaveCount (Memory.Instance.WateringPotSlotID), msystem.SettingLoad ("water_limit_from_friend"));

        CreateFriendList ();
    }

    /// <summary>
    /// Gathers the atlas groups needed by the player's avatar and by every friend's avatar. An
    /// m_type of "2" means the "mix" atlas, and any other type uses the mandrake's "group" field
    /// from GetMandrakeData.
    /// </summary>
    void CreateFriendList () {
        Dictionary<string, string> get_user_avata_data = OwlDataAssetManager.Instance.FindData ("db_avata_icon_list", "id", Memory.Instance.user_avataid) [0];
        if (get_user_avata_data["m_type"] == "2") {
            if (!load_group_list.Contains ("mix")) {
                load_group_list.Add ("mix");
            }
        } else {
            string mandrake_group = msystem.GetMandrakeData (get_user_avata_data ["m_type"], get_user_avata_data ["m_id"]) ["group"];
            if (!load_group_list.Contains (mandrake_group)) {
                load_group_list.Add (mandrake_group);
            }
        }

        XmlNodeList friendNode = loadXmlData.SelectNodes ("//friend");

        // 아이콘 id, 그룹 세팅, 유저 아이콘, 친구 아이콘
        for (int i = 0; i < friendNode.Count; i++) {
            // 친구 아바타
            string get_avataid = friendNode.Item (i).Attributes.GetNamedItem ("friendavata").Value;
            if (get_avataid == "0") {
                get_avataid = "1";
            }
            Dictionary<string, string> get_avata_data = OwlDataAssetManager.Instance.FindData ("db_avata_icon_list", "id", get_avataid) [0];
            string mandrake_group = null;
            if (get_avata_data ["m_type"] == "2") {
                mandrake_group = "mix";
            } else {
                mandrake_group = msystem.GetMandrakeData (get_avata_data ["m_type"], get_avata_data ["m_id"]) ["group"];
            }
            // The Contains check keeps each group name once, so each group is loaded at most once
            // across calls.
            if (!load_group_list.Contains (mandrake_group)) {
                load_group_list.Add (mandrake_group);
            }

        }

        // 아이콘 데이터 로드
        load_group_count = load_group_list.Count;

        CheckFriendIconLoad ();
    }

    /// <summary>
    /// Handles one group per call. For a bundle load, LoadFriendsIcon advances the index and calls
    /// back here, until the index reaches the count and ViewFriendList draws the slots.
    /// </summary>
    void CheckFriendIconLoad () {
        // On every step, the two bundles held in Memory.Instance are unloaded together with the
        // objects loaded from them (Unload(true)).
        if (Memory.Instance.get_AssetBundle_MixIcon != null) {
            Memory.Instance.get_AssetBundle_MixIcon.Unload (true);
        }
        if (Memory.Instance.get_AssetBundle_IconPotInfo != null) {
            Memory.Instance.get_AssetBundle_IconPotInfo.Unload (true);
        }
        if (load_group_index < load_group_count) {
            if (load_group_list [load_group_index] == "mix") {
                this.GetComponent<AssetBundleLoader> ().GetSingleAssetBundle ("icon_mix.unity3d", LoadFriendsIcon);
            } else {
                // When load_icon_col has a key with the "atlas_icon_mand_group" prefix, the group
                // is passed over and this method recurses at once to the next index.
                if (load_icon_col.ContainsKey ("atlas_icon_mand_group" + load_group_list [load_group_index])) {
                    Debug.Log ("Contain Key use already");
                    load_group_index++;
                    CheckFriendIconLoad ();
                    return;
                } else {
                    // The bundle name is "icon_mand_group" plus the group name, for example group
                    // "3" gives "icon_mand_group3.unity3d".
                    this.GetComponent<AssetBundleLoader> ().GetSingleAssetBundle ("icon_mand_group" + load_group_list [load_group_index] + ".unity3d", LoadFriendsIcon);
                }
            }
        } else {
            ViewFriendList ();
        }
    }

    /// <summary>
    /// Draws all slots from the cached XML once every needed atlas is in load_icon_col, then
    /// continues the chain with the request count.
    /// </summary>
    void ViewFriendList () {
        XmlNodeList friendNode = loadXmlData.SelectNodes ("//friend");
        Memory.Instance.WaterGetCount = 0;
        // Both are rebuilt here: ListSlot adds to WaterGetCount and the loop refills
        // SetTamhumPresent. The player's slot gets "null" for last login and presents, so ListSlot
        // skips those parts.
        SetTamhumPresent.Clear ();

        // 유저 정보 등록
        ListSlot (Object_Friend_Grid.transform.FindChild ("0_user").gameObject,
            Memory.Instance.user_nick,
            Memory.Instance.user_comment,
            Memory.Instance.user_avataid,
            Memory.Instance.user_cntmandrake,
            Memory.Instance.user_cntillust,
            Memory.Instance.user_illustid,
            "null", "null", "null", Memory.Instance.user_badge_id);

        // Child 0 is the user slot and child i shows friend node i-1; with 5 children and 2
        // friends, children 1–2 are filled and 3–4 are hidden.
        for (int i = 1; i < Object_Friend_Grid.transform.childCount; i++) {

            GameObject friendSlot = Object_Friend_Grid.transform.GetChild (i).gameObject;

            // 친구 정보가 있으면 등록
            if (i <= friendNode.Count) {
                friendSlot.SetActive (true);

                // Attributes are read by name; GetNamedItem returns null for a missing attribute,
                // and reading .Value on it throws.
                string get_friendkey = friendNode.Item (i - 1).Attributes.GetNamedItem ("fuuid").Value;
                string get_name = friendNode.Item (i - 1).Attributes.GetNamedItem ("friendname").Value;
                string get_comment = friendNode.Item (i - 1).Attributes.GetNamedItem ("comment").Value;
                string get_avataid = friendNode.Item (i - 1).Attributes.GetNamedItem ("friendavata").Value;
                string get_illust = friendNode.Item (i - 1).Attributes.GetNamedItem ("avataillust").Value;
                string get_mandcount = friendNode.Item (i - 1).Attributes.GetNamedItem ("cntmandrake").Value;
                string get_illustcount = friendNode.Item (i - 1).Attributes.GetNamedItem ("cntillust").Value;
                string get_send = friendNode.Item (i - 1).Attributes.GetNamedItem ("didisendapresent").Value;
                string get_take = friendNode.Item (i - 1).Attributes.GetNamedItem ("istheremypresent").Value;
                string get_LastLogin = friendNode.Item (i - 1).Attributes.GetNamedItem ("logintime").Value;
                string get_badgeId = friendNode.Item (i - 1).Attributes.GetNamedItem ("badge_id").Value;
                string get_tamhumReward = friendNode.Item (i - 1).Attributes.GetNamedItem ("is_explore_help_reward").Value;

                if (get_tamhumReward == "1") {
                    SetTamhumPresent.Add (get_friendkey);
                }

                // 친구 정보 등록
                ListSlot (friendSlot,
                    get_name,
                    get_comment,
                    get_avataid,
                    get_mandcount,
                    get_illustcount,
                    get_illust,
                    get_LastLogin,
                    get_send,
                    get_take,
                    get_badgeId);

                // The friend's uuid is stored on the slot's Friend_Slot component.
                friendSlot.GetComponent<Friend_Slot> ().friend_key = get_friendkey;
            } else {

                // 친구 정보 없으면 끄기
                friendSlot.SetActive (false);
            }
        }

        // Asks the UIGrid to lay out again after children were shown or hidden.
        Object_Friend_Grid.GetComponent<UIGrid> ().repositionNow = true;
        ShowRequestFriendCount ();
    }

    // asset bundle에서 가져 온 텍스쳐 아틀라스 등록
    void LoadFriendsIcon (AssetBundle tmp_AssetBundle) {
        System.Object get_atlas = null;
        // The atlas asset name follows the bundle name: "atlas_icon_mix", or
        // "atlas_icon_mand_group" plus the group name.
        if (load_group_list [load_group_index] == "mix") {
            get_atlas = tmp_AssetBundle.Load ("atlas_icon_mix", typeof(tk2dSpriteCollectionData));
        } else {
            get_atlas = tmp_AssetBundle.Load ("atlas_icon_mand_group" + load_group_list [load_group_index], typeof(tk2dSpriteCollectionData));
        }
        tk2dSpriteCollectionData Atlas_Data = get_atlas as tk2dSpriteCollectionData;

        // Each group reaches this line once, because the list holds distinct names and the index
        // never goes back, so Add does not meet an existing key.
        load_icon_col.Add (load_group_list [load_group_index], Atlas_Data);

        List<System.Object> atlas_textures = new List<System.Object> ();
        List<System.Object> atlas_material = new List<System.Object> ();

        // Each atlas page "atlasN" and its "atlasN material" are loaded into memory before
        // Unload(false), which releases the bundle but keeps the objects already loaded from it.
        for (int j = 0; j < Atlas_Data.textures.Length; j++) {
            atlas_textures.Add (tmp_AssetBundle.Load ("atlas" + j));
            atlas_material.Add (tmp_AssetBundle.Load ("atlas" + j + " material"));

        }

        tmp_AssetBundle.Unload (false);

        // Moving the index forward before re-entering is what ends the recursion.
        load_group_index++;
        CheckFriendIconLoad ();
    }

    /// <summary>
    /// Fills one slot. For the player's own slot, lastLogin, present_send and present_take are
    /// "null", which skips the login text, the present buttons and the delete button.
    /// </summary>
    void ListSlot (GameObject Slot, string nickname, string comment, string avata_id, string cntmandrake, string cntillust, string illust_id,
        string lastLogin, string present_send, string present_take, string badge_id = "0") {

        tk2dBaseSprite imgAvata = Slot.transform.FindChild ("user_avata").GetComponent<tk2dBaseSprite>();
        // Nicknames and comments arrive URL-escaped and are decoded for display.
        Slot.transform.FindChild ("user_name").GetComponent<SysFontText> ().Text = WWW.UnEscapeURL (nickname);
        Slot.transform.FindChild ("user_comment").GetComponent<SysFontText> ().Text = WWW.UnEscapeURL (comment);
        Slot.transform.FindChild ("user_mand_count").GetComponent<tk2dTextMesh> ().text = cntmandrake;
        Slot.transform.FindChild ("user_illust_count").GetComponent<tk2dTextMesh> ().text = cntillust;
        // The badge is shown for any id other than "0"; the id's value is not used here.
        if(badge_id == "0")
        {
            Slot.transform.FindChild("user_badge").gameObject.SetActive(false);
        }
        else
        {
            Slot.transform.FindChild("user_badge").gameObject.SetActive(true);
        }

        // 아바타 아이콘
        if (avata_id == "0") avata_id = "1";

        Dictionary<string, string> avatalist = OwlDataAssetManager.Instance.FindData ("db_avata_icon_list", "id", avata_id) [0];

        // "mand" takes the atlas of the mandrake's group and "mix" takes the "mix" atlas; either
        // must already be in load_icon_col or the indexer throws KeyNotFoundException. Any other
        // type leaves the sprite as it was.
        if (avatalist ["type"] == "mand") {
            imgAvata.SetSprite (load_icon_col [msystem.GetMandrakeData (avatalist ["m_type"], avatalist ["m_id"])["group"]], avatalist ["icon"]);
        } else if (avatalist ["type"] == "mix") {
            imgAvata.SetSprite (load_icon_col ["mix"], avatalist ["icon"]);
        }

        // 친구 일러스트
        Slot.transform.FindChild ("user_illust").GetComponent<Friend_Illust> ().LoadTextureIllustFriend (illust_id);

        if (lastLogin != "null") {
            // 접속 정보 계산
            int loginDays = 0;
            float minutes = Convert.ToSingle(lastLogin);
            string timeText = string.Empty;

            // The value is divided by 1440 to get whole days: 900 gives 0 and text 116, 3000 gives
            // 2 (2.08 floored) and text 117 with 2, and 12000 gives 8, shown as 7.
            loginDays = Mathf.FloorToInt (minutes / 60 / 24);

            if (loginDays < 1) {
                timeText = msystem.TextLoad (116);
            } else if (loginDays >= 1 && loginDays < 8) {
                timeText = string.Format (msystem.TextLoad (117), loginDays);
            } else {
                timeText = string.Format (msystem.TextLoad (117), "7");
            }

            Slot.transform.FindChild ("user_time").GetComponent<SysFontText> ().Text = timeText;
        }

        if (present_send != "null") {
            // 하트 보냈는지
            GameObject btn_presend = Slot.transform.FindChild ("present_send").gameObject;
            tk2dBaseSprite sprite_presend = btn_presend.GetComponent<tk2dBaseSprite> ();
            if (present_send == "0") {
                sprite_presend.SetSprite ("UI_Btn_present_send");
                // A 70×70 collider makes the send button tappable; a zero-size collider stops taps
                // once a present has been sent.
                sprite_presend.GetComponent<BoxCollider> ().size = new Vector3 (70.0f, 70.0f, 1.0f);
            } else {
                sprite_presend.SetSprite ("UI_Btn_present_sended");
                sprite_presend.GetComponent<BoxCollider> ().size = new Vector3 (0.0f, 0.0f, 0.0f);
            }
            btn_presend.SetActive (!Mode_delete);

            // 물항아리 받기 가능한지
            GameObject btn_pretake = Slot.transform.FindChild ("present_take").gameObject;
            if (present_take == "0") {
                btn_pretake.SetActive (false);
            } else {
                // Each friend with a present waiting adds one to WaterGetCount, which Button_5
                // checks against the limit.
                Memory.Instance.WaterGetCount += 1;
                btn_pretake.SetActive (true);
                // The final visibility follows delete mode, so waiting presents are hidden while
                // deleting.
                btn_pretake.SetActive (!Mode_delete);
            }

            Slot.transform.FindChild ("user_del").gameObject.SetActive (Mode_delete);
        }
    }

    //======================================================================================
    //	Friend Request
    //======================================================================================

    public void ShowRequestFriendCount () {
        string URL = Memory.Instance.serverUrl + "/ajax_GetRequestedFriendList.aspx";

        Dictionary<string,string > sendArray = new Dictionary<string, string> ();
        sendArray.Add ("uuid", Memory.Instance.uuid);
        sendArray.Add ("user_key", Memory.Instance.userkey);
        // Only the first page is requested, and the count is read from it.
        sendArray.Add ( "CurrentPage", "1");

        // Fail_ShowRequestFriend simply sends this request again.
        this.GetComponent<HttpRequester>().Request_Form(URL, sendArray, GetRequestCount, Fail_ShowRequestFriend);
    }
    void Fail_ShowRequestFriend () {
        ShowRequestFriendCount ();
    }
    void GetRequestCount (XmlDocument xmlData) {
        // The count is the text of the second child of the document's second top-level node.
        XmlNode node = xmlData.ChildNodes [1];

        requestCount = System.Convert.ToInt32 (node.ChildNodes [1].InnerText);

        if (requestCount > 0) {
            Object_Request_Badge.SetActive (true);
            Object_Request_Count.text = requestCount.ToString ();
        } else {
            Object_Request_Badge.SetActive (false);
        }

        // Loading closes and the window opens here only when there are no rewards to claim;
        // otherwise TamhumPresentGet's callbacks do it.
        if (SetTamhumPresent.Count > 0) {
            TamhumPresentGet ();
        } else {
            GameObject.Find ("mainControl").GetComponent<Main_Control> ().CloseLoading ();
            this.GetComponent<PlayMakerFSM> ().Fsm.Event ("show_win");
        }
    }

    void TamhumPresentGet () {
        string url = Memory.Instance.serverUrl + "/ajax_RecvHelpExploreReward.aspx";
        var postData = new Dictionary<string, string> () {
            { "uuid", Memory.Instance.uuid },
            { "user_key", Memory.Instance.userkey }
        };

        // Sent through the shared requester in UnDisposableObjectsManager, not through this
        // object's HttpRequester component.
        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<RecvHelpExploreRewardResult> (
			url,
			postData,
			TamhumPresentGetComplete,
			Fail_Connect
		);
    }

    /// <summary>
    /// The retry and cancel handlers are passed as the method names "TamhumPresentGet" and
    /// "ConfirmCancel" on this GameObject, so renaming either method breaks the dialog; result and
    /// message are not used.
    /// </summary>
    void Fail_Connect (int result, string message) {
        GameObject.Find ("mainControl").GetComponent<Main_Control>().Confirm (
            msystem.TextLoad (278),
            msystem.TextLoad (279),
            gameObject,
            "TamhumPresentGet",
            "ConfirmCancel",
            true,
            0f,
            null);
    }

    /// <summary>
    /// On cancel, the window opens without claiming the rewards.
    /// </summary>
    void ConfirmCancel () {
        GameObject.Find ("mainControl").GetComponent<Main_Control> ().CloseLoading ();
        this.GetComponent<PlayMakerFSM> ().Fsm.Event ("show_win");
    }

    void TamhumPresentGetComplete (RecvHelpExploreRewardResult result) {
        // The window opens whatever the result; money is added and the message shown only on
        // Success.
        GameObject.Find ("mainControl").GetComponent<Main_Control> ().CloseLoading ();
        this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
        if (result.result == (int)GlobalConsts.ErrorNumber.Success) {
            // 정상
            msystem.ChangeUserData ((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.reward_money, true);
            GameObject.Find ("main_top").GetComponent<Menu_Top>().ShowUserInfo (false);

            // Text 238 is formatted with the number of rewards received and the money total.
            var text = string.Format (msystem.TextLoad (238), result.recv_reward_count, result.reward_money);
            GameObject.Find ("mainControl").GetComponent<Main_Control> ().MsgBox (text, msystem.TextLoad (3), 0, string.Empty);
        }
    }
}
