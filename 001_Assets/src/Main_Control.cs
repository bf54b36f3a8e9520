using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Main_Control : MonoBehaviour {

	//@ unity default
	#region Unity default

		// Update is called once per frame
		void Update () {
            // Only the "menu1" screen takes entries off the new-find stack, so finds pushed while
            // another menu is open wait until the player comes back to it.
            if (Memory.Instance.SetMenu == "menu1")
            {
                // At most one entry is popped per frame. Show_New_Info then blocks every later
                // entry until it is set back to false, so only one new-find window is open at a
                // time.
                if (CheckNewFind.Count > 0 && Show_New_Info == false)
                { 
                    // The entry must hold the keys "mand_type", "mand_id" and "info_type". It
                    // leaves the stack before the keys are read, so an entry missing one throws
                    // and is not retried.
                    Dictionary<string, int> dicObj = CheckNewFind.Pop();
                    GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
                    GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFind(dicObj["mand_type"], dicObj["mand_id"], dicObj["info_type"]);
                    Show_New_Info = true;
                }
            }
		}

	#endregion

	//@ Getter and Setter
	#region Getter and Setter

		public GameObject panel_alert;
		public GameObject panel_confirm;
		public GameObject panel_confirm_2;
		public GameObject panel_confirm_2btn;
		public GameObject panel_confirm_money;
		public GameObject panel_loading;
		public GameObject panel_serverstate;
		public GameObject panel_textwin;
		public GameObject panel_selectfriend;
		public GameObject panel_open_pot;
		public GameObject panel_notification;
		public GameObject panel_notification2;
		public GameObject panel_inputwin;
		public GameObject panel_game_exit;
		public GameObject panel_tutorial;
		public GameObject event_focus;
		public GameObject event_banner;
		public GameObject web_view;
        public GameObject sns_screenshot;
        public GameObject panel_mandrakeInfo;
	
		private GameObject set_alert;
		private GameObject set_loading;
		private GameObject set_serverstate;
		private GameObject set_eventfocus;
		private GameObject confirm_win;
		private GameObject set_textwin;

		private string eventBannerGameObjectName;
        private string snsScreenShotGameObjectName;
		
		/// <summary>
		/// This is a stack, so the most recently pushed find is shown first.
		/// </summary>
		public System.Collections.Generic.Stack<System.Collections.Generic.Dictionary<string,int>> CheckNewFind = new System.Collections.Generic.Stack<System.Collections.Generic.Dictionary<string,int>>();

		public System.Collections.Generic.Stack<GameObject> OpenWindow = new System.Collections.Generic.Stack<GameObject>();

		/// <summary>
		/// New Information Show Flag ( form mystery search news ).
		/// </summary>
		public bool Show_New_Info;

		/// <summary>
		/// The lookup goes by scene object name on every call and returns null when no active
		/// object named "mainControl" exists, so callers get null outside scenes that have one.
		/// </summary>
		public static Main_Control GetInstance()
		{
			GameObject obj = GameObject.Find( "mainControl" );
			
			if( obj != null )
			{
				return obj.GetComponent<Main_Control>();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Tutorials the get end.
		/// </summary>
		/// <param name="tuto_id">Tuto identifier.</param>
		private void GetTutorialEnd( int tuto_id )
		{
			// The key carries the id, so tuto_id 3 stores 1 under "TUTO_ID_3".
			Storage.Save(string.Format("TUTO_ID_{0}",tuto_id),1);
		}
	#endregion

	//@ Method
	#region Method

		/// <summary>
		/// Shows the loading.
		/// </summary>
		public void ShowLoading()
		{
			// The null check keeps a single loading panel, so repeated calls before CloseLoading
			// create nothing new.
			if( set_loading == null )
			{
				set_loading = Instantiate( panel_loading , new Vector3( 0 , 0, -25 ), Quaternion.identity ) as GameObject;
			}
		}

		/// <summary>
		/// Closes the loading.
		/// </summary>
		public void CloseLoading()
		{
			if( set_loading != null )
			{
				Destroy( set_loading );
				// Destroy only takes effect at the end of the frame. Clearing the field here lets
				// a ShowLoading call in the same frame create a fresh panel.
				set_loading = null;
			}
		}

		/// <summary>
		/// Shows the event focus.
		/// </summary>
		/// <param name="a_parent">A parent.</param>
		/// <param name="gen_pos">Gen position.</param>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		/// <param name="z">The z coordinate.</param>
		public void ShowEventFocus( GameObject a_parent,Vector3 gen_pos , float x , float y , float z  )
		{//解放
			// Any earlier focus is removed first, so only one focus marker follows the newest
			// target.
			CloseEventFocus();
			
			// The offsets are added to gen_pos, so gen_pos (1, 2, 0) with x 0.5, y 0, z -1 spawns
			// at (1.5, 2, -1).
			set_eventfocus = Instantiate( event_focus , new Vector3( gen_pos.x + x , gen_pos.y + y , gen_pos.z + z ), Quaternion.identity ) as GameObject;
			// Setting the parent keeps the world position computed above. a_parent must not be
			// null.
			set_eventfocus.transform.parent = a_parent.transform;
			
		}

		/// <summary>
		/// Closes the event focus.
		/// </summary>
		public void CloseEventFocus()
		{
			if( set_eventfocus != null )
			{
				Destroy(set_eventfocus);
			}

		}

        /// <summary>
        /// Mandrakes the info.
        /// </summary>
        /// <param name="a_mand_id">A mand identifier.</param>
        public void MandrakeInfo(string a_mand_type, string a_mand_id, string a_info1 = null)
        {
            // UI_Layer_3 only ever points at the newest layer-3 window. An earlier one is not
            // destroyed when the field is overwritten.
            Memory.Instance.UI_Layer_3 = Instantiate(panel_mandrakeInfo, new Vector3(0, 0, -30), Quaternion.identity) as GameObject;
            Memory.Instance.UI_Layer_3.GetComponent<Friend_AvataInfo>().ShowWinByMandId(a_mand_type, a_mand_id, a_info1);
        }

		/// <summary>
		/// Notifi show. 
		/// </summary>
		/// <param name="caption">Caption.</param>
		public void Notifi( string caption , float up_pos = 0)
		{
			// The match is on Unity's default "(Clone)" instance name, so only notifications
			// spawned from a prefab and not renamed are replaced.
			if( GameObject.Find( "Notification_Win(Clone)" ) )
			{
				Destroy( GameObject.Find( "Notification_Win(Clone)" ).gameObject );
			}
		
			// It spawns at y 800 and the PlayMaker FSM gets its set_pos at y 440. Both use z =
			// -up_pos, so up_pos 5 puts it at z -5.
			GameObject obj = Instantiate(panel_notification, new Vector3(0, 800f, 0 - up_pos ), Quaternion.identity) as GameObject;
			obj.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmVector3("set_pos").Value = new Vector3(0, 440f, 0 - up_pos);
			obj.GetComponent<System_MiniAlert>().ShowWin( caption );
		}

		/// <summary>
		/// Notifi download show.
		/// </summary>
		/// <param name="caption">Caption.</param>
		public void Notifi_MSG( string caption , float up_pos = 0)
        {
            // up_pos is not read here, and earlier windows are not removed, so each call adds one
            // more.
            GameObject obj = Instantiate(panel_notification2, new Vector3(0, 200f, 0), Quaternion.identity) as GameObject;
            obj.GetComponent<System_MiniAlert>().ShowWin(caption);
		}

		/// <summary>
		/// Alert show.
		/// </summary>
		/// <param name="caption">Caption.</param>
		/// <param name="btn_str">Button string.</param>
		public void Alert( string caption , string btn_str , int type = 0 , string link_url = "" )
		{
			// The window is built only when MessageBoxBroker runs this action, so UI_Layer_3 may
			// still hold an older window when Alert returns.
			MessageBoxBroker.GetInstance().SetMessageBoxShow(()=>
			{
				Memory.Instance.UI_Layer_3 = Instantiate( panel_alert , new Vector3( 0 , 0, -30 ), Quaternion.identity ) as GameObject;
				Memory.Instance.UI_Layer_3.GetComponent<alertWin>().ShowWin( caption , btn_str , type , link_url );
			});
		}

		/// <summary>
		/// Message box show.
		/// </summary>
		/// <param name="caption">Caption.</param>
		/// <param name="btn_str">Button string.</param>
		public void MsgBox( string caption , string btn_str , int type = 0 , string link_url = "" )
		{
			MessageBoxBroker.GetInstance().SetMessageBoxShow(()=>
			{
				Memory.Instance.UI_Layer_3 = Instantiate( panel_alert , new Vector3( 0 , 0, -30 ), Quaternion.identity ) as GameObject;
				Memory.Instance.UI_Layer_3.GetComponent<alertWin>().ShowMsg( caption , btn_str , type , link_url );
			});
		}

		/// <summary>
		/// View message show.
		/// </summary>
		/// <param name="caption">Caption.</param>
		/// <param name="btn_str">Button string.</param>
		public void ViewMsg( string caption , string btn_str , int type = 0 , string link_url = "")
		{
			// Unlike Alert and MsgBox, this skips the broker and instantiates at once.
			Memory.Instance.UI_Layer_3 = Instantiate( panel_alert , new Vector3( 0 , 0, -30 ), Quaternion.identity ) as GameObject;
			Memory.Instance.UI_Layer_3.GetComponent<alertWin>().ShowText( caption , btn_str , type , link_url );
		}
		
		/// <summary>
		/// Text show.
		/// </summary>
		/// <param name="caption">Caption.</param>
		/// <param name="btn_str">Button string.</param>
		public void TextBox( string caption , string btn_str , int type = 0 , string link_url = "" )
		{
			// The panel_textwin prefab must carry an alertWin component, because the same ShowText
			// call is used as in ViewMsg.
			Memory.Instance.UI_Layer_3 = Instantiate( panel_textwin , new Vector3( 0 , 0, -30 ), Quaternion.identity ) as GameObject;
			Memory.Instance.UI_Layer_3.GetComponent<alertWin>().ShowText( caption , btn_str , type , link_url );
		}

		/// <summary>
		/// Inputs the window.
		/// </summary>
		/// <param name="title">Title.</param>
		/// <param name="caption">Caption.</param>
		/// <param name="btn_str">Button string.</param>
		/// <param name="send_obj">Caller (Send Message.) object</param>
		/// <param name="m_name_confirm">Caller method name.</param>
		/// <param name="m_name_cancel">Cancel method name.</param>
		/// <param name="up_pos">Up position.</param>
		public void InputWin( string title , string caption, string btn_str , GameObject send_obj , string m_name_confirm , string m_name_cancel , float up_pos = 0)
		{
			// A larger up_pos moves the window along negative z, so up_pos 10 gives z -40.
			Memory.Instance.UI_Layer_3 = Instantiate( panel_inputwin , new Vector3( 0 , 0, -30 - up_pos  ), Quaternion.identity ) as GameObject;
			Memory.Instance.UI_Layer_3.GetComponent<System_InputWindow>().ShowInputWin( title , caption , btn_str , send_obj , m_name_confirm , m_name_cancel );
		}

		/// <summary>
		/// Confirm the specified caption, btn_str, m_name_confirm, m_name_cancel, cancel and up_pos.
		/// </summary>
		/// <param name="caption">Caption.</param>
		/// <param name="btn_str">Button string.</param>
		/// <param name="send_obj">The caller object / Send message object.</param>
		/// <param name="m_name_confirm">Caller method name.</param>
		/// <param name="m_name_cancel">Cancel method name.</param>
		/// <param name="cancel">If set to <c>true</c> cancel button show.</param>
		/// <param name="up_pos">Up position.</param>
		public void Confirm( string caption , string btn_str , GameObject send_obj , string m_name_confirm , string m_name_cancel , bool cancel = true, float up_pos = 0 , object args = null )
		{
			// The callback method names travel as strings, so renaming a method on send_obj is not
			// caught at compile time.
			MessageBoxBroker.GetInstance().SetMessageBoxShow(()=>
			{
				Memory.Instance.UI_Layer_3 = Instantiate( panel_confirm , new Vector3(0 , 0, -30 - up_pos ), Quaternion.identity ) as GameObject;
				Memory.Instance.UI_Layer_3.GetComponent<System_Confirm>().ShowWin( caption , btn_str , send_obj ,  m_name_confirm , m_name_cancel , cancel , args );
			});
		}

		/// <summary>
		/// Confirm the specified caption, btn_str1, btn_str2, m_name_confirm1, m_name_confirm2, m_name_cancel and up_pos.
		/// </summary>
		/// <param name="caption">Caption.</param>
		/// <param name="btn_str1">Button string1.</param>
		/// <param name="btn_str2">Button string2.</param>
		/// <param name="send_obj">Send object.</param>
		/// <param name="m_name_confirm1">M name confirm1.</param>
		/// <param name="m_name_confirm2">M name confirm2.</param>
		/// <param name="m_name_cancel">M name cancel.</param>
		/// <param name="up_pos">Up position.</param>
		public void ConfirmTypeTwoBtn( string caption , string btn_str1, string btn_str2, GameObject send_obj , string m_name_confirm1 , string m_name_confirm2 , string m_name_cancel, float up_pos = 0)
		{
			MessageBoxBroker.GetInstance().SetMessageBoxShow(()=>
			{
				Memory.Instance.UI_Layer_3 = Instantiate( panel_confirm_2btn , new Vector3(0 , 0, -30 - up_pos ), Quaternion.identity ) as GameObject;
				Memory.Instance.UI_Layer_3.GetComponent<System_Confirm>().ShowWinTypeTowBtn( caption , btn_str1 , btn_str2, send_obj ,  m_name_confirm1 , m_name_confirm2 , m_name_cancel );
			});
		}

		/// <summary>
		/// Comps the confirm.
		/// </summary>
		/// <param name="caption">Caption.</param>
		/// <param name="btn_str">Button string.</param>
		/// <param name="send_obj">Send object.</param>
		/// <param name="m_name_confirm">M name confirm.</param>
		/// <param name="m_name_cancel">M name cancel.</param>
		public void CompConfirm( string caption , string btn_str , GameObject send_obj , string m_name_confirm , string m_name_cancel , float up_pos = 0 )
		{
			// Same prefab as Confirm, but this builds at once without the broker and passes null
			// args.
			Memory.Instance.UI_Layer_3 = Instantiate( panel_confirm , new Vector3(0 , 0, -30 - up_pos ), Quaternion.identity ) as GameObject;
			Memory.Instance.UI_Layer_3.GetComponent<System_Confirm>().ShowWin2( caption , btn_str , send_obj ,  m_name_confirm , m_name_cancel , null);
		}

		/// <summary>
		/// Confirms the money.
		/// </summary>
		/// <param name="price">Price.</param>
		/// <param name="caption">Caption.</param>
		/// <param name="btn_str">Button string.</param>
		/// <param name="send_obj">Send object.</param>
		/// <param name="m_name_confirm">M name confirm.</param>
		/// <param name="m_name_cancel">M name cancel.</param>
		public void ConfirmMoney( List<string> price , string caption , string btn_str , GameObject send_obj , string m_name_confirm , string m_name_cancel )
		{
			Memory.Instance.UI_Layer_3 = Instantiate( panel_confirm_money , new Vector3(0 , 0, -30 ), Quaternion.identity ) as GameObject;
			Memory.Instance.UI_Layer_3.GetComponent<System_Confirm>().ShowMoneyWin( price , caption , btn_str , send_obj ,  m_name_confirm , m_name_cancel );
		}

		/// <summary>
		/// Games the exit.
		/// </summary>
		/// <param name="caption">Caption.</param>
		/// <param name="btn_str1">Button string1.</param>
		/// <param name="btn_str2">Button string2.</param>
		/// <param name="send_obj">Send object.</param>
		/// <param name="m_name_confirm1">M name confirm1.</param>
		/// <param name="m_name_confirm2">M name confirm2.</param>
		/// <param name="m_name_cancel">M name cancel.</param>
		/// <param name="up_pos">Up position.</param>
		public void GameExit( string caption , string btn_str1 , string btn_str2  , GameObject send_obj , string m_name_confirm1 , string m_name_confirm2 , string m_name_cancel , float up_pos = 0 )
		{
			// This shares the two-button setup with ConfirmTypeTwoBtn but uses its own prefab and
			// is built at once, bypassing the broker.
			Memory.Instance.UI_Layer_3 = Instantiate( panel_game_exit , new Vector3(0 , 0, -30 - up_pos ), Quaternion.identity ) as GameObject;
			Memory.Instance.UI_Layer_3.GetComponent<System_Confirm>().ShowWinTypeTowBtn( caption , btn_str1 , btn_str2 , send_obj ,  m_name_confirm1 , m_name_confirm2 , m_name_cancel );
		}

		/// <summary>
		/// Open the pot.
		/// </summary>
		/// <param name="pot_id">Pot identifier.</param>
		/// <param name="send_obj">Send object.</param>
		/// <param name="m_name_confirm">M name confirm.</param>
		public void OpenPot( string pot_id , GameObject send_obj , string m_name_confirm )
		{
			// The pot window goes to UI_Layer_1 at z 20, the opposite z side from the layer-3
			// dialogs at -30.
			Memory.Instance.UI_Layer_1 = Instantiate( panel_open_pot , new Vector3(0 , 0, 20 ), Quaternion.identity ) as GameObject;
			Memory.Instance.UI_Layer_1.GetComponent<Garden_Pot_Open>().ShowWin( pot_id , send_obj ,  m_name_confirm );
		}

		/// <summary>
		/// GoShop writes this and GoShopMove reads it when the confirm is accepted. A second GoShop
		/// before that overwrites the category.
		/// </summary>
		int shop_cate;
		/// <summary>
		/// Goes the shop.
		/// </summary>
		/// <param name="caption">Caption.</param>
		/// <param name="btn_str">Button string.</param>
		public void GoShop( string caption , string btn_str , int shop_type )
		{
			// "GoShopMove" and "Cancel" name private methods of this object, so those names must
			// stay as they are. The switch below runs right after, before the player can answer.
			Memory.Instance.UI_Layer_3 = Instantiate( panel_confirm , new Vector3( 0 , 0, -20 ), Quaternion.identity ) as GameObject;
			Memory.Instance.UI_Layer_3.GetComponent<System_Confirm>().ShowWin( caption , btn_str , this.gameObject ,  "GoShopMove" , "Cancel" , true , null );
			// Types 0 and 2 both map to category 0, 1 to 1 and 140 to 2. Any other type leaves
			// shop_cate at its previous value, which starts at 0.
			switch(shop_type)
			{
			case 0:		shop_cate = 0 ; break;	//種
				
			case 1:		shop_cate = 1 ; break;	//じょうろ
				
			case 2:		shop_cate = 0 ; break;	//鉢
				
			case 140:	shop_cate = 2 ; break;	//ガーデン
			}
		}

		/// <summary>
		/// This is the target of the "Cancel" name passed in GoShop. It only logs.
		/// </summary>
		private void Cancel()
		{
			Debug.Log("Cancel");
		}

		private void GoShopMove()
		{
			// The confirm window is removed before the store opens.
			if( Memory.Instance.UI_Layer_3 != null )
			{
				Destroy( Memory.Instance.UI_Layer_3 );
			}
			GameObject.Find( "sceneControl" ).GetComponent<sceneControl>().Open_Shop_Store( shop_cate );
		}

        /// <summary>
        /// Selects the friend.
        /// </summary>
        /// <param name="sel_mand_group">Sel mand group.</param>
        /// <param name="sel_tamhum_id">Sel tamhum identifier.</param>
        /// <param name="sel_tamhum_time">Sel tamhum time.</param>
        /// <param name="target">Target.</param>
        /// <param name="select_count">Select count.</param>
        /// <param name="osusume_count">Osusume count.</param>
        /// <param name="send_msg">Send message.</param>
        public void SelectFriend(string sel_mand_group, string sel_tamhum_id, string sel_tamhum_time, GameObject target, int select_count, int osusume_count, string send_msg)
        {
            // Select-friend uses UI_Layer_2 at z 0, between the pot layer and the dialogs.
            Memory.Instance.UI_Layer_2 = Instantiate(panel_selectfriend, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            Memory.Instance.UI_Layer_2.GetComponent<System_SelectFriend>().ShowSelectFriend(sel_mand_group, sel_tamhum_id, sel_tamhum_time, target, select_count, osusume_count, send_msg);
        }
		
		/// <summary>
		/// チュートリアルを生成
		/// </summary>
		public void Tutorial( int tuto_id , GameObject send_obj , string send_msg, int z_depth = 80 )
		{
			// The tutorial object is not stored. z_depth (default 80) is handed on to
			// Tutorial_Main.
			GameObject tutorialObj = Instantiate( panel_tutorial , new Vector3( 0 , 0 , 0 ), Quaternion.identity ) as GameObject;
			tutorialObj.GetComponent<Tutorial_Main>().ShowWindow( tuto_id , send_obj , send_msg , z_depth );
		}
        
		/// <summary>
		/// Shows the state of the server.
		/// </summary>
		/// <param name="url">URL.</param>
		public void ShowServerState( string url )
		{
			// The state panel is not tracked, so each call adds another one.
			GameObject stateObj = Instantiate( panel_serverstate , new Vector3( 0 , 0, -10 ), Quaternion.identity ) as GameObject;
			stateObj.GetComponent<System_Server_State>().ShowImage( url );
		}

		/// <summary>
		/// Shows the event banner.
		/// </summary>
		/// <param name="flag">If set to <c>true</c> flag.</param>
		public void ShowEventBanner( bool flag )
		{
			if(flag == true)
			{
				// Only the name is kept, not a reference. A new banner is made when none was ever
				// recorded or Find no longer sees an active one.
				if( string.IsNullOrEmpty(eventBannerGameObjectName) == true )
				{
					GameObject bannerObj = Instantiate( event_banner ) as GameObject;
					eventBannerGameObjectName = bannerObj.name;
				}
				else if (GameObject.Find(eventBannerGameObjectName) == null)
				{
					GameObject bannerObj = Instantiate( event_banner ) as GameObject;
					eventBannerGameObjectName = bannerObj.name;
				}
			}
			else
			{
				// Hiding destroys the banner but keeps the name, so the next show call finds
				// nothing and creates a new one.
				GameObject g = GameObject.Find(eventBannerGameObjectName);
				if( g != null)
				{
					Destroy( g );
				}
			}
		}

        /// <summary>
        /// Shows the sns screen shot.
        /// </summary>
        /// <param name="flag">If set to <c>true</c> flag.</param>
        public void ShowSnsScreenShot(bool flag)
        {
            // This follows the same name-only tracking as ShowEventBanner.
            if (flag == true)
            {
                if (string.IsNullOrEmpty(snsScreenShotGameObjectName) == true)
                {
                    GameObject screenShotObj = Instantiate(sns_screenshot) as GameObject;
                    snsScreenShotGameObjectName = screenShotObj.name;
                }
                else if (GameObject.Find(snsScreenShotGameObjectName) == null)
                {
                    GameObject screenShotObj = Instantiate(sns_screenshot) as GameObject;
                    snsScreenShotGameObjectName = screenShotObj.name;
                }
            }
            else
            {
                GameObject g = GameObject.Find(snsScreenShotGameObjectName);
                if (g != null)
                {
                    Destroy(g);
                }
            }
        }

        /// <summary>
        /// Gets the sns screen shot object.
        /// </summary>
        /// <returns>The sns screen shot object.</returns>
        public GameObject GetSnsScreenShotObject()
        {
            // Returns null when no active screenshot object carries the recorded name.
            return GameObject.Find(snsScreenShotGameObjectName);
        }
	#endregion

}

/// <summary>
/// メモリ共有クラス
/// </summary>
public class Memory
{
	/// <summary>
	/// This is an eager singleton created when the type is first used. It is not a MonoBehaviour,
	/// so its fields outlive scene loads.
	/// </summary>
	private static readonly Memory instance = new Memory();
	/// <summary>
	/// メモリ共有クラスのシングルトンインスタンスを取得する
	/// </summary>
	public static Memory Instance 
	{
		get{ return instance; }
	}

	private Memory()
	{
	}

	#region AssetBundle系

		/// <summary>
		/// アセットバンドルの保存先フォルダ名
		/// </summary>
		public string AssetBundlesFolder = "null";

		/// <summary>
		/// アセットバンドルの更新対象リスト
		/// </summary>
		public string AssetBundlesUpdateList = "null";

		/// <summary>
		/// アセットバンドルボイスの更新対象リスト
		/// </summary>
		public string AssetBundlesVoiceList = "null";
	#endregion	

	#region バージョン情報系

		/// <summary>
		/// サーバーのURL
		/// </summary>
		public string serverUrl = "null";

		public string serverUrl_Resource = "null";

		/// <summary>
		/// 端末のバージョン
		/// </summary>
		public string Check_Version = "0.0.0";

		/// <summary>
		/// 端末のバージョン－フォルダ名
		/// </summary>
		public string Check_Version_folder = "000";
	
	#endregion

	#region シーン制御系

		/// <summary>
		/// 行先シーン
		/// </summary>
		public string toScene = "start";
		
		/// <summary>
		/// 出元シーン
		/// </summary>
		public string fromScene = "start";

        public double WateringTime;
        public int WaterGetCount;
        public Dictionary<int, Dictionary<string, string>> DailyRewardResult;
        public int DDayCount;
        public int DRewardRecv;
        public int DRewardVersion;
        public string CryptOcode = "CRYPT_CODE_PLACEHOLDER";

        public int Tutorail_step;

		/// <summary>
		/// ユーザーキー	
		/// </summary>
		public string userkey = string.Empty;			
		
		/// <summary>
		/// UUID
		/// </summary>
		public string uuid = string.Empty;				
		
		/// <summary>
		/// ユーザーID
		/// </summary>
		public string userid = string.Empty;			
		
		/// <summary>
		/// サブキー
		/// </summary>
		public string svkey = "000000000000";			
		
		/// <summary>
		/// バッヂ
		/// </summary>
		public string user_badge_id = string.Empty;

		public int friendcount;
		public int friendMax;

	#endregion

	#region UI制御系

		public GameObject UI_Layer_1;

        /// <summary>
        /// レイヤー2に生成したプレハブのGameobject
        /// </summary>
		public GameObject UI_Layer_2;

        /// <summary>
        /// レイヤー3に生成したプレハブのGameobject
        /// </summary>
		public GameObject UI_Layer_3;

		public int[] pot_id = { 0,5,6,7,8,9,12 };

		/// <summary>
		/// 140 is the same value GoShop maps to shop category 2.
		/// </summary>
		public int WateringPotSlotID = 140;

		/// <summary>
		/// どのカテゴリーのマンドラを選択しているか
		/// </summary>
		public int Push_ID;

		public bool BackButton;
	#endregion

	#region クッキー系

		/// <summary>
		/// BGMの再生ID
		/// </summary>
		public int MainBGM_Play_ID;	
		
		/// <summary>
		/// BGMのチャンネル
		/// </summary>
		public int MainBGM_Chanel;		
		
		/// <summary>
		/// BGM以前の項目
		/// </summary>
		public int MainBGM_Prev;		
		
		/// <summary>
		/// BGMの音量
		/// </summary>
		public float VolumeBGM;			
		
		/// <summary>
		/// SEの音量
		/// </summary>
		public float VolumeSE;			
		
		/// <summary>
		/// おしゃべり
		/// </summary>
		public float VolumeVOICE;		
		
		/// <summary>
		/// おしゃべりの再生状態
		/// </summary>
		public bool VoicePlayState;		
		
		/// <summary>
		/// おしゃべりカウント（収穫）
		/// </summary>
		public List<string> VoiceHarvestCount;	
		
		/// <summary>
		/// おしゃべりカウント（水かけ）
		/// </summary>
		public List<string> VoiceDotCount;		
		
		/// <summary>
		/// おしゃべり（収穫）
		/// </summary>
		public Dictionary<string,AudioClip> VoiceHarvest = new Dictionary<string, AudioClip>();	
		
		/// <summary>
		/// おしゃべり（水かけ）
		/// </summary>
		public Dictionary<string,AudioClip> VoiceDot = new Dictionary<string, AudioClip>();

		public Dictionary<string,AudioClip> VoiceStory01;
		public Dictionary<string,AudioClip> VoiceStory;
		public Dictionary<string,AudioClip> VoiceTutorial;

	#endregion

	#region DB関連システム

		public string LoadUserData;
		public DataSlotList LoadBookDataNormal;
		public DataSlotList LoadBookDataRare;
		public DataSlotList LoadShopItem;
		public DataSlotList LoadTutoData;
		public string LoadIllustData;
		public string LoadMandrake3;
		public string LoadTamhumData;
		public DataSlotList MaterialData;	
		/// <summary>
		/// Both arrays are fixed at 51 entries, so valid indices run from 0 to 50.
		/// </summary>
		public string[] LoadCoolTime = new string[51];
		public string[] LoadFlowerData = new string[51];
		public List<bool> LoadCollectionReward;

	#endregion

		/// <summary>
		/// メニューのボタンID
		/// </summary>
		public string SetMenu = "menu1";

	#region その他
		/// <summary>
		/// 裏画面タッチ禁止中　破棄
		/// </summary>
		public System.DateTime DRestTime = new System.DateTime();

		/// <summary>
		/// ゲームの軽量化設定( 影・エフェクト等 )
		/// </summary>
		public bool TownLowQuality;

        public List<Dictionary<string, string>> TreasureMandrakeList;
        public bool ResetTreasureMandrake;
        public Texture TreasuerEventBanner;

        public int Account;

        public AssetBundle get_AssetBundle_IconIllust;
        public AssetBundle get_AssetBundle_IconPotInfo;
        public AssetBundle get_AssetBundle_IconMix;

        /// Asset_icon_mand_group_col
        ///  <summary>
        ///  Collection of сollection data
        ///  </summary>
        public System.Object Asset_icon_mand_group_col = null;								
								
		/// Asset_icon_mand_group_atlas
		/// <summary>
		/// Atlas Array
		/// </summary>
		public List<System.Object> Asset_icon_mand_group_atlas = new List<System.Object>();	
																								
		/// Asset_icon_mand_group_mat	
		/// <summary>
		/// Material Storage Array
		/// </summary>
		public List<System.Object> Asset_icon_mand_group_mat = new List<System.Object>();	

        public int SeverTimeHour;
	#endregion

	#region ユーザー情報
		/// <summary>
		/// 図鑑所持数（マンドラ）
		/// </summary>
		public string user_cntmandrake = string.Empty;			
		
		/// <summary>
		/// 図鑑所持数（イラスト）
		/// </summary>
		public string user_cntillust = string.Empty;			
		
		/// <summary>
		/// パスワード
		/// </summary>
		public string user_pw = string.Empty;					
		
		/// <summary>
		/// ユーザー：ニックネーム
		/// </summary>
		public string user_nick = string.Empty;					
		
		/// <summary>
		/// ユーザー：アバターID
		/// </summary>
		public string user_avataid = string.Empty;				
		
		/// <summary>
		/// ユーザー：イラストID
		/// </summary>
		public string user_illustid = string.Empty;			
		
		/// <summary>
		/// ユーザー：コメント
		/// </summary>
		public string user_comment = string.Empty;				

        public string EncryptedLastTimeOfRewardingTwitterPost = string.Empty;

        public List<string> NLDBL;
	#endregion

    /// Asset_mand_fx_col
    ///  <summary>
    ///  Collection of sprite collection data
    ///  </summary>
	public Dictionary<string,tk2dSpriteCollectionData> Asset_mand_fx_col = new Dictionary<string,tk2dSpriteCollectionData>();
    public System.Object Asset_mand_fx_asset_col = null;

    /// Asset_mand_fx_asset_atlas 
	/// <summary>
	/// Atlas Array
	/// </summary>
	public List<System.Object> Asset_mand_fx_asset_atlas = new List<System.Object>();

	/// Asset_mand_fx_asset_mat  
	/// <summary>
	/// Material Storage Array
	/// </summary>
	public List<System.Object> Asset_mand_fx_asset_mat = new List<System.Object>();			
																
   
	public System.Object Asset_icon_mand_asset_col = null;		
	public List<System.Object> Asset_icon_mand_asset_atlas = new List<System.Object>();
	public List<System.Object> Asset_icon_mand_asset_mat = new List<System.Object>();
	public System.Object Asset_icon_mix_asset_col = null;		
	public List<System.Object> Asset_icon_mix_asset_atlas = new List<System.Object>();	
	public List<System.Object> Asset_icon_mix_asset_mat = new List<System.Object>();
	public System.Object Asset_illust_friend_asset_col = null;	
	public List<System.Object> Asset_illust_friend_asset_atlas = new List<System.Object>();
	public List<System.Object> Asset_illust_friend_asset_mat = new List<System.Object>();
	public AssetBundle get_AssetBundle_MandIcon;							
	public AssetBundle get_AssetBundle_MixIcon;							
	public AssetBundle get_AssetBundle_HouseBG;								
	public AssetBundle get_AssetBundle_HouseBlock;							
	public AssetBundle get_AssetBundle_MandrakeFX;							
	public AssetBundle get_AssetBundle_VoiceDetail;							
	public List<AssetBundle> get_AssetBundle_VoiceHarvest = new List<AssetBundle>();							
	public List<AssetBundle> get_AssetBundle_VoiceDot = new List<AssetBundle>();								
	public AssetBundle get_AssetBundle_IllustFriend;							
	public AssetBundle get_AssetBundle_MandrakeDetail;							
	public AssetBundle get_AssetBundle_StoryBG;	
	public AssetBundle get_AssetBundle_StoryMand;	
	public AssetBundle get_AssetBundle_StoryVoice;	
	public AssetBundle get_AssetBundle_TamhumBG;	
	public AssetBundle get_AssetBundle_AniGroup_1 ;	
	public AssetBundle get_AssetBundle_AniGroup_2;	
	public AssetBundle get_AssetBundle_AniGroup_3;	
	public AssetBundle get_AssetBundle_AniGroup_4;	
	public AssetBundle get_AssetBundle_AniGroup_5;
	public AssetBundle SnsBackgroundImageAsset;

	public AssetBundle get_AssetBundle_TutoVoice_1;	
	public AssetBundle get_AssetBundle_TutoVoice_2;	
	public AssetBundle get_AssetBundle_TutoVoice_3;	
	public List<AssetBundle> get_AssetBundle_Tamhum;	
	public System.Object Asset_garden_bg_col = null;		
	public List<System.Object> Asset_garden_bg_atlas = new List<System.Object>();
	public List<System.Object> Asset_garden_bg_mat = new List<System.Object>();
	public System.Object Asset_garden_table_col = null;		
	public List<System.Object> Asset_garden_table_atlas = new List<System.Object>();
	public List<System.Object> Asset_garden_table_mat = new List<System.Object>();
	public int SetMandrakeCountTemp;
	public int SetIllustCountTemp;
	public float ScrollValue_SeedList;
	public string garden_bg_id = "0";
	public string garden_table_id = "100";

	/// <summary>
	/// The values are fixed explicitly so they stay stable if stored as integers.
	/// </summary>
	public enum AccountStatus
	{
		NONE = 0,
		FACEBOOK = 1,
		UUID = 2
	}
	public class Conditions
	{
	}
	public class AccessArchive
	{
	}
}
