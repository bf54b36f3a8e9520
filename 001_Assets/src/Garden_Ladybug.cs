/*
 * Drives a tappable ladybug together with an attached PlayMaker FSM: its private methods write the
 * FSM's position variables and send it the back, next, hide and kill events. BugType 0 is the
 * small bug and 1 the big one, and each is destroyed at start when its setting is "0". The bug
 * appears only after its cool time has passed and a chance roll hits. A tap sends one reward
 * request, and a successful reply credits coins or stars, saves the server's cool time and hides
 * the bug.
 */
using Veltalor;
using Syderex.CodeExtensions;
using System;
using UnityEngine;

public class Garden_Ladybug : MonoBehaviour
{
    private void Start()
    {
        // Destroy takes effect at the end of the frame, so the rest of Start still runs.
        if (this.BugType == 0)
        {
            if (msystem.SettingLoad("ladybug_small_using_AOS") == "0")
            {
                UnityEngine.Object.Destroy(base.gameObject);
            }
        }
        else if (msystem.SettingLoad("ladybug_big_using_AOS") == "0")
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        this.bug_active = false;
    }

    /// <summary>
    /// Returns the seconds left on this bug's cool time; a negative value means it has expired. The
    /// key is BugType offset from CoolDownType.GainMoney, so the small and big bugs keep separate
    /// timers. Element 2 of the record is parsed as the finish time.
    /// </summary>
    private double CheckCoolTime()
    {
        string[] cooltime = msystem.LoadCoolTime(this.BugType + (int)GlobalConsts.CoolDownType.GainMoney);
        this.finishTime = DateTime.Parse(cooltime[2]);
        this.cTime = this.finishTime - DateTime.Now;
        return this.cTime.TotalSeconds;
    }

