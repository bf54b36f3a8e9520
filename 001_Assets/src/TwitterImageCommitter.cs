/*
 * Builds a share card from a character sprite, a background sprite and three text labels, captures
 * it as a texture, posts it to Twitter, asks the server for a reward, and finally offers a
 * follow-up dialog. Do stores the settings and callbacks, fills the labels and starts the
 * background load. LoadBackgroundImage then sets the character sprite and opens a confirm dialog.
 * Confirming requests the reward; the server reply triggers the capture and share in Commit, and a
 * delayed flag read in Update opens the closing dialog. The background bundle is cached on
 * Memory.Instance so later instances reuse it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameDefine;

public class TwitterImageCommitter : MonoBehaviour
{
    #region -- public field --
    public ComponentGroup Components;

    public RendererGroup Renderers;

    #endregion

    #region -- private field --
    /// <summary>
    /// Start and Do each add a loader only when none is present, so calling Do before Start does
    /// not create a second one.
    /// </summary>
    AssetBundleLoader assetBundleLoader;
    AssetBundle mandrakeCharacterAsset;
    AssetBundle backgroundAsset;
    private System.Action m_CommittedEvent;
    private System.Action m_CommitCancelEvent;
    /// <summary>
    /// Set once the post-share wait ends; Update clears it before calling ShowEndConfirm, so each
    /// setting opens the dialog exactly once.
    /// </summary>
    private bool m_ShowEndConfimFlag = false;
    #endregion

    #region -- public property --
    public SettingGroup Settings { get; private set; }


    #endregion


    #region -- MonoBehaviour implementation --
    void Start()
    {
        this.assetBundleLoader = this.gameObject.GetComponent<AssetBundleLoader>();
        if (this.assetBundleLoader == null)
            this.assetBundleLoader = this.gameObject.AddComponent<AssetBundleLoader>();

        m_ShowEndConfimFlag = false;
    }
    void Update()
    {
        if(m_ShowEndConfimFlag)
        {
            m_ShowEndConfimFlag = false;
            ShowEndConfirm();
        }
    }

    void OnDestroy()
    {
        // Unload(true) also destroys the objects loaded from the bundle, including the background
        // sprite collection.
        if (Memory.Instance.SnsBackgroundImageAsset != null)
            Memory.Instance.SnsBackgroundImageAsset.Unload(true);
    }
    #endregion


    #region -- IEnumerator --
    /// <summary>
    /// Nothing is awaited here. On a cache miss the sprite is set whenever the loader invokes the
    /// delegate, which may be after this coroutine has ended.
    /// </summary>
    IEnumerator DoLoadBackgroundImage()
    {
        if (Memory.Instance.SnsBackgroundImageAsset == null)
        {
            this.assetBundleLoader.GetSingleAssetBundle(
                this.Settings.BackgroundImageAssetName, 
                delegate(AssetBundle tmp_AssetBundle) {
                    LoadBackgroundImage(tmp_AssetBundle);
                    // Cached only after the sprite is set, so later instances take the else branch
                    // and skip the load.
                    Memory.Instance.SnsBackgroundImageAsset = tmp_AssetBundle;
                }
            );
        }
        else
        {
            LoadBackgroundImage(Memory.Instance.SnsBackgroundImageAsset);
        }

        yield break;
    }

    private IEnumerator DoWaitForSomeSeconds()
    {
        
        // The extra WaitForEndOfFrame lets the frame finish rendering before Commit reads pixels,
        // so the capture shows a complete frame.
        yield return new WaitForSeconds(1.0f);
        yield return new WaitForEndOfFrame();

        this.Commit();

    }

    private IEnumerator DoWaitForSomeSeconds2()
    {
        m_ShowEndConfimFlag = false;
        // Gives the share four seconds before hiding the loading indicator that Commit showed.
        yield return new WaitForSeconds(4.0f);

        Main_Control.GetInstance().CloseLoading();

        m_ShowEndConfimFlag = true;
    }
    #endregion


    #region -- Methods --
    void LoadMandrakeImage()
    {
        this.Components.MandrakeCharacter.SetSprite(this.Settings.MandrakeImage.Collection, this.Settings.MandrakeImageName);

        // The two strings are passed with this object as the methods to run on confirm and on
        // cancel. Renaming either method below means changing its string here too.
        Main_Control.GetInstance().Confirm(
       msystem.TextLoad(448),
       msystem.TextLoad(3),
       this.gameObject, "OnConfirmCommitTwitter", "OnCancelCommitTwitter",
       true, 0f, null
);
    }
    void OnConfirmCommitTwitter()
    {
        if (m_CommittedEvent != null)
        {
            m_CommittedEvent();
        }
        // The share itself happens only after the server answers this request (see
        // ResultRequestRewardOnRewardSystem), not before.
        RequestRewardOnRewardSystem();
    }

    void OnCancelCommitTwitter()
    {
        if (m_CommitCancelEvent != null)
        {
            m_CommitCancelEvent();
        }

        Destroy(gameObject);
    }
    void Commit()
    {
        UnityEngine.Debug.Log("Getting image...");
        UnityEngine.Texture2D texture;
        // Android and every non-iOS platform read the screen directly. iOS re-renders the main
        // camera into a render texture instead.
        if(Application.platform == RuntimePlatform.Android)
        {
            texture = GetTwitterImage();
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            texture = GetTwitterImageIOS();
        }
        else
        {
            texture = GetTwitterImage();
        }
        UnityEngine.Debug.Log("Getting image...Done.");

        Main_Control.GetInstance().ShowLoading();

        UnityEngine.Debug.Log("Sharing with twitter...");
        if(Application.platform == RuntimePlatform.Android)
        {
            SPShareUtility.TwitterShare(string.Format(msystem.TextLoad(446), msystem.TextLoad(441)), texture);
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            SPShareUtility.TwitterShare(string.Format(msystem.TextLoad(446), msystem.TextLoad(440)), texture);
        }
        else
        {
            // On other platforms nothing is posted, but the loading indicator and the end dialog
            // still follow.
            UnityEngine.Debug.Log("post twitter");
        }

        StartCoroutine(DoWaitForSomeSeconds2());
    }

    void RequestRewardOnRewardSystem()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uuid", Memory.Instance.uuid);
        param.Add("user_key", Memory.Instance.userkey);
        param.Add("reward_record_type", ((int)(this.Settings.MandrakeType)).ToString());
        param.Add("reward_record_id", this.Settings.MandrakeID);

        string sRequestURL = Memory.Instance.serverUrl + "/ajax_RequestRewardOnRewardSystem.aspx";

        UnDisposableObjectsManager.m_HttpRequester.Request_None_Data(sRequestURL, param, ResultRequestRewardOnRewardSystem);

    }
    
    void ResultRequestRewardOnRewardSystem(int result, string message)
    {
        UnityEngine.Debug.Log("ResultRequestRewardOnRewardSystem:[" + result.ToString() + "]");
        // The result code is only logged; the share proceeds whatever the server returned.
        StartCoroutine(DoWaitForSomeSeconds());
    }

    Texture2D GetTwitterImage()
    {
        // The texture matches the screen size, for example 1080×1920. ReadPixels copies that whole
        // rectangle from the active render target, starting at its bottom-left corner.
        Texture2D tex2d = new Texture2D(Screen.width, Screen.height);
        tex2d.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tex2d.Apply();

        return tex2d;
    }

    Texture2D GetTwitterImageIOS()
    {
        // The 24-bit depth buffer lets the main camera render its scene properly into this
        // off-screen target. Only Camera.main draws into it, so other cameras are absent from the
        // capture.
        RenderTexture targetTexture = new RenderTexture(Screen.width, Screen.height, 24);

        Camera.main.targetTexture = targetTexture;

        Texture2D tex2d = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

        Camera.main.Render();

        RenderTexture.active = targetTexture;

        tex2d.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);

        // These resets must happen, or the camera would keep rendering off-screen and later reads
        // would hit the freed texture.
        Camera.main.targetTexture = null;
        RenderTexture.active = null;

        GameObject.Destroy(targetTexture);

        return tex2d;
    }

    void LoadBackgroundImage(AssetBundle target)
    {
        // The as cast yields null if the named asset is not a tk2dSpriteCollectionData.
        var background = target.Load(this.Settings.BackgroundImageCollectionName, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        Components.Background.SetSprite(background, this.Settings.BackgroundImageName);

        // Called only here, so the character sprite and the confirm dialog wait until the
        // background is set.
        LoadMandrakeImage();
    }

  
    void ShowEndConfirm()
    {
        Main_Control.GetInstance().Confirm(
              msystem.TextLoad(457),
              msystem.TextLoad(3),
              this.gameObject, "OnEndConfirm", "OnEndCancel", true, 0f, null
       );
    }

    public void OnEndConfirm()
    {
        // When a Menu_Panel clone exists it handles the mail check under a loading indicator;
        // otherwise the object named main_top handles it.
        if (GameObject.Find("Menu_Panel(Clone)"))
        {
            GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
            GameObject.Find("Menu_Panel(Clone)").GetComponent<Menu_Panel>().MainCheckMail();
        }
        else
        {
            GameObject.Find("main_top").gameObject.GetComponent<Menu_Top>().MainCheckMail();
        }

        Destroy(this.gameObject);
    }

    public void OnEndCancel()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Entry point for a caller. Settings stays null until this runs, and everything downstream
    /// reads it.
    /// </summary>
    public void Do(SettingGroup settings, System.Action committedEvent = null, System.Action commitCancelEvent = null)
    {
        this.m_CommittedEvent = committedEvent;
        this.m_CommitCancelEvent = commitCancelEvent;
        this.Settings = settings;

        if (this.assetBundleLoader == null)
            this.assetBundleLoader = this.gameObject.AddComponent<AssetBundleLoader>();

        Components.Category.Text = this.Settings.CategoryText;
        Components.Group.Text = this.Settings.GroupText;
        Components.Name.Text = this.Settings.NameText;
        StartCoroutine(DoLoadBackgroundImage());

    }
    #endregion


    #region -- SettingGroup --
    public class SettingGroup
    {
        public SettingGroup()
        {
            // The setters are private, so these bundle and atlas names are fixed for every
            // instance.
            this.BackgroundImageAssetName = "sns_temp_1.unity3d";
            this.BackgroundImageCollectionName = "atlas_sns_temp_1";
        }

        #region -- public field --

        #region -- mandrake --
        public string MandrakeImageName { get; set; }
        public tk2dBaseSprite MandrakeImage { get; set; }
        #endregion

        #region -- background --
        public string BackgroundImageAssetName { get; private set; }
        public string BackgroundImageCollectionName { get; private set; }
        public string BackgroundImageName { get; set; }
        #endregion

        public string MandrakeID { get; set; }

        public GlobalConsts.RewardRecordType MandrakeType { get; set; }

        #region -- text --
        public string CategoryText { get; set; }
        public string GroupText { get; set; }
        public string NameText { get; set; }
        #endregion
        #endregion
    }
    #endregion

    #region -- ComponentGroup --
    /// <summary>
    /// Serializable so the sprite and text references can be assigned in the inspector.
    /// </summary>
    [System.Serializable]
    public class ComponentGroup
    {
        #region -- public field --
        public tk2dSprite MandrakeCharacter;
        public tk2dSprite Background;
        public SysFontText Category;
        public SysFontText Group;
        public SysFontText Name;
        #endregion
    }
    #endregion

    #region -- RendererGroup --
    /// <summary>
    /// Holds the mesh renderers for the same five elements, also assigned in the inspector.
    /// </summary>
    [System.Serializable]
    public class RendererGroup
    {
        #region -- public field --
        public MeshRenderer MandrakeCharacter;
        public MeshRenderer Background;
        public MeshRenderer Category;
        public MeshRenderer Group;
        public MeshRenderer Name;
        #endregion
    }
    #endregion
}
