/*
 * Builds a scrollable list of exploration destinations for one area, then starts a chosen
 * exploration with a server request. ShowWindow records the area and shows a loading overlay. When
 * the dynamic list reports it has initialised, MyListInitialisedHandler filters the area's rows
 * and splits them into rows whose conditions are met and rows whose conditions are not. It stores
 * them in sort_DB with met rows first and collects the icon bundle groups it needs. Bundle loading
 * then runs as a chain of callbacks, ending in SetListDB, which sizes and fills the list and fires
 * "show_win". StartTamhum takes a row, checks currency and friend options, and either opens friend
 * selection (which returns through SetFriendList) or posts the request directly; TamhumStartResult
 * applies the server's answer.
 */
using System.Collections.Generic;

using UnityEngine;
using System;
using Veltalor;

using Syderex.CodeExtensions;
using Syderex.OwlNGUIExtensions;
using OwlDataAssetComponent;

using Random = UnityEngine.Random;


public class Tamhum_List : MonoBehaviour
{
	public OwlNGUIDynamicList ListController;
	public GameObject List_Grid;
    public SysFontText Label_AreaTitle;
    public SysFontText Label_AreaCount;
	
	/// <summary>
	/// Id of the row passed to StartTamhum; both request builders look that row up again in
	/// db_tamhum_list by this id.
	/// </summary>
	public string select_tamhum_id;
	
	/// <summary>
	/// Seconds until the completion notification, set by either request builder before the request
	/// goes out and read in TamhumStartResult; zero means no notification is scheduled.
	/// </summary>
	private int push_time;
	/// <summary>
	/// Set by ShowWindow and read when the list initialises, so ShowWindow must run before the list
	/// raises OnListInitialised.
	/// </summary>
	private string area_id;
    private List<Dictionary<string, string>> set_trueDB;    //가능한 것.
    private List<Dictionary<string, string>> set_falseDB;   //불가능한 것
    /// <summary>
    /// Rows of db_tamhum_list for the area, keyed by int; filtered rows are removed by key, so the
    /// remaining keys may have gaps.
    /// </summary>
    private Dictionary<int, Dictionary<string, string>> get_list;
    private List<Dictionary<string, string>> sort_DB;   //가능한 것을 위로, 불가능한 것을 아래로...	
	
		/// <summary>
		/// Row chosen in StartTamhum; GetGroupID, HaveIProperCondition, CanIExploreWithMyFriends,
		/// SelectFriendToTripTogether and GoToShopFirst all read it, so StartTamhum must set it
		/// first.
		/// </summary>
		private Dictionary<string, string> m_db_SelectedExploringSlot;
    
		
	//--------------------------------------------------------------------------
	//ICON
	private bool load_mix_check;
    /// <summary>
    /// Distinct icon group names in first-seen order; load_group_index walks it, and each bundle
    /// name is built as icon_mand_group + name + .unity3d.
    /// </summary>
    private List<string> LoadMandGroupList = new List<string>();
    /// <summary>
    /// Sprite collection per group name; SlotUpdateHandler looks up a row's go_mand_group here, so
    /// every group used by a met, non-mix row must be loaded before slots are filled.
    /// </summary>
    private Dictionary<string, tk2dSpriteCollectionData> LoadMandGroupCol = new Dictionary<string, tk2dSpriteCollectionData>();
    /// <summary>
    /// Per-group lists of atlas textures and materials, appended in the same order as
    /// LoadMandGroupList.
    /// </summary>
    private List<List<object>> LoadMandGroupAtlas = new List<List<object>>();
    private List<List<object>> LoadMandGroupMaterial = new List<List<object>>();
    /// <summary>
    /// Position in LoadMandGroupList of the next bundle to load; LoadMandrakeIcon advances it.
    /// </summary>
    private int load_group_index;
    private int load_group_count;
    /// <summary>
    /// Collection for avatar rows whose icon type is mix ("2"), filled only when load_mix_check was
    /// set.
    /// </summary>
    private tk2dSpriteCollectionData LoadMixIconCol;

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    public void CloseWin()
    {
        //메인버튼 클릭음
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);

