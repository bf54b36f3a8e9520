/*
 * Shows a window for planting a seed that came by mail into one of four pots. ShowWindow stores
 * the seed id and mail details and sets the title. Start then shows one arrow per pot (1–4) whose
 * cooltime start has passed, or a message if no pot qualifies. An arrow click records the pot in
 * setPotID and either plants at once or asks for confirmation, whose OK handler plants.
 * PlantWithMail sends the pot, seed and mail fields to the server; on OK it saves the returned
 * cooltime, refreshes the UI and destroys the window, and on failure it alerts and may resync
 * cooltimes.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex;
using Syderex.CodeExtensions;
using Veltalor.Networks;
using OwlDataAssetComponent;
using Veltalor.CommunicationBetweenClientAndServer;

using System.Security.Cryptography;
using UnityEngine.UI;
using System;
using Veltalor;


public class Garden_Select_Pot : MonoBehaviour
{
    /// <summary>
    /// Serializable so the fields can be assigned in the Inspector; ArrowButtons[0..3] belong to
    /// pots 1..4, so the array needs at least four entries.
    /// </summary>
    [System.Serializable]
    public class UILinker
    {
        public SysFontText TitleText;

        public GameObject[]	ArrowButtons;
    }

    /// <summary>
    /// Identifies the mail entry being used up; PlantWithMail sends all four fields to the server,
    /// so TargetMailInfo must be non-null by then.
    /// </summary>
    public class MailInfo
    {
        public int	MailKey;
        public int	MailItemType;
        public int	MailItemID;
        public int	MailItemCount;
    }

    public UILinker		UI;

    /// <summary>
    /// Holds the pot chosen by the last arrow click, because the Confirm callback calls
    /// OnOkContinueToPlant by name with no arguments.
    /// </summary>
    private	int		setPotID;

    protected static readonly string kPlantWithMailPage = "ajax_ChangeCoolTimeForIllustFromMail.aspx";

    public	HttpRequester				Http { get { return gameObject.GetComponent<HttpRequester>(); } }

    public	int							SeedID { get; protected set; }
    public	MailInfo					TargetMailInfo { get; protected set; }


    // Use this for initialization
    void Start()
    {
        // 마지막 pot_id[4] 가 없으면 창이 있어도 보이지 않게 
        if (msystem.LoadCoolTime(Memory.Instance.pot_id[4]) == null)
        {
            UI.ArrowButtons[3].SetActive(false);
        }

        
        // Counts pots whose cooltime start has already passed; each such pot gets a visible arrow.
        int NumberOfCanSeedPlant = 0;

        // Pot n uses arrow n-1, so pot 4 uses ArrowButtons[3]; a pot with no cooltime record
        // returns false here and its arrow is hidden.
        if (checkPotExpired(1)) { UI.ArrowButtons[0].SetActive(true); NumberOfCanSeedPlant++; }
        else UI.ArrowButtons[0].SetActive(false);

        if (checkPotExpired(2)) { UI.ArrowButtons[1].SetActive(true); NumberOfCanSeedPlant++; }
        else UI.ArrowButtons[1].SetActive(false);

        if (checkPotExpired(3)) { UI.ArrowButtons[2].SetActive(true); NumberOfCanSeedPlant++; }
        else UI.ArrowButtons[2].SetActive(false);

        if (checkPotExpired(4)) { UI.ArrowButtons[3].SetActive(true); NumberOfCanSeedPlant++; }
        else UI.ArrowButtons[3].SetActive(false);
        

        if( NumberOfCanSeedPlant == 0 ) {
            // With no pot available, only a message is shown and the window stays open until
            // closed.
            Main_Control.GetInstance().MsgBox( msystem.TextLoad( 434 ), msystem.TextLoad( 3 ), 0, string.Empty );
        }
        else {
            sceneControl _sceneControler_cache = GameObject.Find("sceneControl").GetComponent<sceneControl>();

            // SeedID is read here, so ShowWindow must already have run, for example right after
            // instantiation in the same frame, before Unity calls Start.
            _sceneControler_cache.Open_NewFindItem("9", SeedID.ToString(), "1");
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowWindow(
        int seed_id
        , MailInfo mail_info )
    {
        SeedID = seed_id;
        TargetMailInfo = mail_info;

        
        // Takes the first matching row of db_seed_list, so the seed id must exist there or
        // indexing [0] fails.
        var _seedData_cache = OwlDataAssetManager.Instance.FindData( "db_seed_list", "id", seed_id.ToString() )[ 0 ];
        string _plantName = _seedData_cache[ "name" ];

        // Text 433 is a format string whose {0} receives the plant name.
        UI.TitleText.Text = string.Format( msystem.TextLoad( 433 ), _plantName );


        Main_Control.GetInstance().CloseLoading();
    }

    
    public void OnOkContinueToPlant()
    {
        PlantWithMail(setPotID);
    }

    /// <summary>
    /// Left empty, so cancelling leaves the window open and setPotID keeps its last value until the
    /// next arrow click.
    /// </summary>
    public void OnCancelContinueToPlant()
    {
    }

    public void OnCloseWindow()
    {
        UnityEngine.Object.Destroy( gameObject );
    }

    
    
    /// <summary>
    /// All four arrow handlers follow the same pattern and differ only in the pot number they
    /// store. If the pot's IsAllFlowerGrown is true, planting starts at once; otherwise Confirm
    /// shows text 424 and calls back on this GameObject by method name.
    /// </summary>
    public void OnClickArrow1()
    {
        Debug.Log("1");
        setPotID = 1;
        if (Garden_Pot.GetPot(setPotID).IsAllFlowerGrown)
        {
            OnOkContinueToPlant();
        }
        else
        {
            Main_Control.GetInstance().Confirm(msystem.TextLoad(424), msystem.TextLoad(30), gameObject, "OnOkContinueToPlant", "OnCancelContinueToPlant");
        }

    }		


    public void OnClickArrow2()
    {
        Debug.Log("2");
        setPotID = 2;
        if (Garden_Pot.GetPot(setPotID).IsAllFlowerGrown)
        {
            OnOkContinueToPlant();
        }
        else
        {
            Main_Control.GetInstance().Confirm(msystem.TextLoad(424), msystem.TextLoad(30), gameObject, "OnOkContinueToPlant", "OnCancelContinueToPlant");
        }

    }		



    public void OnClickArrow3()
    {
        Debug.Log("3");
        setPotID = 3;
        if (Garden_Pot.GetPot(setPotID).IsAllFlowerGrown)
        {
            OnOkContinueToPlant();
        }
        else
        {
            Main_Control.GetInstance().Confirm(msystem.TextLoad(424), msystem.TextLoad(30), gameObject, "OnOkContinueToPlant", "OnCancelContinueToPlant");
        }

    }		


    public void OnClickArrow4()
    {
        Debug.Log("4");
        setPotID = 4;
        if (Garden_Pot.GetPot(setPotID).IsAllFlowerGrown)
        {
            OnOkContinueToPlant();
        }
        else
        {
            Main_Control.GetInstance().Confirm(msystem.TextLoad(424), msystem.TextLoad(30), gameObject, "OnOkContinueToPlant", "OnCancelContinueToPlant");
        }

    }

	
    /// <summary>
    /// Returns true only when the pot has a cooltime record and field 2 of that record, parsed as a
    /// date, is earlier than local DateTime.Now. pot_id indexes Memory.Instance.pot_id directly
    /// with values 1–4, so that array needs at least five entries.
    /// </summary>
    bool checkPotExpired( int pot_id ){
        
        var coolTime = msystem.LoadCoolTime(Memory.Instance.pot_id[ pot_id ]);
        if ( coolTime == null )
        {
            return false;
        }
        // DateTime.Parse uses the current culture and throws if field 2 isn't a readable date.
        DateTime StartTime = DateTime.Parse( coolTime[2] );
        if ( StartTime < DateTime.Now )
        {
            return true;
        }
        else return false;
    }


    // Http 호출에 실패 했을 경우
    protected void Fail_Connect( int result, string message ){
		
        // result and message are not used; every failure path shows the same text 38 alert after
        // closing the loading indicator.
        GameObject.Find( "mainControl" ).GetComponent< Main_Control >().CloseLoading();
        GameObject.Find( "mainControl" ).GetComponent< Main_Control >().Alert( msystem.TextLoad( 38 ), msystem.TextLoad( 3 ), 0, string.Empty );
    }

    // 정상적으로 데이터를 받았을 경우
    protected void GetUserDataResult( GetCurrencyResult result) {
		
        // Slots 1, 2 and 8 of the saved user data array hold money, star and heart; the other
        // slots are written back unchanged.
        int[]		user_data = msystem.LoadUserData();
		
        user_data[ 1 ] = result.money;
        user_data[ 2 ] = result.star;
        user_data[ 8 ] = result.heart;
		
        msystem.SaveUserData( user_data );
		
        GameObject.Find( "main_top" ).GetComponent< Menu_Top >().ShowUserInfo();
        GameObject.Find( "mainControl" ).GetComponent< Main_Control >().CloseLoading();
        GameObject.Find( "mainControl" ).GetComponent< Main_Control >().Alert( msystem.TextLoad( 105 ), msystem.TextLoad( 3 ), 0, string.Empty );
    }


    // 현재 가지고 있는 골드와 별을 동기화 한다.
    protected void SyncDataNow(){
		
        // Sends only the user key and uuid; the reply arrives as GetCurrencyResult in
        // GetUserDataResult or goes to Fail_Connect.
        string sValue = Memory.Instance.serverUrl + "/ajax_GetCurrency.aspx";
		
        Dictionary< string, string > sendVal = new Dictionary< string, string >();
        sendVal.Add( "user_key", Memory.Instance.userkey );
        sendVal.Add( "uuid", Memory.Instance.uuid );
		
        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured< GetCurrencyResult >
        ( 
         sValue
         , sendVal
         , GetUserDataResult
         , Fail_Connect
         );
    }







    #region Generic Methods

    // __comment
    //	우편을 통해 씨앗을 바로 쓴다.
    protected void PlantWithMail(int	pot_id){
        // The trailing arguments are alternating name/value pairs. current_cooltime_item_id reads
        // field 5 of the pot's cooltime record, which exists for any pot whose arrow Start made
        // visible.
        Veltalor.NetworksUtility.QueryToServer< CoolTimeChangeForIllustFromMail >( kPlantWithMailPage
                                                                                     , result_packet =>
                                                                                     {
            // The packet's result code is cast to the enum so each server outcome can be handled
            // separately.
            CoolTimeChangeForIllustFromMail.Result	result = (CoolTimeChangeForIllustFromMail.Result) result_packet.result;

            Debug.Log( string.Format( "CoolTimeChangeForPotResult.{0}", result ) );

            if( result == CoolTimeChangeForIllustFromMail.Result.OK ){
                // 정상 처리 되면..
                // 쿨타임 결과는 로컬 디비에도 저장한다.
                msystem.SaveCoolTimeFromServer( result_packet.cooltime_id, result_packet.cooltime_interval.ToString(), result_packet.cooltime_interval.ToString(), result_packet.cooltime_item_id.ToString() );
                // UI도 갱신한다.
                GameObject.Find( "main_top" ).GetComponent< Menu_Top >().ShowUserInfo();
                GameObject.Find("sceneControl").GetComponent<sceneControl>().Show_PotInfo();
                GameObject.Find( "mainControl" ).GetComponent< Main_Control >().CloseLoading();

                // Item ids above 1000 carry the offset added when sending next_cooltime_item_id;
                // for example SeedID 5 is sent as 1005, and a returned 1005 is looked up as
                // item_id "5".
                if( result_packet.cooltime_item_id >  1000)
                {
                    Main_Control.GetInstance().MsgBox(string.Format(msystem.TextLoad(37), OwlDataAssetManager.Instance.FindData( "db_seed_list", "item_id", (result_packet.cooltime_item_id - 1000).ToString() )[ 0 ][ "name" ] ), msystem.TextLoad( 3 ), 0, string.Empty);
                }
                else
                {
                    Main_Control.GetInstance().MsgBox(string.Format(msystem.TextLoad(37), OwlDataAssetManager.Instance.FindData( "db_seed_list", "item_id", result_packet.cooltime_item_id.ToString() )[ 0 ][ "name" ] ), msystem.TextLoad( 3 ), 0, string.Empty);
                }
                // The window is destroyed only on success; every failure branch leaves it open.
                OnCloseWindow();
            }
            else if( result == CoolTimeChangeForIllustFromMail.Result.NotExistAccountFromUUID ) {
                Fail_Connect( (int) result, "error" );
            }
            else if (result == CoolTimeChangeForIllustFromMail.Result.NEED_SYNC_COOLTIME) {
                // NEED_SYNC_COOLTIME alerts and also reloads cooltime data through sceneControl,
                // so the local cooltime records can be updated before another try.
                Fail_Connect( (int) result, "error" );
                GameObject.Find("sceneControl").GetComponent<sceneControl>().SyncCooltimeData();
            }
            else {
                Fail_Connect( (int) result, "error" );
            }
            
        }
                                                                                     , ( result, message ) =>
                                                                                     {
            // The network-failure callback also resyncs cooltimes after alerting.
            Fail_Connect( (int) result, "error" );
            GameObject.Find( "sceneControl" ).GetComponent<sceneControl>().SyncCooltimeData();
        }
                                                                                     , "user_key"		, Memory.Instance.userkey
                                                                                     , "uuid"		, Memory.Instance.uuid
                                                                                     , "cooltime_id"	, Memory.Instance.pot_id[pot_id].ToString()
                                                                                     , "current_cooltime_item_id"	, msystem.LoadCoolTime(Memory.Instance.pot_id[pot_id])[5]
                                                                                     , "next_cooltime_item_id"	, ( SeedID + 1000 ).ToString()
                                                                                     , "mail_key"			, TargetMailInfo.MailKey.ToString()
                                                                                     , "mail_item_type"	, TargetMailInfo.MailItemType.ToString()
                                                                                     , "mail_item_id"		, TargetMailInfo.MailItemID.ToString()
                                                                                     , "mail_item_count"	, TargetMailInfo.MailItemCount.ToString()
                                                                                     , "cooltime_interval"	, ( OwlDataAssetManager.Instance.FindData( "db_seed_list", "id", SeedID.ToString() )[ 0 ][ "seed_cooltime" ].ToInt() * 60 ).ToString()
                                                                                     );
    }

    #endregion
}