    private void ShowSpider()
    {
        UnityEngine.Object.Instantiate(this.Fx_Show, new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z - 1f), Quaternion.identity);
    }

    private void HideSpider()
    {
        base.GetComponent<PlayMakerFSM>().Fsm.Event("hide");
    }

    /// <summary>
    /// The bug shows only when the cool time has expired and a roll hits. A view setting of 20
    /// becomes 2000 against a draw of 1 to 9999, so draws 1 to 1999 hit, 1999 of 9999 outcomes. A
    /// miss clears bug_active and sends back.
    /// </summary>
    private void SetPos()
    {
        if (this.CheckCoolTime() < 0.0)
        {
            if (this.BugType == 1)
            {
                if (UnityEngine.Random.Range(1, 10000) < (msystem.SettingLoad("ladybug_big_view_prob").ToInt() * 100))
                {
                    this.bug_active = true;
                    this.GetPos();
                    return;
                }
                this.bug_active = false;
                base.GetComponent<PlayMakerFSM>().Fsm.Event("back");
            }
            else if (this.BugType == 0)
            {
                if (UnityEngine.Random.Range(1, 10000) < (msystem.SettingLoad("ladybug_small_view_prob").ToInt() * 100))
                {
                    this.bug_active = true;
                    this.GetPos();
                    return;
                }
                this.bug_active = false;
                base.GetComponent<PlayMakerFSM>().Fsm.Event("back");
            }
        }
        else
        {
            this.bug_active = false;
            base.GetComponent<PlayMakerFSM>().Fsm.Event("back");
        }
    }

    /// <summary>
    /// Picks a random start inside x -300 to 300 and y -380 to 420, sets the first move target,
    /// then advances the FSM with next.
    /// </summary>
    private void GetPos()
    {
        base.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmFloat("pos_x").Value = UnityEngine.Random.Range(-300f, 300f);
        base.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmFloat("pos_y").Value = UnityEngine.Random.Range(-380f, 420f);
        this.GetMovePos();
        base.GetComponent<PlayMakerFSM>().Fsm.Event("next");
    }

    private void GetMovePos()
    {
        // Uses the same rectangle as GetPos. z keeps the current local depth, so only x and y
        // change.
        Vector3 value = new Vector3(UnityEngine.Random.Range(-300f, 300f), UnityEngine.Random.Range(-380f, 420f), base.transform.localPosition.z);
        base.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmVector3("pos_f").Value = value;
    }

    /// <summary>
    /// Each step picks a new target. The big bug draws 1 to 99, and below 50 (49 of 99 outcomes) it
    /// flies out to (0, 650) and hides.
    /// </summary>
    private void SetMovePos()
    {
        this.GetMovePos();
        if ((UnityEngine.Random.Range(1, 100) < 50) && (this.BugType == 1))
        {
            this.MoveOutPos();
            base.GetComponent<PlayMakerFSM>().Fsm.Event("hide");
        }
        else
        {
            base.GetComponent<PlayMakerFSM>().Fsm.Event("next");
        }
    }

    private void MoveOutPos()
    {
        Vector3 value = new Vector3(0f, 650f, base.transform.localPosition.z);
        base.GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmVector3("pos_f").Value = value;
    }

    private void Touched()
    {
        // bug_active is cleared first, so repeated taps send only one request.
        if (this.bug_active)
        {
            this.bug_active = false;
            GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(17 + this.BugType);
            this.Fx_Kill.particleEmitter.Emit();
            base.GetComponent<PlayMakerFSM>().Fsm.Event("kill");
            // The small bug asks for ladybug_small_get_coin coins, with cool-time id 10 and
            // endtime 30. The big bug asks for ladybug_big_get_star stars when its roll hits
            // (scaled like SetPos), and otherwise ladybug_big_get_coin coins; both use id 11 and
            // endtime 300.
            if (this.BugType == 0)
            {
                NetworksUtility.QueryToServer<GainMoneyForCoolTimeResult>("ajax_GainMoneyForCoolTime.aspx", new HttpRequester_ForStructure.Response_Success_Function<GainMoneyForCoolTimeResult>(this.SaveCoinCompleteCoin), new HttpRequester_ForStructure.Response_Error_Function(this.Fail_SaveCoin), new string[] { "user_key", Memory.Instance.userkey, "uuid", Memory.Instance.uuid, "id", "10", "item_id", "1", "gain_money", msystem.SettingLoad("ladybug_small_get_coin"), "endtime", "30" });
            }
            else if (UnityEngine.Random.Range(1, 10000) < (msystem.SettingLoad("ladybug_big_get_star_prob").ToInt() * 100))
            {
                // Tells SaveCoinCompleteStar which money effect variant to show.
                this.get_coin_type = 1;
                NetworksUtility.QueryToServer<GainStarForCoolTimeResult>("ajax_GainStarForCoolTime.aspx", new HttpRequester_ForStructure.Response_Success_Function<GainStarForCoolTimeResult>(this.SaveCoinCompleteStar), new HttpRequester_ForStructure.Response_Error_Function(this.Fail_SaveCoin), new string[] { "user_key", Memory.Instance.userkey, "uuid", Memory.Instance.uuid, "id", "11", "item_id", "1", "gain_money", "0", "gain_star", msystem.SettingLoad("ladybug_big_get_star"), "endtime", "300" });
            }
            else
            {
                this.get_coin_type = 0;
                NetworksUtility.QueryToServer<GainStarForCoolTimeResult>("ajax_GainStarForCoolTime.aspx", new HttpRequester_ForStructure.Response_Success_Function<GainStarForCoolTimeResult>(this.SaveCoinCompleteStar), new HttpRequester_ForStructure.Response_Error_Function(this.Fail_SaveCoin), new string[] { "user_key", Memory.Instance.userkey, "uuid", Memory.Instance.uuid, "id", "11", "item_id", "1", "gain_money", msystem.SettingLoad("ladybug_big_get_coin"), "gain_star", "0", "endtime", "300" });
            }
        }
    }

    /// <summary>
    /// Shows the error alert and scales the bug to zero so it disappears. bug_active is already
    /// false, so the bug cannot be tapped until SetPos shows it again.
    /// </summary>
    private void Fail_SaveCoin(int result, string msg)
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
        base.transform.localScale = new Vector3(0f, 0f, 0f);
    }

    private void SaveCoinCompleteCoin(GainMoneyForCoolTimeResult result)
    {
        // Only Success credits money and stores the server's endtime as both time arguments. Every
        // other result code, including unlisted ones, ends in Fail_SaveCoin, and the named codes
        // only add a log line.
        if (result.result == (int)GlobalConsts.ErrorNumber.Success)
        {
            msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.gain_money, true);
            msystem.SaveCoolTimeFromServer(result.id, result.endtime.ToString(), result.endtime.ToString(), result.item_id.ToString());
            GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(16);
            GameObject.Find("effectControl").GetComponent<effectControl>().Fx_Money(new Vector3(base.transform.position.x, base.transform.position.y, 95f), 0);
            GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
            this.HideSpider();
        }
        else if (result.result == (int)GlobalConsts.ErrorNumber.NEED_SYNC_COOLTIME)
        {
            UnityEngine.Debug.Log("Coin NEED_SYNC_COOLTIME");
            this.Fail_SaveCoin(0, "error");
        }
        else if (result.result == (int)GlobalConsts.ErrorNumber.NotExistAccountFromUUID)
        {
            UnityEngine.Debug.Log("Coin NotExistAccountFromUUID");
            this.Fail_SaveCoin(0, "error");
        }
        else if (result.result == (int)GlobalConsts.ErrorNumber.UnkownFailed)
        {
            UnityEngine.Debug.Log("Coin UnkownFailed");
            this.Fail_SaveCoin(0, "error");
        }
        else
        {
            this.Fail_SaveCoin(0, "error");
        }
    }

    /// <summary>
    /// Handles the big bug the same way but credits both gain_money and gain_star; the request sent
    /// one of them as "0".
    /// </summary>
    private void SaveCoinCompleteStar(GainStarForCoolTimeResult result)
    {
        if (result.result == (int)GlobalConsts.ErrorNumber.Success)
        {
            msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.gain_money, true);
            msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.gain_star, true);
            msystem.SaveCoolTimeFromServer(result.id, result.endtime.ToString(), result.endtime.ToString(), result.item_id.ToString());
            GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(16);
            GameObject.Find("effectControl").GetComponent<effectControl>().Fx_Money(new Vector3(base.transform.position.x, base.transform.position.y, 95f), this.get_coin_type);
            GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
            this.HideSpider();
        }
        else if (result.result == (int)GlobalConsts.ErrorNumber.NEED_SYNC_COOLTIME)
        {
            UnityEngine.Debug.Log("Star NEED_SYNC_COOLTIME");
            this.Fail_SaveCoin(0, "error");
        }
        else if (result.result == (int)GlobalConsts.ErrorNumber.NotExistAccountFromUUID)
        {
            UnityEngine.Debug.Log("Star NotExistAccountFromUUID");
            this.Fail_SaveCoin(0, "error");
        }
        else if (result.result == (int)GlobalConsts.ErrorNumber.UnkownFailed)
        {
            UnityEngine.Debug.Log("Star UnkownFailed");
            this.Fail_SaveCoin(0, "error");
        }
        else
        {
            this.Fail_SaveCoin(0, "error");
        }
    }


    /// <summary>
    /// 0 for the small bug, 1 for the big one. It also offsets the cool-time key and the sound id.
    /// </summary>
    public int BugType;

    public GameObject Fx_Show;

    public GameObject Fx_Kill;

    /// <summary>
    /// True only while the bug is shown and tappable; SetPos sets it and a tap clears it.
    /// </summary>
    private bool bug_active;

    private DateTime finishTime;

    private TimeSpan cTime;

    /// <summary>
    /// 1 when the big bug's star roll hit and 0 otherwise; passed to Fx_Money.
    /// </summary>
    private int get_coin_type;
}
