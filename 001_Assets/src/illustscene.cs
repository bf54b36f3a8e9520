/*
 * Shows one illustration's detail window. IllustViewStart looks up the illustration's row, fills
 * both info texts, then either loads a voice asset bundle or goes straight to the image.
 * ReloadTexture takes the PNG from the local cache or downloads it, and its success callbacks hand
 * the texture to the PlayMakerFSM for display. The other handlers, reached through the FSM or
 * through confirm dialogs, toggle the UI, play the voice, save screenshots and share to Twitter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OwlDataAssetComponent;
using System;

public class illustscene : MonoBehaviour
{
	public SysFontText	info_text1;
	public SysFontText	info_text2;

	public GameObject VoiceActor;
	public SysFontText	VoiceActorName;

	/// <summary>
	/// Rows matching the requested id; every method reads only the first row, getDB[0], so
	/// IllustViewStart must run before any of them.
	/// </summary>
	private Dictionary<int, Dictionary<string,string>> getDB;
	/// <summary>
	/// Tracks whether the FSM's UI is shown; showInterface flips it, and each new view resets it to
	/// hidden.
	/// </summary>
	private bool	ui_state = false;

	private string m_str_FileName;
	private string m_str_UpdateListConfingPath;

	AudioClip voice_clip;
	/// <summary>
	/// Set per view; only when true does the FSM-driven VoicePlay actually play the clip.
	/// </summary>
	bool	first_open;

	public void		IllustViewStart(
		string illust_id,
		bool	fopen
	)
	{
		first_open = fopen;
		ui_state = false;
		getDB = OwlDataAssetManager.Instance.FindData("db_illust_list_v2","id",illust_id);

		// Turns the codes "1", "2" and "3" into localized text by writing into the row itself; any
		// other value is shown as it is.
		if(getDB[0]["info2"] == "1")
			getDB[0]["info2"]	= msystem.TextLoad(174);
		else if(getDB[0]["info2"] == "2")
			getDB[0]["info2"]	= msystem.TextLoad(175);
		else if(getDB[0]["info2"] == "3")
			getDB[0]["info2"]	= msystem.TextLoad(392);
		
		// The data marks line breaks with the literal two characters "/n", which are swapped for
		// real newlines here.
		info_text1.Text	= getDB[0]["info1"].Replace("/n",System.Environment.NewLine);
		// The second text is the info2 text, a newline, then a localized line filled in with the
		// artist name.
		info_text2.Text	= string.Format("{0}{1}{2}",getDB[0]["info2"].Replace("/n",System.Environment.NewLine),System.Environment.NewLine,(string.Format(msystem.TextLoad(146),getDB[0]["artist"])));
		// A voice_detail of "-" means the illustration has no voice; otherwise the image loads
		// only after the voice bundle arrives, in LoadVoiceAsset.
		if( getDB[0]["voice_detail"] != "-" )
		{
			VoiceActorName.Text = getDB[0]["voice_actor"];
			GetComponent<AssetBundleLoader>().GetSingleAssetBundle(
				string.Format("{0}.unity3d", getDB[0]["voice_detail"]),
				LoadVoiceAsset
			);
		}
		else
		{
			VoiceActor.SetActive(false);
			ReloadTexture();
		}
	}

	void Illust_ReDownload()
	{
		// The callback names are passed as strings, so renaming ReDownConfirm or ReDownCancel
		// breaks the dialog's link to them.
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(317),msystem.TextLoad(3),gameObject,"ReDownConfirm","ReDownCancel",true,0,null);
	}
	void ReDownConfirm()
	{
		ReloadTexture();
	}
	void ReDownCancel()
	{
	}

	void LoadVoiceAsset(AssetBundle tmp_AssetBundle)
	{
		// Loads the clip named after voice_detail from the bundle; a missing asset leaves
		// voice_clip null, and VoicePlayNow then does nothing.
		voice_clip =  tmp_AssetBundle.Load(getDB[0]["voice_detail"]) as AudioClip;
		
		// Kept in Memory so CloseWin can unload the bundle when the window closes.
		Memory.Instance.get_AssetBundle_VoiceDetail = tmp_AssetBundle;
		
		ReloadTexture();
	}

	public void ReloadTexture()
	{
		// Local path of the cached PNG, passed to the downloader along with the web address.
		string url = string.Format("file://{0}/{1}.png",Application.persistentDataPath,getDB[0]["file_name"]);
		// RKey is a random number from 0 to 99999 appended so each request URL differs.
		string webUrl 	= string.Format("{0}/{1}/Illust/{2}.png?RKey={3}",Memory.Instance.serverUrl_Resource,msystem.SettingDevLoad("AssetBundlesFolder"),getDB[0]["file_name"],UnityEngine.Random.Range(0,100000));
		string webFileName = string.Format("{0}.png",getDB[0]["file_name"]);
		// The saved version is stored under DOWNLOADILLUSTVER plus the id: for id "12" with ver
		// "3", a stored "3" reads the cache, while a stored "2" or no entry downloads again.
		if(getDB[0]["ver"] == Load.LoadString(string.Format("DOWNLOADILLUSTVER{0}",getDB[0]["id"])))
		{
			GetComponent<WebImageDownLoader>().Load_Cache(
				webFileName, url, webUrl,
				dlg_ReloadTexture,
				dlg_Fail
				);
		}
		else
		{
			// After a successful download, dlg_ReloadTexture_NewDownload records the version, so
			// the next view reads the cache.
			GetComponent<WebImageDownLoader>().LoadToSave(
				webFileName, url, webUrl,
				dlg_ReloadTexture_NewDownload,
				dlg_Fail
				);
		}
	}

	void dlg_Fail(string arg_error)
	{
		// Any failed image load removes the whole illustration window.
		GameObject.Destroy(gameObject);
	}

	void dlg_ReloadTexture(Texture2D arg_Texture)
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmTexture("Texture").Value = arg_Texture;
		GetComponent<PlayMakerFSM>().Fsm.Event("set_texture");
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void dlg_ReloadTexture_NewDownload(Texture2D arg_Texture)
	{
		// Records the version only after the download succeeds, so a failed download is tried
		// again next time.
		Save.SaveString(string.Format("DOWNLOADILLUSTVER{0}",getDB[0]["id"]), getDB[0]["ver"]);
		
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmTexture("Texture").Value = arg_Texture;
		GetComponent<PlayMakerFSM>().Fsm.Event("set_texture");
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void VoicePlay()
	{
		// Plays automatically only when the view was opened with fopen true; VoicePlayNow plays
		// regardless.
		if( first_open )
			VoicePlayNow();
	}

	void	VoicePlayNow()
	{
		if( voice_clip )
		{
			int l_iSEID = SoundManager.GetSingleton().PlayClip(voice_clip,false,0);
			SoundManager.GetSingleton().SetVolume(l_iSEID,Memory.Instance.VolumeVOICE);
		}
	}

	void CloseWin()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);

		if(Memory.Instance.get_AssetBundle_VoiceDetail != null)
		{
			// Unload(true) also destroys the assets loaded from the bundle, including voice_clip,
			// so the voice can't be replayed after closing.
			Memory.Instance.get_AssetBundle_VoiceDetail.Unload(true);
		}
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	void ResetBackbutton()
	{			
		Memory.Instance.BackButton = false;
	}

	void takeIllust()
	{

		Main_Control.GetInstance().Confirm(msystem.TextLoad(442),msystem.TextLoad(3),gameObject,"Confirm_TakeScreenShot","Cancel_TakeScreenShot",true,0,null);
	}
	void Confirm_TakeScreenShot()
	{
		GetComponent<PlayMakerFSM>().Fsm.Event("screenshot");
	}
	void Cancel_TakeScreenShot()
	{
	}
	
	void showInterface(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		// Each call toggles between the FSM's ui_on and ui_off events.
		if(!ui_state){
			GetComponent<PlayMakerFSM>().Fsm.Event("ui_on");
			ui_state = true;
		}else{
			GetComponent<PlayMakerFSM>().Fsm.Event("ui_off");
			ui_state = false;
		}
	}
	
	void ScreenSave()
	{
		GetComponent<PlayMakerFSM>().Fsm.Event("save_ok");
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(3);
		// With numbering on, the saved name gets a timestamp prefix, so repeated saves don't
		// overwrite each other.
		CaptureScreenShot("Mandrake.png",true);
		
	}
	
	IEnumerator WaitCapture()
	{
		// Waits a fixed three seconds before copying, because CaptureScreenshot writes its file
		// later rather than at once.
		yield return new WaitForSeconds(3);
		
		using(AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using(AndroidJavaObject m_obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
		using(AndroidJavaObject jo = new AndroidJavaObject("veltalor.util.Screenshot"))
		{
			// Hands the current activity, the data folder and the capture's file name to a native
			// Android class that copies the file to the camera roll.
			jo.Call("CopyFileToCamera",m_obj_Activity,Application.persistentDataPath, m_str_FileName);
		}
		GetComponent<PlayMakerFSM>().Fsm.Event("saveok");
	}
	
	public void CaptureScreenShot(string arg_FileName,bool arg_Numbering){
		
		// Without numbering, m_str_FileName keeps whatever value it already held.
		if(arg_Numbering==true){ // save by numbering
			
			m_str_FileName = System.DateTime.Now.ToString("yyyy_MM_dd_hh_mm_ss_")+arg_FileName;
			
		}
		// Started by name as a coroutine, so WaitCapture must keep this exact name.
		Application.CaptureScreenshot(m_str_FileName);
		
		StartCoroutine("WaitCapture");
	}
	
	public void OnTouchPostTwitter()
	{
		// Shares whatever texture the FSM currently displays.
		Texture2D tex = (Texture2D)GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmTexture("Texture").Value;
		if( script_bridge_Util.IsAppInstalled("com.twitter.android","twitter://") )
		{
			if(Application.platform == RuntimePlatform.Android)
			{
				// The share text is one localized template filled with a different localized
				// string per platform; other platforms only log.
				SPShareUtility.TwitterShare(string.Format(msystem.TextLoad(447),msystem.TextLoad(441)),tex);
			}
			else if( Application.platform == RuntimePlatform.IPhonePlayer )
			{
				SPShareUtility.TwitterShare(string.Format(msystem.TextLoad(447),msystem.TextLoad(440)),tex);
			}
			else
			{
				Debug.Log("post twitter");
			}

		}
		else
		{
			// When the Twitter app isn't found, a dialog offers to install it through
			// OnInstallTwitterConfirm.
			Main_Control.GetInstance().Confirm(
				msystem.TextLoad(456),
				msystem.TextLoad(3),
				gameObject,
				"OnInstallTwitterConfirm",
				"OnInstallTwitterCancel",
				true,0,null
			);
		}

	}

	public void OnInstallTwitterConfirm()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			// Store addresses come from settings, one per platform.
			Application.OpenURL(msystem.SettingLoad("url_twitter_android"));
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL(msystem.SettingLoad("url_twitter_ios"));
		}
		else
		{
			Debug.Log("post twitter");
		}
	}

	public void OnInstallTwitterCancel()
	{

	}
}