        // The window's own PlayMakerFSM handles the closing; TamhumStartResult also calls this
        // after a successful start.
        GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    public void ResetBackbutton()
    {
        Memory.Instance.BackButton = false;
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    void Start()
    {
        // Subscribing here and unsubscribing in OnDestroy keeps the list from calling handlers on
        // a destroyed component.
        ListController.OnListItemUpdated += SlotUpdateHandler;
        ListController.OnListInitialised += MyListInitialisedHandler;
    }
	void OnDestroy()
	{
		ListController.OnListItemUpdated -= SlotUpdateHandler;
		ListController.OnListInitialised -= MyListInitialisedHandler;
    }
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    public void ShowWindow(string a_area_id)
    {
        // The overlay stays up until SetListDB closes it; the rows themselves are read only when
        // ListController raises OnListInitialised.
        GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
        area_id = a_area_id;
    }

    //--------------------------------------------------------------------------
    //1. DB를 돌면서 오늘 이미 참여한 탐험지를 제거한다
    //2. 탐험지를 조건이 맞는 것과/아닌 것으로 나눈다
    //   - 조건이 맞는 것: 조건을 만족 + 중복참여 가능
    //   - 조건이 맞지 않는 것 : 조건 불충분 or (조건을 만족하지만 중복참여 불가)
    //3. 조건이 맞는 것에 있는 서브마를 불러올 에셋번들을 그룹별로 정리하고 에셋번들을 불러들임.
    //   - 같은 그룹: 현재 파일명으로는 icon_mand_group1.unity3d, icon_mand_group2.unity3d, icon_mand_group3.unity3d 
    //--------------------------------------------------------------------------

    private void MyListInitialisedHandler()
    {
		
		// New lists on each initialisation so rows from an earlier area do not carry over into the
		// met/unmet split.
		sort_DB = new List<Dictionary<string, string>>();
		set_trueDB = new List<Dictionary<string, string>>();
		set_falseDB = new List<Dictionary<string, string>>();
		
	    get_list = OwlDataAssetManager.Instance.FindData("db_tamhum_list", "area_id", area_id);
        Label_AreaTitle.Text = OwlDataAssetManager.Instance.GetDataById("db_tamhum_map", "area_name", area_id);

        // Removal is deferred because the loop reads rows by key i from 0 to Count-1, and removing
        // inside it would shrink Count and skip the last keys.
        List<int> remove_list = new List<int>();
        for (int i = 0; i < get_list.Count; i++)
		{
            int tamhum_id = get_list[i]["id"].ToInt();

            // In the exploration area a row stays only if the event manager enables it; elsewhere
            // only rows with limit "0" are checked, and rows with any other limit pass untouched.
            if (area_id.ToInt() == msystem.AREA_ID_EXPLORATION)
            {
                if (UnDisposableObjectsManager.m_EventManager.IsItEnabledExploration(tamhum_id))
                {
                }
                else
                {
                    remove_list.Add(i);
                }
            }
            else if (get_list[i]["limit"] == "0")
            { 
                // A limit-"0" row drops out once this count is positive, e.g. count 1 removes it
                // and count 0 keeps it.
                int count = msystem.LoadTamhumData(tamhum_id);

				if (count > 0)
				{
                    remove_list.Add(i);
				}
            }
        }        

        for (int i = 0; i < remove_list.Count; i++)
        {
            get_list.Remove(remove_list[i]);
        }

        // Each surviving row gets a JoGun value of "true" or "false"; SlotUpdateHandler colours
        // and labels the slot from it and hands it to Tamhum_Slot.
        foreach (KeyValuePair<int, Dictionary<string, string>> doc in get_list)
        {
            if (msystem.CheckJoGun(doc.Value))
            {
                doc.Value.Add("JoGun", "true");
                set_trueDB.Add(doc.Value);
            }
            else
            {
                ///키가 안 되는 탐험이라면, 탐험지 ui에 포함하지 않아.
                if ( area_id.ToInt() == msystem.AREA_ID_EXPLORATION )
                {
                    // In the exploration area unmet rows are dropped entirely, so set_falseDB
                    // stays empty there and sort_DB holds only met rows.
                    continue;
                }

                doc.Value.Add("JoGun", "false");
                set_falseDB.Add(doc.Value);
            }
        }

        for (int i = 0; i < set_trueDB.Count; i++)
        {
            // set_trueDB is copied into sort_DB before any unmet row, so sort_DB[i] is
            // set_trueDB[i] within this loop.
            sort_DB.Add(set_trueDB[i]);

            string tmp = null;
            // Avatar rows take their icon from the user's current avatar. Icon type "2" uses the
            // mix bundle and gets no go_mand_group key. Any other type records its group, which is
            // what SlotUpdateHandler later looks up.
            if (sort_DB[i]["go_mand_id"] == "avata")
            {
                Dictionary<string, string> doc = OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", Memory.Instance.user_avataid)[0];

               if (doc["m_type"] == "2")
                { //믹스
                    tmp = "mix";
                    // 해당 그룹 목록에 추가
                    load_mix_check = true;
                }
                else
                {
                    // 서브마
                    tmp = msystem.GetMandrakeData(doc[ "m_type" ], doc[ "m_id" ])["group"];
                    // 해당 그룹 목록에 추가
                    sort_DB[i].Add("go_mand_group", tmp);
                }
            }
            else
            {
                // Non-avatar rows look up the mandrake by go_mand_id with type "0" to find its
                // icon group.
                tmp = msystem.GetMandrakeData("0", sort_DB[i]["go_mand_id"])["group"];
                //해당 그룹 목록에 추가
                sort_DB[i].Add("go_mand_group", tmp);
            }

            // Only distinct non-mix groups are queued, so a bundle loads once even when rows share
            // a group; groups "1", "2", "1" give the list ["1", "2"] and a count of 2.
            if (tmp != "mix" && !LoadMandGroupList.Contains(tmp))
            {
                LoadMandGroupList.Add(tmp);
            }
        }
        
        //불러올 서브마 에셋번들 그룹 개수
        load_group_count = LoadMandGroupList.Count;

        for (int i = 0; i < set_falseDB.Count; i++)
        {
            // Unmet rows go after met ones; with 3 met and 2 unmet, sort_DB indices 0 to 2 are met
            // and 3 to 4 are unmet.
            sort_DB.Add(set_falseDB[i]);
        }

        //-----------------------------------------------
        Label_AreaCount.Text = string.Format(msystem.TextLoad( 221 ), set_trueDB.Count, sort_DB.Count);

        // Starts the callback chain that loads every icon bundle before the list is filled.
        LoadMandrakeIconGroup();

    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    void LoadMandrakeIconGroup()
    {
        // Runs at every step of the chain; Unload(true) also destroys objects already loaded from
        // that bundle.
        if (Memory.Instance.get_AssetBundle_IconPotInfo != null)
            Memory.Instance.get_AssetBundle_IconPotInfo.Unload(true);

        // Each LoadMandrakeIcon callback advances the index and returns here. With a count of 2 it
        // loads group[0], then group[1], then reaches the index 2 check and moves on to
        // CheckLoadMixIcon.
        if (load_group_index < load_group_count && LoadMandGroupList.Count > 0)
        {
            // The loader hands the loaded bundle to LoadMandrakeIcon.
            GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_mand_group" + LoadMandGroupList[load_group_index] + ".unity3d", LoadMandrakeIcon);
        }
        else
        {
            CheckLoadMixIcon();
        }
    }
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    void LoadMandrakeIcon(AssetBundle tmp_AssetBundle)
    {
        // load_group_index has not been advanced yet, so it still names the group whose bundle was
        // just requested.
        object tmp = tmp_AssetBundle.Load("atlas_icon_mand_group" + LoadMandGroupList[load_group_index], typeof(tk2dSpriteCollectionData));
        tk2dSpriteCollectionData tmp_tk2d_icon_mand_group = tmp as tk2dSpriteCollectionData;
        LoadMandGroupCol.Add(LoadMandGroupList[load_group_index], tmp_tk2d_icon_mand_group);

        List<object> tmp_atlas = new List<object>();
        List<object> tmp_material = new List<object>();

        // Loads one texture and one material per texture slot of the collection ("atlas0", "atlas0
        // material", ...), so they stay available after the bundle is released.
        for (int i = 0; i < tmp_tk2d_icon_mand_group.textures.Length; i++)
        {
            tmp_atlas.Add(tmp_AssetBundle.Load("atlas" + i));
            tmp_material.Add(tmp_AssetBundle.Load("atlas" + i + " material"));
        }

        LoadMandGroupAtlas.Add(tmp_atlas);
        LoadMandGroupMaterial.Add(tmp_material);
        // Unload(false) frees the bundle but keeps the loaded collection and textures usable by
        // sprites.
        tmp_AssetBundle.Unload(false);
        // Advancing before recursing is what ends the chain; without it the same group would be
        // requested again and again.
        load_group_index++;

        LoadMandrakeIconGroup();
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    void CheckLoadMixIcon()
    {
        if (Memory.Instance.get_AssetBundle_MixIcon != null)
            Memory.Instance.get_AssetBundle_MixIcon.Unload(true);
        // load_mix_check is set during row sorting when a met avatar row uses a mix icon;
        // otherwise the list fills without loading the mix bundle.
        if (load_mix_check)
        {
            GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_mix.unity3d", GetAssetBundleIconMix);
        }
        else
        {
            SetListDB();
        }
    }
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    void GetAssetBundleIconMix(AssetBundle tmp_AssetBundle)
    {
        object tmp = tmp_AssetBundle.Load("atlas_icon_mix", typeof(tk2dSpriteCollectionData));
        // SlotUpdateHandler uses this collection for met avatar rows whose icon type is "2".
        LoadMixIconCol = tmp as tk2dSpriteCollectionData;

        List<object> tmp_atlas = new List<object>();
        List<object> tmp_material = new List<object>();

        for (int i = 0; i < LoadMixIconCol.textures.Length; i++)
        {
            tmp_atlas.Add(tmp_AssetBundle.Load("atlas" + i));
            tmp_material.Add(tmp_AssetBundle.Load("atlas" + i + " material"));
        }

        // Unload(false) keeps LoadMixIconCol and its textures alive after the bundle is released.
        tmp_AssetBundle.Unload(false);

        // Both branches of CheckLoadMixIcon end in SetListDB, so the list fills exactly once per
        // load chain.
        SetListDB();
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //DB정리가 끝나면 불러온다.
    //--------------------------------------------------------------------------
    void SetListDB()
    {
        // Closes the overlay opened by ShowWindow.
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

        ///진행가능한 이벤트 개수로 탐험지가 정렬된다.
        if ( area_id.ToInt() == msystem.AREA_ID_EXPLORATION )
        {
            // Either branch yields sort_DB.Count. In the exploration area only met rows are kept;
            // elsewhere every remaining row is in one of the two sets. This keeps
            // SlotUpdateHandler's indexes in range.
            ListController.Capacity = set_trueDB.Count;
        }
        else
        {
            ListController.Capacity = get_list.Count;
        }
        
        ListController.RefreshListItems();


        // 위의 if문의 Refresh가 끝난 후 아래 for문을 실행해야하기 때문에 꼭 사이에 있어야 함
        for (int i = 0; i < ListController.Capacity; i++ )
        {
            // Only items currently visible are filled here; the rest are filled through
            // OnListItemUpdated as they scroll into view.
            if (ListController.IsListItemVisible(i))
            {
                SlotUpdateHandler(ListController.GetListItemAt(i), i);
            }
        }

        // The window is shown only after the visible slots have their data.
        GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
    }
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    void SlotUpdateHandler(GameObject obj_list,
                           int i)
    {
        // i is the list position and indexes sort_DB directly; Tamhum_Slot receives the JoGun
        // string and the row id.
        obj_list.GetComponent<Tamhum_Slot>().list_check = sort_DB[i]["JoGun"];
        obj_list.GetComponent<Tamhum_Slot>().list_id = sort_DB[i]["id"];

        obj_list.transform.FindChild("Label_title").GetComponent<SysFontText>().Text = sort_DB[i]["name"];
        // The data stores line breaks as the literal text "/n", which is turned into a real
        // newline here.
        obj_list.transform.FindChild("Label_reward").GetComponent<SysFontText>().Text = sort_DB[i]["reward_text"].Replace("/n", Environment.NewLine);

        if (sort_DB[i]["go_mand_id"] == "avata")
        {
            // Avatar rows show the user's URL-unescaped nickname in text 267; other rows show the
            // mandrake's title and name.
            obj_list.transform.FindChild("Label_text").GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(267), WWW.UnEscapeURL(Memory.Instance.user_nick));
        }
        else
        {
            Dictionary<string, string> mand_info = msystem.GetMandrakeData("0", sort_DB[i]["go_mand_id"]);
            string text = string.Format("{0} {1}", mand_info["character_title"], mand_info["character_name"]);
            obj_list.transform.FindChild("Label_text").GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(267), text);
        }

        tk2dBaseSprite tmp_TK2DBaseSprite = obj_list.transform.FindChild("Sprite_Mandrake").GetComponent<tk2dBaseSprite>();
        GameObject Btn_start = obj_list.transform.FindChild("Button_Start").gameObject;
        // Met rows show the mandrake icon from the loaded bundles; unmet rows use the
        // "mandrake_lock" sprite from a collection already held in Memory, so they need no bundle.
        if (sort_DB[i]["JoGun"] == "true")
        { //조건에 맞을 때
            if (sort_DB[i]["go_mand_id"] == "avata")
            {
                Dictionary<string, string> doc = OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", Memory.Instance.user_avataid)[0];

                if (doc["m_type"] == "2")
                { //믹스
                    tmp_TK2DBaseSprite.SetSprite(LoadMixIconCol, msystem.LoadMandrakeSpriteName(doc[ "m_type" ].ToInt(), doc[ "m_id" ].ToInt()));
                }
                else
                { //서브마
                    // Non-mix avatar rows use the group key recorded during sorting.
                    tmp_TK2DBaseSprite.SetSprite(LoadMandGroupCol[sort_DB[i]["go_mand_group"]], msystem.LoadMandrakeSpriteName(doc["m_type"].ToInt(), doc["m_id"].ToInt()));
                }
            }
            else
            {
                tmp_TK2DBaseSprite.SetSprite(LoadMandGroupCol[sort_DB[i]["go_mand_group"]], msystem.LoadMandrakeSpriteName( 0, sort_DB[ i ][ "go_mand_id" ].ToInt() ) );
            }

            Btn_start.transform.FindChild("Label").GetComponent<SysFontText>().Text = msystem.TextLoad(219); //탐험하러 가기
            // Met rows get pink frame and background colours; unmet rows get grey ones.
            obj_list.transform.FindChild("Condition_Frame").GetComponent<tk2dBaseSprite>().color = msystem.SetColor(231, 144, 156);
            obj_list.transform.FindChild("Sprite_BG").GetComponent<tk2dBaseSprite>().color = msystem.SetColor(255, 214, 221);
        }
        else
        { //조건이 맞지 않을 때
            tmp_TK2DBaseSprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, "mandrake_lock");

            Btn_start.transform.FindChild("Label").GetComponent<SysFontText>().Text = msystem.TextLoad(220); //탐험 조건 확인하기
            obj_list.transform.FindChild("Condition_Frame").GetComponent<tk2dBaseSprite>().color = msystem.SetColor(144, 144, 144);
            obj_list.transform.FindChild("Sprite_BG").GetComponent<tk2dBaseSprite>().color = msystem.SetColor(201, 201, 201);
        }

        GameObject Condition_Frame = obj_list.transform.FindChild("Condition_Frame").gameObject;

        tk2dBaseSprite Sprite_start_price_type = Condition_Frame.transform.FindChild("Icon_price").GetComponent<tk2dBaseSprite>();
        // The price type selects the currency icon shown next to the price.
        Sprite_start_price_type.SetSprite(msystem.GetIconFromPriceType(sort_DB[i]["start_price_type"]));

        Condition_Frame.transform.FindChild("Label_price").GetComponent<tk2dTextMesh>().text = sort_DB[i]["start_price"];
        Condition_Frame.transform.FindChild("Label_friend").GetComponent<tk2dTextMesh>().text = sort_DB[i]["friend"];

        tk2dBaseSprite tmp_TK2DBaseSprite_time = Condition_Frame.transform.FindChild("Icon_time").GetComponent<tk2dBaseSprite>();
        // time is in minutes. Values above 60 show hours rounded up, e.g. 61 or 90 both show 2
        // with the hour icon; values of 60 or less show minutes.
        if (sort_DB[i]["time"].ToInt() > 60)
        {
            // Dividing by 60f keeps the fraction so CeilToInt can round up; integer division would
            // truncate 90/60 to 1.
            int tmp_h = Mathf.CeilToInt(sort_DB[i]["time"].ToInt() / 60f);
            Condition_Frame.transform.FindChild("Label_time").GetComponent<tk2dTextMesh>().text = tmp_h.ToString();
            tmp_TK2DBaseSprite_time.SetSprite("UI_time_h");
        }
        else
        {
            Condition_Frame.transform.FindChild("Label_time").GetComponent<tk2dTextMesh>().text = sort_DB[i]["time"];
            tmp_TK2DBaseSprite_time.SetSprite("UI_time_m");
        }
    }


    /// <summary>
    /// Failure callback for the start request, also used by TamhumStartResult on a non-success
    /// result; its arguments are not read.
    /// </summary>
    void Fail_Connect(int result,
                      string message)
    {
        GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
    }
    
    /// <summary>
    /// SelectFriendToTripTogether names this method as the callback; an empty selection falls back
    /// to starting without friends.
    /// </summary>
    void SetFriendList(List<Dictionary<string, string>> GetList)
    {
        if (GetList.Count == 0)
        {
            this.StartExploreNoneFriend();
        }
        else
        {
            this.StartExplore(GetList);
        }
    }

    void TamhumStartResult(RequestStartExploreResult result)
    {
        ///이벤트가 있는 탐험지는 이벤트 리스트에서 제거할 수 있어야 한다.
        ///( 떠난 탐험지는 더 이상 안 떠올랐으면 해 )
        if (result.result == (int)GlobalConsts.ErrorNumber.Success)
        {
            //푸시처리
            if (Load.LoadBool("SET_PUSH") && push_time > 0)
            {
                Memory.Instance.Push_ID = EtceteraAndroid.scheduleNotification(push_time, msystem.TextLoad(294), msystem.TextLoad(295), msystem.TextLoad(294), "tamhum_time", -1);
                Storage.Save("PUSHID", Memory.Instance.Push_ID);
            }

            // Removes the explore event the server reports for this start.
            UnDisposableObjectsManager.m_EventManager.RemoveEvent(EventManager.TYPE.Explore, result.event_key);

            GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
            // Money and stars are deducted using the amounts the server returns, then the top bar
            // is redrawn.
            msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.use_money, false);
            msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.use_star, false);
            GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);

