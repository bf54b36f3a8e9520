/*
 * Harvests the mandrake growing in a garden pot and plants the next one with a single server call.
 * GetMandrake shows a waiting effect, reads the parent pot's cool-time record and calls
 * HarvestFlower. HarvestFlower builds the request from the stored flower record, rolls the next
 * plant's id, rarity and grow time on the client, and posts it. SaveServerComplete stores the
 * returned next-flower record, credits coins and the mandrake count, and plays voice, effects and
 * notices; Fail_Connect shows an alert instead. Both end by re-enabling touch on the
 * Garden_Flower, reloading it and hiding the wait effect, whose active state is the busy flag
 * GetMandrake checks.
 */
using System;
using System.Collections.Generic;
using OwlDataAssetComponent;
using Syderex.CodeExtensions;
using UnityEngine;

public class Garden_Harvest : MonoBehaviour
{
    private void Start()
    {
        // Controllers are found by scene object name, so each named object must exist when this
        // component starts.
        this._sceneControl = GameObject.Find("sceneControl").GetComponent<sceneControl>();
        this._mainControl = GameObject.Find("mainControl").GetComponent<Main_Control>();
        this._soundControl = GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>();
        // One wait effect is built per flower, parented to it 100 units up and 6 units lower in z,
        // and reused for every harvest.
        this.waitFX = (GameObject) UnityEngine.Object.Instantiate(this._sceneControl.obj_FlowerWaitFx, new Vector3(0f, 0f, 0f), Quaternion.identity);
        this.waitFX.transform.parent = base.transform;
        this.waitFX.transform.localPosition = new Vector3(0f, 100f, -6f);
        // It stays hidden until GetMandrake runs, and GetMandrake refuses to start while it is
        // active.
        this.waitFX.SetActive(false);
    }

    /// <summary>
    /// Garden_Harvest_All calls this for each checked flower. A second call while the wait effect
    /// is active is ignored, so no second request is sent for this flower before the first reply
    /// arrives.
    /// </summary>
    public void GetMandrake(int Flower_id)
    {
        if (!this.waitFX.activeSelf)
        {
            this.FlowerID = Flower_id;
            // The parent Garden_Pot's index is mapped through Memory.Instance.pot_id to a
            // cool-time key. GetNextMandrakeID reads element 3 of the returned array, and
            // HarvestFlower reads elements 2 and 4.
            this.PotCoolTime = msystem.LoadCoolTime(Memory.Instance.pot_id[base.transform.parent.GetComponent<Garden_Pot>().Pot_id]);
            this._soundControl.PlaySE_ID(8);
            this.waitFxPos = base.transform.position;
            this.waitFxPos.y += 100f;
            this.waitFxPos.z -= 5f;
            this.waitFX.SetActive(true);
            // The effect's FSM is told which flower it belongs to through its FlowerObj variable.
            this.waitFX.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmGameObject("FlowerObj").Value = base.gameObject;
            // This must come after FlowerID and PotCoolTime are set, because HarvestFlower and
            // GetNextMandrakeID read both.
            this.HarvestFlower();
        }
    }

    /// <summary>
    /// Takes the first db_seed_list row whose item_id equals PotCoolTime[3]. Columns mid_1 to mid_3
    /// give three candidate ids and mid_prob_1 to mid_prob_3 their weights; ProbCalc2 picks one and
    /// the pick is parsed back to an int.
    /// </summary>
    private int GetNextMandrakeID()
    {
        Dictionary<int, Dictionary<string, string>> seedDB = OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", this.PotCoolTime[3]);
        string[] items = new string[3];
        int[] probs = new int[3];
        for (int i = 0; i < 3; i++)
        {
            items[i] = seedDB[0][string.Format("mid_{0}", i + 1)];
            probs[i] = seedDB[0][string.Format("mid_prob_{0}", i + 1)].ToInt();
        }
        return new ProbCalc2(items, probs).GetNext().ToInt();
    }

    /// <summary>
    /// Returns a rare id whose parent_id is the given normal id, or 0 when no row qualifies. A row
    /// qualifies when its check_rare_id is "0", or when the player already owns at least one of the
    /// rare mandrake it names (GetMandCount with type 1). Rows are read by keys 0 to Count-1, and a
    /// qualifying row keeps its own index in items and probs.
    /// </summary>
    private int GetRareMandrakeID(int a_normal_ID)
    {
        Dictionary<int, Dictionary<string, string>> dictionary = OwlDataAssetManager.Instance.FindData("db_mand_list_rare", "parent_id", a_normal_ID.ToString());
        string[] items = new string[dictionary.Count];
        int[] probs = new int[dictionary.Count];
        int count = 0;
        for (int i = 0; i < dictionary.Count; i++)
        {
            if (dictionary[i]["check_rare_id"] == "0")
            {
                items[i] = dictionary[i]["id"];
                probs[i] = dictionary[i]["prob"].ToInt();
                count++;
            }
            else if (msystem.GetMandCount(1, dictionary[i]["check_rare_id"].ToInt()) > 0)
            {
                items[i] = dictionary[i]["id"];
                probs[i] = dictionary[i]["prob"].ToInt();
                count++;
            }
        }
        // With no qualifying row, the caller falls back to the normal plant.
        if (count > 0)
        {
            return new ProbCalc2(items, probs).GetNext().ToInt();
        }
        return 0;
    }

