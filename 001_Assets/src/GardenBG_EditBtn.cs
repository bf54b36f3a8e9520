/*
 * Shows or hides this button at startup depending on whether the "GardenBG_Change_System" setting
 * is "0"; when its handler runs, it plays a click, closes every open window, then opens the garden
 * background change window.
 */
using UnityEngine;

public class GardenBG_EditBtn : MonoBehaviour
{
    void Start()
    {
        if (msystem.SettingLoad("GardenBGChange_System") == "0")
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);
        }
    }

    void ChangeGardenBG()
    {
        GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(SE_SYSTEM_NUMBER.normal);
        GameObject.Find("sceneControl").GetComponent<sceneControl>().CloseAllWin();
        GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_GardenBG_Change();
    }
}
