/*
 * Runs the garden sprinkler. It gathers the flower objects of every open pot, reads the
 * sprinkler's stored cooldown, and polls each frame until the ready time passes, then starts its
 * animation and particles. A tap while ready asks the server to shorten the flowers' grow times,
 * rewrites each flower's stored times and reloads it, then resets the cooldown and plays rain. A
 * tap while not ready opens the item info window. FindNewReduceTime sends a similar request with a
 * different type and amount, and it leaves the cooldown alone.
 */
using System;
using System.Collections.Generic;
using Syderex.CodeExtensions;
using OwlDataAssetComponent;
using UnityEngine;
public class Garden_item_sprinker : MonoBehaviour
{
    /// <summary>
    /// Filled in pot order with four flowers per open pot. The result handlers index it by the
    /// server's podid minus one.
    /// </summary>
    public List<GameObject> flowerList = new List<GameObject>();
    public ParticleSystem fx_splinker;
    private int totalTime;
    private DateTime rainTime;
    private DateTime nTime;
    private TimeSpan cTime;
    /// <summary>
    /// True once the ready time has passed; it decides what a tap does.
    /// </summary>
    private bool resetOk;
    /// <summary>
    /// Once true, Update stops polling. It is set back to false after a reset or a failure.
    /// </summary>
    private bool nowFull;
    private tk2dSprite _water;
    private int prevHour;
    Dictionary<string, string> getDB = new Dictionary<string, string>();

    void Start()
    {
        // Pots 1 to 5 are checked, each adding "Flower1" to "Flower4" when its setting is "1". If
        // pots 1 and 2 are open, the list holds 8 entries, with pot 1's flowers at 0 to 3.
        for (int i = 1; i <= 5; i++)
            if (msystem.SettingLoad("pot" + i + "_system_open") == "1")
            {
                GameObject pot = GameObject.Find("Pot" + i).gameObject;
                for (int v = 1; v <= 4; v++)
                    flowerList.Add(pot.transform.FindChild("Flower" + v).gameObject);
            }

        nowFull = false;
        fx_splinker.enableEmission = false;
        LoadGardenItem();
    }

    public void LoadGardenItem()
    {
        // Readiness is cleared so a reload only shows ready again after ShowRainTime confirms the
        // time has passed.
        resetOk = false;
        string[] cool = msystem.LoadCoolTime((int)GardenItemType.Sprinkler);
        // With no stored record, a cooldown is created with item 1 and read again.
        if (cool == null)
        {
            msystem.ResetCoolTime((int)GardenItemType.Sprinkler, 1);
            cool = msystem.LoadCoolTime((int)GardenItemType.Sprinkler);
        }

        // Index 2 of the record is the ready time, and index 3 is the garden item's database id,
        // which supplies the reduce and regen values.
        rainTime = DateTime.Parse(cool[2]);
        getDB = OwlDataAssetManager.Instance.FindData("db_garden_items", "id", cool[3])[0];

        // A saved sprinkler image overrides the database "image" column.
        string sprinklerImage = Load.LoadString((new SimpleAES()).Encrypt("KEY-SprinkerImage"));
        if (!string.IsNullOrEmpty(sprinklerImage))
            sprinklerImage = (new SimpleAES()).Decrypt(sprinklerImage);
        else
            sprinklerImage = getDB["image"];

        //모양
        GetComponent<tk2dBaseSprite>().SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, sprinklerImage);

