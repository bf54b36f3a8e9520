/*
 * Shows a notice window with a downloaded image and sends the user to a store link when it closes.
 * It opens either through CreateWindow or through OnMessageShow, which also records the sender
 * window. Both paths call Show, which turns on the loading panel and starts the image download
 * built from the resource URL. When it closes, a user with no key goes straight to the store
 * alert. Otherwise an Account value of 0 first asks whether to open the login window.
 */
using UnityEngine;
using Syderex.UI.Message;

public class NoticeMigration : MonoBehaviour
	, IMessageReceivable
{
	#region variable

		/// <summary>
		/// CreateWindow first looks for an existing object with this name and reuses it before it
		/// instantiates a new one.
		/// </summary>
		static readonly string WINDOW_NAME = "NoticeMigration";

		/// <summary>
		/// Set only by OnMessageShow, so it stays null after CreateWindow. In that case Show and
		/// Fold skip the sender entirely.
		/// </summary>
		private GameObject m_WindowEventSender;

		//メインイメージファイル名
		readonly string IMAGE_FILENAME1 = 
			string.Format 
			(
				"{0}/{1}/migration_1.png"
				, Memory.Instance != null ? Memory.Instance.serverUrl_Resource : string.Empty
				, msystem.SettingDevLoad("NoticeResourceFolder")
			);

	#endregion

	#region editor object

		public GameObject m_LoginAccountPrefab;

		[System.Serializable]
		public class UIGroup
		{
			public GameObject		m_btn_Close;
			public GameObject		m_img_MainView;
			public MeshRenderer		m_img_MainViewRenderer;
			public GameObject		m_pnl_Loading;
		}
		[SerializeField] 
		public UIGroup m_UI;

		[System.Serializable]
		public class ModuleGroup
		{
			public WebImageDownLoader	m_web;
		}
		[SerializeField] 
		public ModuleGroup m_Module;

	#endregion


	#region unity

		// Use this for initialization
		void Start () 
		{

		}
	
		// Update is called once per frame
		void Update() 
		{
		}

	#endregion

	#region private function

		private void DownloadImage( string url )
		{
			// Both callbacks re-enable the close button and hide the loading panel, so the window
			// can still be closed after a failed download. Only the success callback shows the
			// image.
			m_Module.m_web.Load( url , (Texture2D arg_Image) =>
				{
					 m_UI.m_btn_Close.SetActive( true );
					 m_UI.m_pnl_Loading.SetActive( false );
					 m_UI.m_img_MainView.SetActive( true );

					 m_UI.m_img_MainViewRenderer.material.mainTexture = arg_Image;
				}
				, (string arg_error) =>
				{
					Debug.LogError( arg_error );
					m_UI.m_btn_Close.SetActive( true );
					m_UI.m_pnl_Loading.SetActive( false );
				}
			);
		}

		private void OnCloseButtonTouched( )
		{
			// An empty user key skips the account check and goes directly to the store alert.
			if( string.IsNullOrEmpty( Memory.Instance.userkey ) == true )
			{
				LaunchStore();

				return;
			}

			// These method names are passed as strings, so they must stay in step with
			// OnLoginAccountConfirmed and OnLoginAccountCanceled below.
			if( Memory.Instance.Account == 0 )
			{
				Main_Control.GetInstance().Confirm
				(
					msystem.TextLoad(454)
					, msystem.TextLoad(3)
					, this.gameObject
					, "OnLoginAccountConfirmed"
					, "OnLoginAccountCanceled"
				);
			}
			else
			{
				LaunchStore();
			}
		}

		private void OnLoginAccountConfirmed()
		{
			var loginAccount = (GameObject)Instantiate(m_LoginAccountPrefab);
			loginAccount.GetComponent<Account_Main>().ShowWindow("menu");
			// Sends "close_win" to the sender's state machine so that the sender window closes
			// once the login window opens.
			Fold(true);
		}

		private void OnLoginAccountCanceled()
		{
		}

		//メッセージを受けると自分を表示する
		private void Show()
		{
			m_UI.m_pnl_Loading.SetActive( true );

			if( m_WindowEventSender != null )
			{
				m_WindowEventSender.SetActive( true );
			}

			DownloadImage( IMAGE_FILENAME1 );
		}

	#endregion

	#region signature: IMessageReceivable

		//メッセージが届くとこの関数を読んで表示するかどうか選択できます
		public void OnMessageShow( object args )
		{
			// Assumes args is a MessageInfo; any other type makes the cast throw.
			m_WindowEventSender = ((MessageInfo)args).m_Sender;

			Show();
		}

		public void OnMessageHide(object args)
		{
		}

	#endregion

	#region public function

		/// <summary>
		/// Foldthe specified flag.
		/// </summary>
		/// <param name="flag">If set to <c>true</c> flag.</param>
		public void Fold( bool flag )
		{
			if( m_WindowEventSender != null )
			{
				if( flag == true )
				{
					m_WindowEventSender.GetComponent<PlayMakerFSM>().SendEvent("close_win");
				}
				else
				{
					m_WindowEventSender.GetComponent<PlayMakerFSM>().SendEvent("show_win");
				}
			}
		}

		/// <summary>
		/// Creates the window.
		/// </summary>
		/// <returns>The window.</returns>
		/// <param name="sourcePrefab">Source prefab.</param>
		public static NoticeMigration CreateWindow( GameObject sourcePrefab )
		{
			GameObject obj = GameObject.Find( WINDOW_NAME );

			if( obj == null )
			{
				// The rename lets later CreateWindow calls find this instance by WINDOW_NAME.
				obj = Instantiate( sourcePrefab ) as GameObject;
				obj.name = WINDOW_NAME;
			}

			NoticeMigration main = obj.GetComponent<NoticeMigration>();
			if( main == null )
			{
				main = obj.AddComponent<NoticeMigration>();
			}

			main.Show();

			return main;
		}

		/// <summary>
		/// Launches the store.
		/// </summary>
		public static void LaunchStore()
		{
			TextAsset obj_load = Resources.Load("AppSetting") as TextAsset;
			
			var jsn = SimpleJSON.JSON.Parse( obj_load.text );


			string url = string.Empty;
			// A store code other than G, T or N leaves url empty, but the alert below is still
			// shown.
			switch ( msystem.SettingDevLoad( "Store_Name" ) )
			{
				//google
			case "G":
			{
				// An AppSetting "Appname" of "rakuten" selects the Rakuten update link instead of
				// the Android one.
				if( string.Compare( (string)jsn["Appname"],"rakuten" ) == 0 )
				{
					url = msystem.SettingLoad("UpdateLink_RAKUTEN");
				}
				else
				{
					url = msystem.SettingLoad("UpdateLink_ANDROID");
				}
			}
			break;
				
				//T-store
			case "T":
			{
				url = msystem.SettingLoad("UpdateLink_TSTORE");
			}
			break;
				
				//NTT-store
			case "N":
			{
				url = msystem.SettingLoad("UpdateLink_NSTORE");
			}
			break;
			}

			Main_Control.GetInstance().Alert
			(
				msystem.TextLoad(455)
				, msystem.TextLoad(3)
				, 2
				, url
			);
		}

		/// <summary>
		/// Determines whether this instance is migration needed.
		/// </summary>
		/// <returns><c>true</c> if this instance is migration needed; otherwise, <c>false</c>.</returns>
		public static bool IsMigrationNeeded()
		{
			// Returns a fixed false, whatever the user state.
			return false;
		}

	#endregion

}