            //"탐험을 떠났습니다. 보상을 기대해 주세요!"
            GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(235), msystem.TextLoad(3), 0, string.Empty);
            // Refreshes the main exploration window before this one closes.
            GameObject.Find("Tamhum_Main(Clone)").GetComponent<Tamhum_Main>().ShowWindow();

            this.CloseWin();
        }
        else
        {
            // Any non-success result takes the failure path with fixed arguments that Fail_Connect
            // ignores.
            this.Fail_Connect(00, "error");
        }
    }
    
    //--------------------------------------------------------------------------
    //게이트홀.jpg
    //--------------------------------------------------------------------------
    public void StartTamhum(Dictionary<string, string> getDB)
	{
        // Stores the row for the helper methods below, so it must be set before they run.
        m_db_SelectedExploringSlot = getDB;
        select_tamhum_id = getDB["id"];


        // The group is worked out before the checks because friend selection needs it.
        string get_group_id = this.GetGroupID();

        // Too little currency leads to the shop; a row that allows friends opens friend selection;
        // otherwise the request is sent alone.
        if ( this.HaveIProperCondition() )
        {
            if ( this.CanIExploreWithMyFriends() )
            {
                SelectFriendToTripTogether( get_group_id );
            }
            else
            {
                StartExploreNoneFriend();
            }
        }
        else
        {
            GoToShopFirst();
        }
	}



    //친구 없이 출발.jpg
    void StartExploreNoneFriend()
    {
        // The overlay stays up until TamhumStartResult or Fail_Connect closes it.
        GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

        // The row is fetched again by select_tamhum_id, and [0] takes the first match.
        Dictionary<int, Dictionary<string, string>> doc_01 = OwlDataAssetManager.Instance.FindData("db_tamhum_list", "id", this.select_tamhum_id);

        string url = Memory.Instance.serverUrl + "/ajax_StartExplore.aspx";
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("user_key", Memory.Instance.userkey);
        param.Add("uuid", Memory.Instance.uuid);                        //퀘스트 UUID key값

        param.Add("explore_id", doc_01[0]["id"]);                       //탐험지 번호
        // Price type "1" pays in money and any other type in stars; type 2 with price 5 sends
        // use_money 0 and use_star 5.
        if (doc_01[0]["start_price_type"] == "1")
        {
            param.Add("use_money", doc_01[0]["start_price"]);           //사용 머니
            param.Add("use_star", "0");                                 //사용 별
        }
        else
        {
            param.Add("use_money", "0");                                //사용 머니
            param.Add("use_star", doc_01[0]["start_price"]);            //사용 별
        }
        DebuggingUtility.Log(doc_01[0]["limit"]);
        // The row's limit value is sent unchanged as is_unlimited_type.
        param.Add("is_unlimited_type", doc_01[0]["limit"]);             //알에서 얻는 이벤트 여부, 기본 탐험 여부
       
        //보상이 없을경우
        if (doc_01[0]["reward_type"] == "-")
        {
            // A reward type of "-" sends zeros for type, id and count.
            param.Add("reward_item_type", "0");                         //보상 아이템 타입
            param.Add("reward_item_id", "0");                           //보상 아이템 번호
            param.Add("reward_item_count", "0");                        //보상 아이템 개수
        }
        else
        {
            param.Add("reward_item_type", doc_01[0]["reward_type"]);    //보상 아이템 타입
            param.Add("reward_item_id", doc_01[0]["reward_id"]);        //보상 아이템 번호
            param.Add("reward_item_count", doc_01[0]["reward_count"]);  //보상 아이템 개수
        }

        // The avatar's time bonus is subtracted from the row's minutes and clamped at 0; time 30
        // with bonus 10 gives 20 minutes, 1200 seconds; a bonus of 40 gives 0.
        int tmp_delta_time = doc_01[0]["time"].ToInt() - msystem.GetMyAvataTime();
        if (tmp_delta_time < 0)
        {
            tmp_delta_time = 0;
        }
        // The same seconds value is kept for the notification in TamhumStartResult.
        push_time = tmp_delta_time * 60;

        param.Add("explore_deltatime_second", ( tmp_delta_time * 60).ToString() );      //걸리는 시간

        //친구없이 탐험
        for (int i = 1; i <= 4; i++)
        {
            // All four friend slots and the none_friend pair are sent as "0".
            param.Add(string.Format("user_key_friend_{0}", i), "0");
            param.Add(string.Format("user_avata_friend_{0}", i), "0");
        }
        param.Add("user_key_none_friend", "0");
        param.Add("user_avata_none_friend", "0");

        DebuggingUtility.Log( select_tamhum_id.ToString() );
        
        //이벤트 키 추가 // 게이트홀 열기. 
        if( UnDisposableObjectsManager.m_EventManager.IsItEnabledExploration( select_tamhum_id.ToInt() ) )
        {
            // The event key is sent only when the event manager enables this exploration;
            // otherwise "0" is sent.
            param.Add("event_key", UnDisposableObjectsManager.m_EventManager.GetEventKey_Explore( select_tamhum_id.ToInt() ).ToString( ));
        }
        else
        {
            param.Add("event_key", "0");    //이벤트 없음.
        }

        ///탐험시작날림
        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<RequestStartExploreResult>(url,
                                                                                           param,
                                                                                           this.TamhumStartResult,
                                                                                           this.Fail_Connect);
    }


    //친구 목록
    //친구와 함께 탐험떠나기.jpg
    void StartExplore(List<Dictionary<string, string>> GetList)
    {
	    // Builds the same request as StartExploreNoneFriend, except for the friend fields and the
	    // time reduction.
	    GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
	
	    Dictionary<int, Dictionary<string, string> > doc_01 = OwlDataAssetManager.Instance.FindData("db_tamhum_list", "id", this.select_tamhum_id);
	
	    string url = Memory.Instance.serverUrl + "/ajax_StartExplore.aspx";
	    Dictionary<string, string> param = new Dictionary<string, string>();
	    param.Add("user_key", Memory.Instance.userkey);
	    param.Add("uuid", Memory.Instance.uuid);                        //퀘스트 UUID key값
	
	    param.Add("explore_id", doc_01[0]["id"]);                       //탐험지 번호
	    if (doc_01[0]["start_price_type"] == "1")
	    {
	        param.Add("use_money", doc_01[0]["start_price"]);           //사용 머니
	        param.Add("use_star", "0");                                 //사용 별
	    }
	    else
	    {
	        param.Add("use_money", "0");                                //사용 머니
	        param.Add("use_star", doc_01[0]["start_price"]);            //사용 별
	    }
	    param.Add("is_unlimited_type", doc_01[0]["limit"]);             //알에서 얻는 이벤트
	
        // friend_list always ends up with exactly four entries; entries of GetList beyond the
        // fourth are ignored.
        List<Dictionary<string, string>> friend_list = new List<Dictionary<string, string>>();
    
        string none_key = "0";
        string none_avata = "0";
        int tmp_time = msystem.GetMyAvataTime();
    
        for (int i = 0; i < 4; i++)
        {
            Dictionary<string, string> tmpDB = new Dictionary<string, string>();
            tmpDB.Add("friend_key", "0");
            tmpDB.Add("avata_id", "0");
            tmpDB.Add("reduce_time", "0");
            tmpDB.Add("choochun", "0");
    
            if (i < GetList.Count)
            {
                // An entry with choochun "1" fills the none_friend pair and adds its reduce_time
                // here. Its slot is then filled with a zeroed entry, so its key is not repeated
                // and its time is not counted twice.
                if (GetList[i]["choochun"] == "1")
                {
                    none_key = GetList[i]["friend_key"];
                    none_avata = GetList[i]["avata_id"];
    
                    tmp_time += GetList[i]["reduce_time"].ToInt();
    
                    friend_list.Add(tmpDB);
                }
                else
                {
                    friend_list.Add(GetList[i]);
                }
            }
            else
            {
                friend_list.Add(tmpDB);
            }
        }
    
        param.Add("user_key_none_friend", none_key);
        param.Add("user_avata_none_friend", none_avata);

        // Every slot's reduce_time is added; zeroed entries add 0.
        for (int i = 0; i < friend_list.Count; i++)
        {
            tmp_time += friend_list[i]["reduce_time"].ToInt();

            param.Add(string.Format("user_key_friend_{0}", i+1), friend_list[i]["friend_key"]);
            param.Add(string.Format("user_avata_friend_{0}", i+1), friend_list[i]["avata_id"]);
        }
    
        // Avatar bonus 10, a choochun entry of 5 and two friends of 3 give 21; a row time of 30
        // leaves 9 minutes, sent as 540 seconds.
        int tmp_delta_time = doc_01[0]["time"].ToInt() - tmp_time;
        if (tmp_delta_time < 0)
        {
            tmp_delta_time = 0;
        }
        // Kept for the notification scheduled in TamhumStartResult.
        push_time = tmp_delta_time * 60;

        param.Add("explore_deltatime_second", (tmp_delta_time * 60).ToString());

        //보상이 없을경우
        if (doc_01[0]["reward_type"] == "-")
	    {
	        param.Add("reward_item_type", "0");                         //보상 아이템 타입
	        param.Add("reward_item_id", "0");                           //보상 아이템 번호
	        param.Add("reward_item_count", "0");                        //보상 아이템 개수
	    }
	    else
	    {
	        param.Add("reward_item_type", doc_01[0]["reward_type"]);    //보상 아이템 타입
	        param.Add("reward_item_id", doc_01[0]["reward_id"]);        //보상 아이템 번호
	        param.Add("reward_item_count", doc_01[0]["reward_count"]);  //보상 아이템 개수
	    }

	
	    DebuggingUtility.Log( select_tamhum_id.ToString() );
	    
	    //이벤트 키 추가 // 게이트홀 열기. 
	    if( UnDisposableObjectsManager.m_EventManager.IsItEnabledExploration( select_tamhum_id.ToInt() ) )
	    {
	        // Same event-key rule as the no-friend request.
	        param.Add("event_key", UnDisposableObjectsManager.m_EventManager.GetEventKey_Explore( select_tamhum_id.ToInt() ).ToString( ));
	    }
	    else
	    {
	        param.Add("event_key", "0");    //이벤트 없음.
	    }

        ///탐험시작날림
        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<RequestStartExploreResult>(url,
                                                                                           param,
                                                                                           this.TamhumStartResult,
                                                                                           this.Fail_Connect);
	}


    string GetGroupID()
    {
        if (m_db_SelectedExploringSlot["go_mand_id"] == "avata")
        { ///아바타를 박제하러 가는 경우는 하드코딩이다.
            // Avatar rows always use group "0".
            return "0";
        }
        else
        {
            //서브마

            ///내 서브마의 그룹을 찾는다.
            return msystem.GetMandrakeData("0", m_db_SelectedExploringSlot["go_mand_id"])["group"];
        }
    }
    ///가진 재화로 박제를 시도해볼 수 있는지 닝겐에게 물어야 한댕.
    bool HaveIProperCondition()
    {
        //start_price_type: 1:노기스, 2:별조각
        //start_price: 박제를 하기위해 지급해야하는 재화의 수량

        int idx = m_db_SelectedExploringSlot["start_price_type"].ToInt();
        // start_price_type is used directly as an index into the LoadUserData array; type 1
        // compares user_data[1] with the price.
        int count = m_db_SelectedExploringSlot["start_price"].ToInt();
        
        int[] user_data = msystem.LoadUserData();
        
        // An amount equal to the price counts as enough.
        if (user_data[idx] >= count)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    bool CanIExploreWithMyFriends()
    {
        // A friend value of "-" or "0" means the row takes no friends.
        if (m_db_SelectedExploringSlot["friend"] == "-" ||
           m_db_SelectedExploringSlot["friend"] == "0")
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    //탐험 하려는  탐험지중의 박제다. 그룹으로 참여해야한다.
    void SelectFriendToTripTogether( string get_group_id )
    {
        // Passes the group, row id, time, this object, the friend count, 1 and the name of
        // SetFriendList, the method on this object that takes the chosen friends.
        GameObject.Find("mainControl").GetComponent<Main_Control>().SelectFriend(get_group_id
                                                                ,   m_db_SelectedExploringSlot["id"]
                                                                ,   m_db_SelectedExploringSlot["time"]
                                                                ,   this.gameObject
                                                                ,   m_db_SelectedExploringSlot["friend"].ToInt()
                                                                ,   1
                                                                ,   "SetFriendList");
    }

    void GoToShopFirst()
    {
        // The message text id is price type + 30, e.g. type 2 uses text 32; the price type is also
        // passed to GoShop.
        GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(m_db_SelectedExploringSlot["start_price_type"].ToInt() + 30),
                                                             msystem.TextLoad(3), m_db_SelectedExploringSlot["start_price_type"].ToInt());
    }
}
