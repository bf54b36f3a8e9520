using System;
using System.Collections.Generic;
using UnityEngine;

public class title_notice : MonoBehaviour
{
    public GameObject notice_view_btn;
    public GameObject notoday_check;
    private int notice_no_now;
    private bool check_notoday;

    private Dictionary<int, Dictionary<string, string>> getDB;

    /// <summary>
    /// A check of 0 shows the not-today toggle, seeded from the current flag. Any other value hides
    /// it.
    /// </summary>
    public void ViewStart(int check = 0)
    {
        if (check == 0)
        {
            this.notoday_check.GetComponent<UIToggle>().startsActive = this.check_notoday;
        }
        else
        {
            this.notoday_check.SetActive(false);
        }
        this.getDB = new Dictionary<int, Dictionary<string, string>>();
        this.notice_no_now = 0;
        // Rows are read by key from 0 up to Count - 1, with notice_no_now as the position.
        this.getDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_notice_image", "device", "android");
        this.ReloadTexture(this.notice_no_now);
    }

    public void ReloadTexture(int notice_no)
    {
        // A row without an image is skipped, moving on to the next row.
        if (this.getDB[notice_no]["notice_image"] != "-")
        {
            // This test reads notice_no_now, while the rest of the method reads notice_no.
            if (this.getDB[this.notice_no_now]["link_url"] == "-")
            {
                string notice_image = string.Format("{0}/{1}/{2}.png", Memory.Instance.serverUrl_Resource, msystem.SettingDevLoad("NoticeResourceFolder"), this.getDB[notice_no]["notice_image"]);
                base.GetComponent<WebImageDownLoader>().Load(notice_image, new WebImageDownLoader.delegate_RecProc(this.dlg_ReloadTexture), new WebImageDownLoader.delegate_Fail(this.dlg_Fail));
            }
            else if (this.getDB[notice_no]["type"] == "store")
            {
                // Store notices are skipped when the ver_aos setting equals the client version, so
                // only clients whose versions differ see them.
                if (msystem.SettingLoad("ver_aos") == msystem.SettingDevLoad("Version_client"))
                {
                    this.NextLoadNotice();
                }
                else
                {
                    string notice_image = string.Format("{0}/{1}/{2}.png", Memory.Instance.serverUrl_Resource, msystem.SettingDevLoad("NoticeResourceFolder"), this.getDB[notice_no]["notice_image"]);
                    base.GetComponent<WebImageDownLoader>().Load(notice_image, new WebImageDownLoader.delegate_RecProc(this.dlg_ReloadTexture), new WebImageDownLoader.delegate_Fail(this.dlg_Fail));
                }
            }
            else
            {
                string notice_image = string.Format("{0}/{1}/{2}.png", Memory.Instance.serverUrl_Resource, msystem.SettingDevLoad("NoticeResourceFolder"), this.getDB[notice_no]["notice_image"]);
                base.GetComponent<WebImageDownLoader>().Load(notice_image, new WebImageDownLoader.delegate_RecProc(this.dlg_ReloadTexture), new WebImageDownLoader.delegate_Fail(this.dlg_Fail));
            }
        }
        else
        {
            this.NextLoadNotice();
        }
    }

    private void dlg_Fail(string arg_error)
    {
        // Destroys the whole notice object. No later rows are tried after a download failure, and
        // the end of the list arrives here too.
        UnityEngine.Object.Destroy(base.gameObject);
    }

    private void dlg_ReloadTexture(Texture2D arg_Texture)
    {
        // The link button is shown only for rows that have a link_url.
        if (this.getDB[this.notice_no_now]["link_url"] == "-")
        {
            this.notice_view_btn.SetActive(false);
        }
        else
        {
            this.notice_view_btn.SetActive(true);
        }
        base.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmTexture("Texture").Value = arg_Texture;
        base.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
    }

    public void CloseWin()
    {
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
        // The not-today date is saved only on close, and only when the flag is set.
        if (this.check_notoday)
        {
            this.SaveNoToday();
        }
        base.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
    }

    public void NextLoadNotice()
    {
        // Past the last row, the sequence ends through the failure path, which destroys this
        // object.
        this.notice_no_now++;
        if (this.notice_no_now < this.getDB.Count)
        {
            this.ReloadTexture(this.notice_no_now);
        }
        else
        {
            this.dlg_Fail("notice_end");
        }
    }

    private void LinkNoticeBtn()
    {
        this.CloseWin();
    }

    private void LinkNoticeImage()
    {
        // Touching the image opens the link only when img_touch is "1". Otherwise it closes, like
        // the button.
        if (this.getDB[this.notice_no_now]["link_url"] != "-" && this.getDB[this.notice_no_now]["img_touch"] == "1")
        {
            GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
            UnityEngine.Application.OpenURL(this.getDB[this.notice_no_now]["link_url"]);
        }
        else
        {
            this.CloseWin();
        }
    }

    public void OnTouchUrlBtn()
    {
        if (this.getDB[this.notice_no_now]["link_url"] != "-")
        {
            GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
            UnityEngine.Application.OpenURL(this.getDB[this.notice_no_now]["link_url"]);
        }
        else
        {
            this.CloseWin();
        }
    }

    public void notToday()
    {
        if (this.check_notoday)
        {
            this.check_notoday = false;
        }
        else
        {
            this.check_notoday = true;
        }
        // Writes the flag back so the checkbox matches it after each tap.
        this.notoday_check.GetComponent<UIToggle>().value = this.check_notoday;
    }

    private void SaveNoToday()
    {
        // Local date as year-month-day. Months and days below 10 get no leading zero.
        string strInBox = String.Format("{0}-{1}-{2}", System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
        Save.SaveString("todaynotice", strInBox);
    }
}
