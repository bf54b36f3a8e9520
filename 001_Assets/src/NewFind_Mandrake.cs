/*
 * A popup component that presents a newly found or profile mandrake, or a received item, and
 * offers a Twitter share. ShowMandrake, ShowMandrakeMix and ShowMandrakeMail store the mandrake
 * row in getDB and request an asset bundle. The AssetLoadMandrake or AssetLoadMandrakeMix callback
 * then sets the sprite and labels, plays a sound and fires "show_win". ShowGetItem fills the same
 * view right away from tables and fixed icons. set_type and load_asset record what is showing:
 * they decide whether a voice bundle is fetched and whether AcceptRain triggers sprinkler work.
 * The share settings are built in the Show methods and completed with the sprite in the load
 * callbacks and with the label texts at share time.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewFind_Mandrake : MonoBehaviour
{

    public tk2dBaseSprite Object_type_title; //취득 : 획득한 만드레이크 / 마스터 : 프로필
    public GameObject Object_background2;
    public GameObject Object_mandrake;
    public GameObject Object_info_no;
    public GameObject Object_info_title;
    public GameObject Object_info_name;
    public GameObject TwitterCommitButton;
    public GameObject TwitterCommitButtonText;

    /// <summary>
    /// String forms of the shown mandrake's type and id. The type values "0", "1" and "2" select
    /// the share settings.
    /// </summary>
    private string mandrake_type;
    private string mandrake_id;
    /// <summary>
    /// Row of the mandrake or item currently shown. Each Show method may replace it, and the load
    /// callbacks and voice loading read it later, so they see whatever row was stored last.
    /// </summary>
    private Dictionary<string, string> getDB;

    /// <summary>
    /// Last loaded voice bundle, kept so UnloadAsset can release it.
    /// </summary>
    private AssetBundle voice_asset;
    /// <summary>
    /// True once a mandrake bundle callback has filled the view and false after ShowGetItem. Only
    /// true lets SetVoiceAsset fetch a voice.
    /// </summary>
    private bool load_asset;
    /// <summary>
    /// Holds "mandrake", "mix_mandrake", "mail_mandrake", or ShowGetItem's item_type. AcceptRain
    /// acts only on "mandrake".
    /// </summary>
    private string set_type;

    /// <summary>
    /// Null whenever sharing is not offered.
    /// </summary>
    private TwitterImageCommitter.SettingGroup twitterImageCommitSettings;

    #region Open Public Methods

    /// <summary>
    /// show_type 0 uses the new-find title and builds share settings. 1 uses the master title and
    /// hides sharing. Any other value leaves the title sprite unchanged and also hides sharing,
    /// through the else branch below.
    /// </summary>
    public void ShowMandrake(int item_type, int item_id, int show_type)
    {
        // Only this entry point runs the two-mandrake check.
        CheckCPA2();

        set_type = "mandrake";
        Object_background2.SetActive(false);

        if (show_type == 0)
        {
            Object_type_title.SetSprite("UI_NewFind_Title_Mand");
        }
        else if (show_type == 1)
        {
            Object_type_title.SetSprite("UI_Master_Title_Mand");
        }

        mandrake_type = item_type.ToString();
        mandrake_id = item_id.ToString();

        getDB = msystem.GetMandrakeData(mandrake_type, mandrake_id);

        // The bundle name comes from the row's group, for example group "3" gives
        // "mand_group_3.unity3d". AssetLoadMandrake finishes the display when the bundle arrives.
        GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("mand_group_{0}.unity3d", getDB["group"]), AssetLoadMandrake);

        if (show_type == 0)
        {
            TwitterCommitButton.SetActive(true);
            TwitterCommitButtonText.SetActive(true);

            twitterImageCommitSettings = new TwitterImageCommitter.SettingGroup();
            twitterImageCommitSettings.MandrakeID = this.mandrake_id;
            // Type "0" maps to the normal share record and "sns_temp_01", "1" to rare and
            // "sns_temp_03", "2" to mix and "sns_temp_04". Other types leave MandrakeType and
            // BackgroundImageName at their defaults.
            if (mandrake_type == "0")
            {
                twitterImageCommitSettings.MandrakeType = GlobalConsts.RewardRecordType.TwitterShareMandrakeNormal;
                twitterImageCommitSettings.BackgroundImageName = "sns_temp_01";
            }
            else if (mandrake_type == "1")
            {
                twitterImageCommitSettings.MandrakeType = GlobalConsts.RewardRecordType.TwitterShareMandrakeRare;
                twitterImageCommitSettings.BackgroundImageName = "sns_temp_03";
            }
            else if (mandrake_type == "2")
            {
                twitterImageCommitSettings.MandrakeType = GlobalConsts.RewardRecordType.TwitterShareMandrakeMix;
                twitterImageCommitSettings.BackgroundImageName = "sns_temp_04";
            }
        }
        else
        {
            twitterImageCommitSettings = null;
            TwitterCommitButton.SetActive(false);
            TwitterCommitButtonText.SetActive(false);
        }
    }

    /// <summary>
    /// Once the total mandrake count reaches 2, sets a saved flag. Later calls find the flag
    /// already set and do nothing.
    /// </summary>
    private void CheckCPA2()
    {
        if (msystem.GetAllMandrakeCount() >= 2)
        {
            if (Load.LoadBool("flag_check_cpa_2") == false)
            {
                Debug.Log("CPA2 checked.");
                Save.SaveBool("flag_check_cpa_2", true);
            }
        }
    }

    /// <summary>
    /// Builds the display from the loaded group bundle. The sprite collection named
    /// "atlas_mand_group{group}" is read first, and its textures count drives the loop below.
    /// </summary>
    private void AssetLoadMandrake(AssetBundle tmp_AssetBundle)
    {
        tk2dSpriteCollectionData tmp_atlas_col = tmp_AssetBundle.Load(string.Format("atlas_mand_group{0}", getDB["group"]), typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;

        List<object> tmp_AtlasTexture_list = new List<object>();
        List<object> tmp_AtlasMat_list = new List<object>();

        // For a collection with 2 textures this loads "atlas0", "atlas0 material", "atlas1" and
        // "atlas1 material" from the same bundle.
        for (int i = 0; i < tmp_atlas_col.textures.Length; i++)
        {
            tmp_AtlasTexture_list.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
            tmp_AtlasMat_list.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
        }

        // Stored globally so UnloadAsset can release this bundle later.
        Memory.Instance.get_AssetBundle_MandrakeDetail = tmp_AssetBundle;

        tk2dBaseSprite tmp_sprite = Object_mandrake.GetComponent<tk2dBaseSprite>();
        tmp_sprite.SetSprite(tmp_atlas_col, getDB["sprite"]);
        // Reset to 1 because ShowGetItem enlarges the same sprite to 1.5.
        tmp_sprite.scale = new Vector3(1.0f, 1.0f, 1.0f);

        // Only when sharing was set up does the share payload get the rendered sprite and its
        // name.
        if (twitterImageCommitSettings != null)
        {
            twitterImageCommitSettings.MandrakeImage = tmp_sprite;
            twitterImageCommitSettings.MandrakeImageName = getDB["sprite"];
        }

        // TextLoad(107) is a format string filled with the row's number and category name.
        Object_info_no.GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(107), getDB["no"], getDB["category_name"]);
        Object_info_title.GetComponent<SysFontText>().Text = getDB["character_title"];
        Object_info_name.GetComponent<SysFontText>().Text = getDB["character_name"];

        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(11);
        // Marks a mandrake as loaded so a later SetVoiceAsset may fetch its voice.
        load_asset = true;
        GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
    }

    /// <summary>
    /// Same flow as ShowMandrake, but it sets "mix_mandrake", names the bundle from the row's asset
    /// column, and neither runs CheckCPA2 nor hides the second background.
    /// </summary>
    public void ShowMandrakeMix(int item_type, int item_id, int show_type)
    {
        set_type = "mix_mandrake";

        if (show_type == 0)
        {
            Object_type_title.SetSprite("UI_NewFind_Title_Mand");
        }
        else if (show_type == 1)
        {
            Object_type_title.SetSprite("UI_Master_Title_Mand");
        }

        mandrake_type = item_type.ToString();
        mandrake_id = item_id.ToString();

        getDB = msystem.GetMandrakeData(mandrake_type, mandrake_id);

        GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", getDB["asset"]), AssetLoadMandrakeMix);

        if (show_type == 0)
        {
            TwitterCommitButton.SetActive(true);
            TwitterCommitButtonText.SetActive(true);

            twitterImageCommitSettings = new TwitterImageCommitter.SettingGroup();
            twitterImageCommitSettings.MandrakeID = this.mandrake_id;
            if (mandrake_type == "0")
            {
                twitterImageCommitSettings.MandrakeType = GlobalConsts.RewardRecordType.TwitterShareMandrakeNormal;
                twitterImageCommitSettings.BackgroundImageName = "sns_temp_01";
            }
            else if (mandrake_type == "1")
            {
                twitterImageCommitSettings.MandrakeType = GlobalConsts.RewardRecordType.TwitterShareMandrakeRare;
                twitterImageCommitSettings.BackgroundImageName = "sns_temp_03";
            }
            else if (mandrake_type == "2")
            {
                twitterImageCommitSettings.MandrakeType = GlobalConsts.RewardRecordType.TwitterShareMandrakeMix;
                twitterImageCommitSettings.BackgroundImageName = "sns_temp_04";
            }
        }
        else
        {
            twitterImageCommitSettings = null;
            TwitterCommitButton.SetActive(false);
            TwitterCommitButtonText.SetActive(false);
        }
    }

    /// <summary>
    /// Sharing is hidden for mail rewards. Type "2" loads the bundle named by the asset column
    /// through the mix callback. Any other type loads the group bundle through the normal callback.
    /// The title is always the new-find one.
    /// </summary>
    public void ShowMandrakeMail(string item_type, string item_id, string mand_type)
    {
        TwitterCommitButton.SetActive(false);
        TwitterCommitButtonText.SetActive(false);

        set_type = "mail_mandrake";

        Object_type_title.SetSprite("UI_NewFind_Title_Mand");

        getDB = msystem.GetMandrakeData(mand_type, item_id);

        if (mand_type.Equals("2"))
        {
            GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", getDB["asset"]), AssetLoadMandrakeMix);
        }
        else
        {
            GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("mand_group_{0}.unity3d", getDB["group"]), AssetLoadMandrake);
        }
    }

    /// <summary>
    /// Same steps as AssetLoadMandrake, except the sprite collection is named exactly by the row's
    /// asset value.
    /// </summary>
    private void AssetLoadMandrakeMix(AssetBundle tmp_AssetBundle)
    {
        tk2dSpriteCollectionData tmp_atlas_col = tmp_AssetBundle.Load(string.Format("{0}", getDB["asset"]), typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;

        List<object> tmp_AtlasTexture_list = new List<object>();
        List<object> tmp_AtlasMat_list = new List<object>();

        for (int i = 0; i < tmp_atlas_col.textures.Length; i++)
        {
            tmp_AtlasTexture_list.Add(tmp_AssetBundle.Load(string.Format("atlas{0}", i)));
            tmp_AtlasMat_list.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material", i)));
        }

        Memory.Instance.get_AssetBundle_MandrakeDetail = tmp_AssetBundle;

        tk2dBaseSprite tmp_sprite = Object_mandrake.GetComponent<tk2dBaseSprite>();
        tmp_sprite.SetSprite(tmp_atlas_col, getDB["sprite"]);
        tmp_sprite.scale = new Vector3(1.0f, 1.0f, 1.0f);

        if (twitterImageCommitSettings != null)
        {
            twitterImageCommitSettings.MandrakeImage = tmp_sprite;
            twitterImageCommitSettings.MandrakeImageName = getDB["sprite"];
        }

        Object_info_no.GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(107), getDB["no"], getDB["category_name"]);
        Object_info_title.GetComponent<SysFontText>().Text = getDB["character_title"];
        Object_info_name.GetComponent<SysFontText>().Text = getDB["character_name"];

        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(11);
        load_asset = true;
        GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
    }

    /// <summary>
    /// Fills the view right away, without loading a bundle, for rewards that are not mandrakes. The
    /// title is collapsed with zero scale rather than deactivated.
    /// </summary>
    public void ShowGetItem(string item_type, string item_id, string get_count)
    {
        twitterImageCommitSettings = null;
        TwitterCommitButton.SetActive(false);
        TwitterCommitButtonText.SetActive(false);

        Object_type_title.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);

        tk2dBaseSprite tmp_sprite = Object_mandrake.GetComponent<tk2dBaseSprite>();

        set_type = item_type;

        // Only the "material" and "9" branches replace getDB and set the sprite scale to 1.5. The
        // other branches keep the previous scale and row.
        if (item_type.Equals("material"))
        {
            getDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_combine_mate_list", "id", item_id)[0];
            tmp_sprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, getDB["icon"]);
            tmp_sprite.scale = new Vector3(1.5f, 1.5f, 1.0f);

            Object_info_no.GetComponent<SysFontText>().Text = getDB["name"];
            Object_info_title.GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(357), get_count);
            Object_info_name.GetComponent<SysFontText>().Text = msystem.TextLoad(356);
        }
        else if (item_type.Equals("1"))
        {
            if (item_id.Equals("1"))
            {
                tmp_sprite.SetSprite("icon_coin_04");
                Object_info_name.GetComponent<SysFontText>().Text = msystem.TextLoad(87);
            }
            else if (item_id.Equals("2"))
            {
                tmp_sprite.SetSprite("icon_star_05");
                Object_info_name.GetComponent<SysFontText>().Text = msystem.TextLoad(88);
            }

            Object_info_no.GetComponent<SysFontText>().Text = msystem.TextLoad(356);
            Object_info_title.GetComponent<SysFontText>().Text = get_count;
        }
        else if (item_type.Equals("2"))
        {
            if (item_id.Equals("140"))
            {
                tmp_sprite.SetSprite("icon_water_01");
                Object_info_no.GetComponent<SysFontText>().Text = msystem.TextLoad(356);
                Object_info_title.GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(357), get_count);
                Object_info_name.GetComponent<SysFontText>().Text = msystem.TextLoad(90);
            }
            else if (item_id.Equals("141"))
            {
                tmp_sprite.SetSprite("icon_ticket_141");
                Object_info_no.GetComponent<SysFontText>().Text = msystem.TextLoad(356);
                Object_info_title.GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(357), get_count);
                Object_info_name.GetComponent<SysFontText>().Text = msystem.TextLoad(387);
            }
            else if (item_id.Equals("142"))
            {
                tmp_sprite.SetSprite("icon_ticket_142");
                Object_info_no.GetComponent<SysFontText>().Text = msystem.TextLoad(356);
                Object_info_title.GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(357), get_count);
                Object_info_name.GetComponent<SysFontText>().Text = msystem.TextLoad(388);
            }
        }
        else if (item_type.Equals("9"))
        {
            getDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", item_id)[0];
            tmp_sprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, getDB["sprite"]);
            tmp_sprite.scale = new Vector3(1.5f, 1.5f, 1.0f);

            Object_info_no.GetComponent<SysFontText>().Text = msystem.TextLoad(356);
            Object_info_title.GetComponent<SysFontText>().Text = string.Empty;
            Object_info_name.GetComponent<SysFontText>().Text = getDB["name"];
        }
        else
        {
            tmp_sprite.SetSprite("UI_present_icon");
            Object_info_no.GetComponent<SysFontText>().Text = string.Empty;
            Object_info_title.GetComponent<SysFontText>().Text = msystem.TextLoad(356);
            Object_info_name.GetComponent<SysFontText>().Text = string.Empty;
        }

        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(11);
        // Cleared so no voice is looked up for items.
        load_asset = false;
        GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
    }
    #endregion

    /// <summary>
    /// Fetches a voice only after a mandrake was loaded and when its voice_detail is not "-". The
    /// bundle is "{voice_detail}.unity3d".
    /// </summary>
    private void SetVoiceAsset()
    {
        if (load_asset == true)
        {
            if (getDB["voice_detail"].Equals("-") == false)
            {
                GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("{0}.unity3d", getDB["voice_detail"]), LoadVoiceAsset);
            }
        }
    }

    /// <summary>
    /// Loads the clip whose name equals voice_detail. The bundle is kept for unloading even when no
    /// clip is found, and a found clip plays on a new channel at the sound-effect volume.
    /// </summary>
    private void LoadVoiceAsset(AssetBundle tmp_AssetBundle)
    {
        AudioClip tmp_clip = tmp_AssetBundle.Load(getDB["voice_detail"]) as AudioClip;

        voice_asset = tmp_AssetBundle;

        if (tmp_clip != null)
        {
            int newChannel = SoundManager.GetSingleton().PlayClip(tmp_clip, false, 0);
            SoundManager.GetSingleton().SetVolume(newChannel, Memory.Instance.VolumeSE);
        }
    }

    /// <summary>
    /// Plays sound 2 and asks the FSM to close the window.
    /// </summary>
    private void CloseWin()
    {
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
        GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
    }

    /// <summary>
    /// Unload(true) also destroys objects loaded from each bundle, including the sprite collection
    /// in use.
    /// </summary>
    private void UnloadAsset()
    {
        if (voice_asset != null)
        {
            voice_asset.Unload(true);
        }

        if (Memory.Instance.get_AssetBundle_MandrakeDetail != null)
        {
            Memory.Instance.get_AssetBundle_MandrakeDetail.Unload(true);
        }
    }

    private void ResetBackbutton()
    {
        Memory.Instance.BackButton = false;
    }

    /// <summary>
    /// Releases the bundles for every type, but only a plain "mandrake" view shows loading and
    /// starts the sprinkler's reduce-time lookup.
    /// </summary>
    public void AcceptRain()
    {
        UnloadAsset();

        if (set_type.Equals("mandrake"))
        {
            GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
            GameObject.Find("0_Sprinkler").GetComponent<Garden_item_sprinker>().FindNewReduceTime();
            GameObject.Find("mainControl").GetComponent<Main_Control>().Show_New_Info = false;
        }
    }

    /// <summary>
    /// When the Twitter app is present (checked by Android package or URL scheme), opens the
    /// screenshot screen and passes the settings with the three current label texts. This relies on
    /// the settings having been built, which happens only for show_type 0, when the button is
    /// visible.
    /// </summary>
    public void OnTouchPostTwitter()
    {
        if (script_bridge_Util.IsAppInstalled("com.twitter.android", "twitter://"))
        {
            Main_Control.GetInstance().ShowSnsScreenShot(true);
            GameObject tweet_commit = Main_Control.GetInstance().GetSnsScreenShotObject();

            TwitterImageCommitter committer = tweet_commit.GetComponent<TwitterImageCommitter>();

            twitterImageCommitSettings.CategoryText = Object_info_no.GetComponent<SysFontText>().Text;
            twitterImageCommitSettings.GroupText = Object_info_title.GetComponent<SysFontText>().Text;
            twitterImageCommitSettings.NameText = Object_info_name.GetComponent<SysFontText>().Text;

            committer.Do(twitterImageCommitSettings);
        }
        else
        {
            // Without the app, Android and iPhone both ask to install it, with the confirm and
            // cancel handlers named on this object. Other platforms only log.
            if (Application.platform == RuntimePlatform.Android)
            {
                Main_Control.GetInstance().Confirm(
                    msystem.TextLoad(456),
                    msystem.TextLoad(3),
                    gameObject,
                    "OnInstallTwitterConfirm",
                    "OnInstallTwitterCancel",
                    true);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Main_Control.GetInstance().Confirm(
                    msystem.TextLoad(456),
                    msystem.TextLoad(3),
                    gameObject,
                    "OnInstallTwitterConfirm",
                    "OnInstallTwitterCancel",
                    true);
            }
            else
            {
                Debug.Log("post twitter");
            }
        }
    }

    /// <summary>
    /// Opens the store link read from settings for the current platform.
    /// </summary>
    public void OnInstallTwitterConfirm()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL(msystem.SettingLoad("url_twitter_android"));
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL(msystem.SettingLoad("url_twitter_ios"));
        }
        else
        {
            Debug.Log("post twitter");
        }
    }

    /// <summary>
    /// Empty target so the confirm dialog has a cancel callback to call.
    /// </summary>
    public void OnInstallTwitterCancel()
    {
    }
}