    /// <summary>
    /// Element 0 of the stored flower record is the pod key, element 3 is the plant being
    /// harvested, and element 4 selects its table ("0" normal, "1" rare). An id of "0" gets no
    /// voice, a table key of "0" and zero coins.
    /// </summary>
    private void HarvestFlower()
    {
        string[] flowerTime = msystem.LoadFlowerTime(this.FlowerID.ToString());
        string url = Memory.Instance.serverUrl + "/ajax_Harvest_v3.aspx";
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uuid", Memory.Instance.uuid);
        param.Add("user_key", Memory.Instance.userkey);
        param.Add("pod_key", flowerTime[0]);
        param.Add("pod_id", this.FlowerID.ToString());
        param.Add("harvest_id", flowerTime[3]);
        param.Add("harvest_rare", flowerTime[4]);
        param.Add("harvest_total_count", "1");
        param.Add("mandrake_table_type", flowerTime[4]);
        // The voice is chosen before the request so SaveServerComplete can play it. An id of "0"
        // stores the text "null", and a table value other than "0" or "1" leaves the previous
        // voice in place.
        if (flowerTime[3] == "0")
        {
            this.HarvestMandrakeVoice = "null";
        }
        else if (flowerTime[4] == "0")
        {
            this.HarvestMandrakeVoice = OwlDataAssetManager.Instance.GetDataById("db_mand_list_normal", "voice", flowerTime[3]);
        }
        else if (flowerTime[4] == "1")
        {
            this.HarvestMandrakeVoice = OwlDataAssetManager.Instance.GetDataById("db_mand_list_rare", "voice", flowerTime[3]);
        }
        if (flowerTime[3] == "0")
        {
            param.Add("mandrake_table_key", "0");
            param.Add("inc_money", "0");
        }
        else
        {
            param.Add("mandrake_table_key", msystem.GetMandrakeTableKey(flowerTime[4].ToInt(), flowerTime[3].ToInt()));
            param.Add("inc_money", msystem.GetMandrakeData(flowerTime[4], flowerTime[3])["coin"]);
        }
        param.Add("inc_heart_exp", "0");
        param.Add("max_heart_exp", "100");
        // The next plant is decided here on the client and sent as next_id, next_rare and
        // next_endTime_scalar.
        int nextMandrakeID = this.GetNextMandrakeID();
        Dictionary<int, Dictionary<string, string>> nextMandDB = new Dictionary<int, Dictionary<string, string>>();
        // A rare roll is tried only once the normal plant is mastered. rare_chance is a percent
        // with decimals, scaled by 100 and compared with a draw from 1 to 10000. For example, 2.5
        // gives 250, so draws 1 to 250 (2.5%) try a rare.
        if (msystem.GetMandMasterCheck(nextMandrakeID))
        {
            int rareChance = (int) (OwlDataAssetManager.Instance.GetDataById("db_mand_list_normal", "rare_chance", nextMandrakeID.ToString()).ToSingle() * 100f);
            if (UnityEngine.Random.Range(1, 10001) <= rareChance)
            {
                int rareID = this.GetRareMandrakeID(nextMandrakeID);
                // If no rare candidate qualifies, the normal plant is used and next_rare is "0".
                if (rareID > 0)
                {
                    nextMandDB = OwlDataAssetManager.Instance.FindData("db_mand_list_rare", "id", rareID.ToString());
                    param.Add("next_rare", "1");
                }
                else
                {
                    nextMandDB = OwlDataAssetManager.Instance.FindData("db_mand_list_normal", "id", nextMandrakeID.ToString());
                    param.Add("next_rare", "0");
                }
            }
            else
            {
                nextMandDB = OwlDataAssetManager.Instance.FindData("db_mand_list_normal", "id", nextMandrakeID.ToString());
                param.Add("next_rare", "0");
            }
        }
        else
        {
            nextMandDB = OwlDataAssetManager.Instance.FindData("db_mand_list_normal", "id", nextMandrakeID.ToString());
            param.Add("next_rare", "0");
        }
        // Grow time is in seconds, as SaveServerComplete adds it with AddSeconds. It is drawn from
        // garden_flower_growtime_min up to the row's time column times 60; the +1 is needed
        // because int Random.Range excludes its max. For example, min 300 and time 10 give 300 to
        // 600.
        int growTime = UnityEngine.Random.Range(msystem.SettingLoad("garden_flower_growtime_min").ToInt(), nextMandDB[0]["time"].ToInt() * 60 + 1);
        // The jabcho roll uses pot_jobcho_timelimit_prob_1 once the pot's finish time (element 2)
        // has passed and element 4 is "1", and pot_jobcho_timelimit_prob_2 otherwise. A setting of
        // 30 becomes 3000 against a draw of 0 to 9999, so 30% hit.
        if (((DateTime.Parse(this.PotCoolTime[2]) - DateTime.Now).TotalSeconds <= 0.0) && (this.PotCoolTime[4] == "1"))
        {
            if (UnityEngine.Random.Range(0, 10000) < (msystem.SettingLoad("pot_jobcho_timelimit_prob_1").ToInt() * 100))
            {
                // A hit sets the next id to "0", the same value HarvestFlower treats as nothing to
                // harvest. Grow time is then redrawn between the jabcho min and max settings,
                // inclusive.
                nextMandDB[0]["id"] = "0";
                growTime = UnityEngine.Random.Range(msystem.SettingLoad("pot_jabcho_grow_time_min").ToInt(), msystem.SettingLoad("pot_jabcho_grow_time_max").ToInt() + 1);
            }
        }
        else if (UnityEngine.Random.Range(0, 10000) < (msystem.SettingLoad("pot_jobcho_timelimit_prob_2").ToInt() * 100))
        {
            nextMandDB[0]["id"] = "0";
            growTime = UnityEngine.Random.Range(msystem.SettingLoad("pot_jabcho_grow_time_min").ToInt(), msystem.SettingLoad("pot_jabcho_grow_time_max").ToInt() + 1);
        }
        param.Add("next_id", nextMandDB[0]["id"]);
        param.Add("next_endTime_scalar", growTime.ToString());
        param.Add("next_seed_type", "0");
        // The reply goes to SaveServerComplete and transport errors go to Fail_Connect; the wait
        // effect stays up until one of them runs.
        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<HarvestResult_v2>(url, param, new HttpRequester_ForStructure.Response_Success_Function<HarvestResult_v2>(this.SaveServerComplete), new HttpRequester_ForStructure.Response_Error_Function(this.Fail_Connect));
    }

