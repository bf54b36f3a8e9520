/*
 * Shows a paged tutorial window. ShowWindow looks up the tutorial's key, loads its detail rows
 * into getDB and shows page 0. Each DetailNext call advances one page until the last. After the
 * last page, Tutorail_End shows that page's tip, sends the stored message with the tutorial id
 * back to the caller, and closes the window. Opening and closing go through events on the attached
 * state machine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_Main : MonoBehaviour
{

    public SysFontText label_text;
    public SysFontText label_name;
    public tk2dBaseSprite obj_chara_sprite;
    public GameObject btn_close;
    private GameObject get_send_obj;
    private string get_send_msg;
    private string now_tutorial_id;
    private int now_page;
    private int set_tuto_id;
    private string set_tip_msg;
    /// <summary>
    /// ViewDetail reads rows by page number from 0 to Count-1, so the detail rows must be keyed
    /// over that range.
    /// </summary>
    private Dictionary<int, Dictionary<string, string>> getDB = new Dictionary<int, Dictionary<string, string>>();

    public void ShowWindow(int tuto_id, GameObject send_obj, string send_msg, int z_depth)
    {
        base.GetComponent<UIPanel>().depth = z_depth;
        this.get_send_obj = send_obj;
        this.get_send_msg = send_msg;
        this.now_page = 0;
        // Only the first matching list row is used; indexing [0] throws KeyNotFoundException if no
        // row has this id.
        Dictionary<int, Dictionary<string, string>> tutorial_info = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_tutorial_list", "id", tuto_id.ToString());
        this.set_tuto_id = tuto_id;
        this.getDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_tutorial_detail", "key", tutorial_info[0]["key"]);
        this.ViewDetail();
        base.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
    }

    private void CloseWin()
    {
        base.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
    }

    private void ViewDetail()
    {
        // "-" marks an empty field. With no image, the sprite is hidden by scaling it to zero
        // rather than deactivating it.
        if (this.getDB[this.now_page]["cutin_image"] == "-")
        {
            this.obj_chara_sprite.transform.localScale = new Vector3(0f, 0f, 0f);
        }
        else
        {
            this.obj_chara_sprite.transform.localScale = new Vector3(1f, 1f, 1f);
            this.obj_chara_sprite.SetSprite(this.getDB[this.now_page]["cutin_image"]);
        }
        if (this.getDB[this.now_page]["cutin_fx"] != "-")
        {
            this.obj_chara_sprite.GetComponent<PlayMakerFSM>().Fsm.Event(this.getDB[this.now_page]["cutin_fx"]);
        }
        else
        {
            this.obj_chara_sprite.GetComponent<PlayMakerFSM>().Fsm.Event("default");
        }
        this.label_name.Text = this.getDB[this.now_page]["name"];
        // The data stores line breaks as the literal text /n, which is turned into real newlines
        // here.
        this.label_text.Text = this.getDB[this.now_page]["text"].Replace("/n", System.Environment.NewLine);
        // Each page overwrites the tip, so Tutorail_End shows the last page's tip.
        this.set_tip_msg = this.getDB[this.now_page]["tip"].Replace("/n", System.Environment.NewLine);
        if (Memory.Instance.VoicePlayState && this.getDB[this.now_page]["voice"] != "-")
        {
            GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_Tutorial(this.getDB[this.now_page]["voice"]);
        }
    }

    private void DetailNext()
    {
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
        // Example with 3 rows: pages 0 and 1 advance. At page 2, 2 > 2 fails and the tutorial
        // ends.
        if (this.getDB.Count - 1 > this.now_page)
        {
            this.now_page++;
            this.ViewDetail();
        }
        else
        {
            this.Tutorail_End();
        }
    }

    private void Tutorail_End()
    {
        btn_close.SetActive(false);
        if (this.set_tip_msg != "-")
        {
            GameObject.Find("mainControl").GetComponent<Main_Control>().Notifi(this.set_tip_msg, 30f);
        }
        // The receiver gets the int tutorial id, not the key.
        this.get_send_obj.SendMessage(this.get_send_msg, this.set_tuto_id, SendMessageOptions.DontRequireReceiver);
        this.CloseWin();
    }
}
