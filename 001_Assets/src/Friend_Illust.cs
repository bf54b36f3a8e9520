/*
 * Loads the illustration image for one friend slot, either from the local cache or by a fresh
 * download, and hands it to the slot's PlayMakerFSM. A version string saved per illustration id
 * decides between the cached copy and a download, and it is updated only after a download
 * succeeds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Friend_Illust : MonoBehaviour {

    string illust_ver;
    /// <summary>
    /// Kept until the download callback so dlg_ReloadTexture_NewDownload saves the version under
    /// the id that was requested.
    /// </summary>
    string set_illust_id;

    public void LoadTextureIllustFriend (string illust_id) {
        set_illust_id = illust_id;
        string filename = string.Empty;
        // Id "0" uses a fixed file name, and its version comes from the settings.
        if (illust_id == "0") {
            filename = "illust_avata_0";
            illust_ver = msystem.SettingLoad ("illust_0_ver");
        } else {
            Dictionary<int, Dictionary<string, string>> _data = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData ("db_illust_list_v2", "id", illust_id);
            filename = _data [0] ["illust_avata"];
            illust_ver = _data [0] ["ver"];
        }

        string tmp_SavePath = "file://" + Application.persistentDataPath + "/" + filename + ".png";

        // The random RKey, from 0 to 99999, makes the CDN URL differ from one request to the next.
        string tmp_CDN_Path = Memory.Instance.serverUrl_Resource + "/" + msystem.SettingDevLoad ("AssetBundlesFolder") + "/Illust_Friend/" + filename + ".png?RKey=" + UnityEngine.Random.Range (0, 100000);

        // 버전 체크해서 다르면 다시 받기
        if (illust_ver == Load.LoadString ("DOWNLOADILLUSTFRIENDVER" + illust_id)) {
            this.GetComponent<WebImageDownLoader>().Load_Cache(filename, tmp_SavePath, tmp_CDN_Path, dlg_ReloadTexture, dlg_Fail);
        } else {
            this.GetComponent<WebImageDownLoader>().LoadToSave(filename, tmp_SavePath, tmp_CDN_Path, dlg_ReloadTexture_NewDownload, dlg_Fail);
        }
    }
    void dlg_Fail (string arg_error) {
        // On failure the whole illustration object is destroyed.
        Destroy (this.gameObject);
    }

    void dlg_ReloadTexture (Texture2D arg_Texture) {
        this.GetComponent<PlayMakerFSM> ().Fsm.Variables.GetFsmTexture ("texture").Value = arg_Texture;
        this.GetComponent<PlayMakerFSM> ().Fsm.Event ("set_illust");
    }

    void dlg_ReloadTexture_NewDownload (Texture2D arg_Texture) {
        Save.SaveString ("DOWNLOADILLUSTFRIENDVER" + set_illust_id, illust_ver);
        this.GetComponent<PlayMakerFSM> ().Fsm.Variables.GetFsmTexture ("texture").Value = arg_Texture;
        this.GetComponent<PlayMakerFSM> ().Fsm.Event ("set_illust");
    }
}