    /// <summary>
    /// Shows the generic error alert and restores the flower: touch is re-enabled, LoadFlower
    /// redraws the flower from stored data, and hiding the wait effect lets GetMandrake run again.
    /// SaveServerComplete also calls this when the reply reports no success.
    /// </summary>
    private void Fail_Connect(int result, string msg)
    {
        UnityEngine.Debug.Log("Fail_Connect");
        this._mainControl.Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
        base.GetComponent<Garden_Flower>().TouchedEnable = true;
        base.GetComponent<Garden_Flower>().LoadFlower();
        this.waitFX.SetActive(false);
    }

    private void SaveServerComplete(HarvestResult_v2 flowerData)
    {
        // The next-flower record is saved before is_success is checked, with its end time set to
        // now plus next_endTime_scalar seconds.
        msystem.SaveFlowerTime(flowerData.pod_key.ToString(), flowerData.pod_id.ToString(), DateTime.Now.AddSeconds((double) flowerData.next_endTime_scalar).ToString(), flowerData.next_id, flowerData.next_rare, flowerData.next_seed_type, flowerData.next_endTime_scalar.ToString());
        if (flowerData.is_success)
        {
            // When harvest_id is 0, nothing was collected and only the jabcho effect is spawned,
            // at the wait effect's offset.
            if (flowerData.harvest_id > 0)
            {
                msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, flowerData.inc_money, true);
                msystem.SaveMandrakeCount(flowerData.harvest_rare, flowerData.harvest_id, 1);
                GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(true);
                // Voice, pickup effect and notices run only while menu1 is the current menu; coins
                // and counts are stored in every case.
                if (Memory.Instance.SetMenu == "menu1")
                {
                    this._soundControl.PlaySE_Mandrake(this.HarvestMandrakeVoice);
                    Dictionary<string, string> mandrakeData = msystem.GetMandrakeData(flowerData.harvest_rare.ToString(), flowerData.harvest_id.ToString());
                    GameObject.Find("effectControl").GetComponent<effectControl>().Fx_Mandrake(base.gameObject.transform, mandrakeData["group"], mandrakeData["sprite"]);
                    // The count is read after SaveMandrakeCount has added this harvest, so the
                    // master notice fires when the new count equals master_count, for example on
                    // the 10th harvest when master_count is 10. Only normal plants (type 0) get
                    // it.
                    if ((flowerData.harvest_rare == 0) && (msystem.GetMandCount(flowerData.harvest_rare, flowerData.harvest_id) == msystem.GetMandrakeData("0", flowerData.harvest_id.ToString())["master_count"].ToInt()))
                    {
                        Dictionary<string, int> masterInfo = new Dictionary<string, int>();
                        masterInfo.Add("mand_type", flowerData.harvest_rare);
                        masterInfo.Add("mand_id", flowerData.harvest_id);
                        masterInfo.Add("info_type", 1);
                        this._mainControl.CheckNewFind.Push(masterInfo);
                    }
                    // A count of 1 means this is the first one collected, so a new-find notice is
                    // queued. When master_count is 1, both notices are pushed.
                    if (msystem.GetMandCount(flowerData.harvest_rare, flowerData.harvest_id) == 1)
                    {
                        Dictionary<string, int> newInfo = new Dictionary<string, int>();
                        newInfo.Add("mand_type", flowerData.harvest_rare);
                        newInfo.Add("mand_id", flowerData.harvest_id);
                        newInfo.Add("info_type", 0);
                        this._mainControl.CheckNewFind.Push(newInfo);
                    }
                }
            }
            else
            {
                this.waitFxPos = base.transform.position;
                this.waitFxPos.y += 100f;
                this.waitFxPos.z -= 5f;
                UnityEngine.Object.Instantiate(this._sceneControl.obj_FlowerJabchoFx, this.waitFxPos, Quaternion.identity);
            }
            base.GetComponent<Garden_Flower>().TouchedEnable = true;
            base.GetComponent<Garden_Flower>().LoadFlower();
            this.waitFX.SetActive(false);
        }
        else
        {
            this.Fail_Connect(0, "error");
        }
    }

    /// <summary>
    /// Asks the server for the current state of this flower's pod, keyed by the stored pod key. The
    /// reply goes to SyncSuccesFlower and errors go to Fail_Connect_Sync.
    /// </summary>
    private void SyncFlower()
    {
        string url = Memory.Instance.serverUrl + "/ajax_GetFlowerValue.aspx";
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("user_key", Memory.Instance.userkey);
        param.Add("uuid", Memory.Instance.uuid);
        param.Add("pod_key", msystem.LoadFlowerTime(this.FlowerID.ToString())[0]);
        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetFlowersResult>(url, param, new HttpRequester_ForStructure.Response_Success_Function<GetFlowersResult>(this.SyncSuccesFlower), new HttpRequester_ForStructure.Response_Error_Function(this.Fail_Connect_Sync));
    }

    /// <summary>
    /// Overwrites the local flower record with the server's values, then alerts and restores the
    /// flower as after a harvest.
    /// </summary>
    private void SyncSuccesFlower(GetFlowersResult result)
    {
        string pod_key = result.flower.pod_key.ToString();
        string podId = result.flower.podid.ToString();
        int mandrakeid = result.flower.mandrakeid;
        int rare = result.flower.rare;
        int seedType = result.flower.seedtype;
        int endtime = result.flower.endtime_scalar;
        string remaintime = result.flower.endtime_scalar_origin.ToString();
        int resttime = result.flower.resttime;
        DateTime now = DateTime.Now;
        // The stored time is now minus resttime seconds; for example, resttime 120 at 12:00:00
        // gives 11:58:00.
        now = now.AddSeconds((double) (resttime * -1));
        msystem.ChangeFlowerTime(pod_key, podId, now.ToString(), endtime, mandrakeid, rare, seedType, remaintime);
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(105), msystem.TextLoad(3), 0, string.Empty);
        base.GetComponent<Garden_Flower>().TouchedEnable = true;
        base.GetComponent<Garden_Flower>().LoadFlower();
        this.waitFX.SetActive(false);
    }

    private void Fail_Connect_Sync(int result, string msg)
    {
    }

    /// <summary>
    /// The flower being harvested, set in GetMandrake and used as the key of its stored record.
    /// </summary>
    private int FlowerID;
    /// <summary>
    /// The parent pot's cool-time record as returned by msystem.LoadCoolTime.
    /// </summary>
    private string[] PotCoolTime;
    private GameObject waitFX;
    private Vector3 waitFxPos;
    /// <summary>
    /// Chosen in HarvestFlower before the request and played in SaveServerComplete.
    /// </summary>
    private string HarvestMandrakeVoice;
    private sceneControl _sceneControl;
    private Main_Control _mainControl;
    private System_Sound _soundControl;
}