        ShowRainTime();
    }

    void ShowRainTime()
    {
        nTime = System.DateTime.Now;
        // Zero or negative means ready. With a ready time of 12:00:00 and a current time of
        // 12:00:05, the span is -5 seconds, so the sprinkler turns ready.
        cTime = rainTime - nTime;

        if (cTime.TotalSeconds <= 0)
        {
            resetOk = true;
            nowFull = true;
            GetComponent<PlayMakerFSM>().Fsm.Event("start_ani");
            fx_splinker.enableEmission = true;
        }
    }

    void Update()
    {
        if (!nowFull)
            ShowRainTime();
    }

    public void RainBtnTouch()
    {
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(SE_SYSTEM_NUMBER.normal);

        // While ready, the pot panel check decides between sending the request and showing an
        // alert. While not ready, the item info window opens for the stored item id.
        if (resetOk)
        {
            if (GameObject.Find("Garden_Pot").GetComponent<Garden_Pot_panel>().CheckPotAllFlowerGrowComplete())
            {
                GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
                SetReduceTime();
            }
            else
                GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad((int)Txt.garden_name_3), msystem.TextLoad((int)Txt.common_ok), 0, string.Empty);
        }
        else
            GameObject.Find("sceneControl").gameObject.GetComponent<sceneControl>().Open_Garden_ItemInfo(
                this.gameObject, 
                msystem.LoadCoolTime((int)GardenItemType.Sprinkler)[3].ToInt());
    }

    public void SetReduceTime()
    {
        string url = Memory.Instance.serverUrl + "/ajax_ReduceTime_v2.aspx";

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("user_key", Memory.Instance.userkey);
        param.Add("uuid", Memory.Instance.uuid);
        param.Add("reduce_time", getDB["reduce_time"]);
        param.Add("type", "1");

        // Regen time is multiplied by 60 before sending, so a regen of 30 is sent as "1800".
        string tmpScalarNumber = ((getDB["regen_time"].ToInt() * 60).ToString());
        param.Add("next_sprinkler_time", tmpScalarNumber);



        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ReduceTimeResult>(url, param, RainTimeAccept, Fail_Connect);
    }

    /// <summary>
    /// The stored cooldowns are resynced, and polling resumes so readiness is re-evaluated from the
    /// synced data.
    /// </summary>
    void Fail_Connect(int result, string message)
    {
        GameObject.Find("sceneControl").GetComponent<sceneControl>().SyncCooltimeData();
        nowFull = false;
    }

    void RainTimeAccept(ReduceTimeResult reduce)
    {
        // Reads as many server entries as the "use_flower_count" setting says. Each flower's start
        // time is set to now minus its rest time, so a rest time of 600 puts the start 10 minutes
        // ago. Flower data is applied before is_success is checked.
        for (int i = 0; i < msystem.SettingLoad("use_flower_count").ToInt(); i++)
        {
            string potNum = reduce.flowerDatas[i].pod_key.ToString();
            string flowerNum = reduce.flowerDatas[i].podid.ToString();
            int flowerID = reduce.flowerDatas[i].mandrakeid;
            int rare = reduce.flowerDatas[i].rare;
            int seedType = reduce.flowerDatas[i].seedtype;
            int endTime = reduce.flowerDatas[i].endtime_scalar;
            string endTimeOrg = reduce.flowerDatas[i].endtime_scalar_origin.ToString();
            int restTime = reduce.flowerDatas[i].resttime;

            var currentTime = DateTime.Now; 
            currentTime = currentTime.AddSeconds( (restTime*-1) );
            msystem.ChangeFlowerTime(potNum, flowerNum, currentTime.ToString(), endTime, flowerID, rare, seedType, endTimeOrg); 

            flowerList[Convert.ToInt32(flowerNum) - 1].GetComponent<Garden_Flower>().LoadFlower();
        }

        if(reduce.is_success){
            ResetCoolTimeData();
        }else{
            Fail_Connect(0, "error");
        }
        
    }

    void ResetCoolTimeData()
    {
        // The cooldown is reset with the same item id, then reloaded, which gives a new ready time
        // and clears resetOk before polling is re-enabled.
        msystem.ResetCoolTime((int)GardenItemType.Sprinkler, msystem.LoadCoolTime((int)GardenItemType.Sprinkler)[3].ToInt());

        LoadGardenItem();
        nowFull = false;
        GetComponent<PlayMakerFSM>().Fsm.Event("stop_ani");
        fx_splinker.enableEmission = false;
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        RainFx();
    }

    void RainFx()
    {
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(SE_SYSTEM_NUMBER.garden_sprinkler);
        GameObject.Find("effectControl").GetComponent<effectControl>().Fx_Rain();
    }

    #region 새로운 아이템 활성화시 타임리듀스
    /// <summary>
    /// Uses type "4" and the "new_mandrake_rain_time" setting as the amount, and sends no next
    /// sprinkler time.
    /// </summary>
    public void FindNewReduceTime()
    {
        string url = Memory.Instance.serverUrl + "/ajax_ReduceTime_v2.aspx";

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("user_key", Memory.Instance.userkey);
        param.Add("uuid", Memory.Instance.uuid);
        param.Add("reduce_time", msystem.SettingLoad("new_mandrake_rain_time"));
        param.Add("type", "4");

        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ReduceTimeResult>(url, param, FindNewReduceTimeAccept, Fail_Connect_Rain);
    }

    /// <summary>
    /// Used only for network failure of FindNewReduceTime; it closes loading and shows a warning.
    /// </summary>
    void Fail_Connect_Rain(int result, string message)
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad((int)Txt.waring_4), msystem.TextLoad((int)Txt.common_ok), 0, string.Empty);
    }

    void FindNewReduceTimeAccept(ReduceTimeResult reduce)
    {
        for (int i = 0; i < msystem.SettingLoad("use_flower_count").ToInt(); i++)
        {
            string potNum = reduce.flowerDatas[i].pod_key.ToString();
            string flowerNum = reduce.flowerDatas[i].podid.ToString();
            int flowerID = reduce.flowerDatas[i].mandrakeid;
            int rare = reduce.flowerDatas[i].rare;
            int seedType = reduce.flowerDatas[i].seedtype;
            int endTime = reduce.flowerDatas[i].endtime_scalar;
            string endTimeOrg = reduce.flowerDatas[i].endtime_scalar_origin.ToString();
            int restTime = reduce.flowerDatas[i].resttime;

            var currentTime = DateTime.Now;
            currentTime = currentTime.AddSeconds((restTime * -1));
            msystem.ChangeFlowerTime(potNum, flowerNum, currentTime.ToString(), endTime, flowerID, rare, seedType, endTimeOrg);

            flowerList[Convert.ToInt32(flowerNum) - 1].GetComponent<Garden_Flower>().LoadFlower();
        }

        // Success only plays the rain effect without touching the sprinkler's cooldown. An
        // unsuccessful result goes to the sprinkler's resync handler, not to Fail_Connect_Rain.
        if (reduce.is_success)
        {
            GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
            RainFx();
        }
        else
        {
            Fail_Connect(0, "error");
        }
    }
    #endregion 
}
