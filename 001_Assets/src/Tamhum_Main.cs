/*
 * Lets the player pick an area from a map, after first asking the server whether an explore is
 * already running. ShowWindow shows loading and sends the query. A success result opens the
 * running explore screen with that result, a not-running result closes loading and calls ShowMap,
 * and any other result leads to a retry prompt. ShowMap fills the children of area_list from
 * db_tamhum_map, names each child after its area id, and then fires the FSM event show_win.
 */
using UnityEngine;
using System.Collections.Generic;

using OwlDataAssetComponent;
using Syderex.CodeExtensions;



public class Tamhum_Main : MonoBehaviour
{
    public GameObject area_list;

    public GameObject Object_Arrow_Left;
    public GameObject Object_Arrow_Right;
    public UIScrollBar ScrollBar;

    /// <summary>
    /// Relies on the touched child's name being its area id, which ShowMap assigns, so the list
    /// opens for that area.
    /// </summary>
    void TouchedArea(GameObject touch_area)
    {
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
        GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Tamhum_List(touch_area.name);
    }


    public void OnScroll()
    {
        // The ends count as reached within 1 percent: a value of 0.005 hides the left arrow, 0.995
        // hides the right one, and 0.5 shows both.
        if (ScrollBar.value < 0.01)
        {
            Object_Arrow_Left.SetActive(false);
            Object_Arrow_Right.SetActive(true);
        }
        else if (ScrollBar.value > 0.99)
        {
            Object_Arrow_Right.SetActive(false);
            Object_Arrow_Left.SetActive(true);
        }
        else
        {
            Object_Arrow_Left.SetActive(true);
            Object_Arrow_Right.SetActive(true);
        }
    }




    /// <summary>
    /// A missing running explore is an expected outcome, not an error, and it goes on to drawing
    /// the map.
    /// </summary>
    void complete_GetRunningExploreState(GetRunningExploreResult result)
    {
        if (result.result == (int)GlobalConsts.ErrorNumber.Success)
        {
            GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Tamhum_Gogo(result);
        }
        else if (result.result == (int)GlobalConsts.ErrorNumber.NotExistRunningExpore)
        {
            GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
            ShowMap();
        }
        else
        {
            // Any other result code reuses the transport error path, so the user gets the same
            // retry prompt.
            error_GetRunningExploreState(0, "error");
        }
    }

    void error_GetRunningExploreState(int result, string message)
    {  
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
        // Names ShowWindow and ConfirmCancel as the handlers on this GameObject, so confirming
        // repeats the server query and cancelling falls back to an alert.
        GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(278), msystem.TextLoad(279), this.gameObject, "ShowWindow", "ConfirmCancel", true, 0f, null);
    }

    void ConfirmCancel()
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(280), msystem.TextLoad(3), 3, "menu1");
    }

    void Fail_Connect(int result, string message)
    {
        GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().CloseLoading();
        GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
    }


    public void ShowWindow()
    {
        GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
        
        // The uuid and user key are passed as alternating name and value pairs, and the reply goes
        // to the complete or error handler above.
        Veltalor.NetworksUtility.QueryToServer<GetRunningExploreResult>
           (
               "ajax_GetRunningExploreState.aspx",
               complete_GetRunningExploreState,
               error_GetRunningExploreState,
               "uuid",
               Memory.Instance.uuid,
               "user_key",
               Memory.Instance.userkey
           );

    }

    void ShowMap()
    {
        // Load Tamhum Area
        Dictionary<int, Dictionary<string, string>> tamhum_area_data = OwlDataAssetManager.Instance.FindData("db_tamhum_map", "get", "1");

        // Each child of area_list is a reusable slot; rows beyond the child count are ignored, and
        // children beyond the row count are hidden.
        for (int i = 0; i < area_list.transform.childCount; i++)
        {
            GameObject area = area_list.transform.GetChild(i).gameObject;

            if (i < tamhum_area_data.Count)
            {
                // Slot Data
                area.SetActive(true);
                // Rows are read by the integer key i, so the map data must be keyed 0 to Count-1.
                area.name = tamhum_area_data[i]["id"];
                // Stored coordinates are doubled and set at z -10, so pos_x 30 and pos_y -15 give
                // (60, -30, -10).
                area.transform.localPosition = new Vector3(tamhum_area_data[i]["pos_x"].ToSingle() * 2, tamhum_area_data[i]["pos_y"].ToSingle() * 2, -10);

                // New Tamhum (Count)
                Dictionary<int, Dictionary<string, string>> tamhum_data = OwlDataAssetManager.Instance.FindData("db_tamhum_list", "area_id", tamhum_area_data[i]["id"]);

                int ForCount = 0;
                int Count = 0;

                // Count keeps only the entries that pass CheckJoGun, while ForCount ends equal to
                // the number of entries in the area.
                for (int j = 0; j < tamhum_data.Count; j++)
                {
                    if (msystem.CheckJoGun(tamhum_data[j]))
                    {
                        Count++;
                    }
                    ForCount++;
                }

                area.transform.FindChild("count").GetComponent<tk2dTextMesh>().text = Count.ToString();

                // Set Data 
                area.transform.FindChild("Area_Name").transform.FindChild("Name").GetComponent<SysFontText>().Text = tamhum_area_data[i]["area_name"];


                // on off 
                if (Count > 0)
                {
                    area.GetComponent<tk2dBaseSprite>().SetSprite("UI_Point_Red");
                }
                else
                {
                    area.GetComponent<tk2dBaseSprite>().SetSprite("UI_Point_Red_off");
                }

                // 완료했고 이벤트인것.
                if (Count <= 0 && tamhum_area_data[i]["event"] == "1")
                {
                    area.SetActive(false);
                }

                // An area with no list entries at all is hidden, whatever its event flag.
                if (ForCount <= 0)
                {
                    area.SetActive(false);
                }
            }
            else
            {
                area.SetActive(false);
            }
        }

        // 맵 오픈하고.
        GetComponent<PlayMakerFSM>().Fsm.Event("show_win");

        // Popup Notification! 
        if (Memory.Instance.ResetTreasureMandrake && msystem.SettingLoad("treasure_system_open") == "1")
        {
            GameObject.Find("mainControl").GetComponent<Main_Control>().Notifi(msystem.TextLoad(478), 50);
        }
    }
}
