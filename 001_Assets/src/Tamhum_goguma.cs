/*
 * Hides the box island when the treasure_system_open setting is "0", and shows both new labels
 * only while Memory.Instance.ResetTreasureMandrake is set. A touch plays a sound and opens the
 * goguma screen.
 */
using UnityEngine;

public class Tamhum_goguma : MonoBehaviour
{
    public GameObject box_island;
    public GameObject lbl_new_1;
    public GameObject lbl_new_2;

    public tk2dSprite Btn_open;

    private void Start()
    {
        if (msystem.SettingLoad("treasure_system_open") == "0")
        {
            box_island.SetActive(false);
        }

        SetNewLabel();
    }

    /// <summary>
    /// Public so the labels can be refreshed again after the reset flag changes.
    /// </summary>
    public void SetNewLabel()
    {
        lbl_new_1.SetActive(Memory.Instance.ResetTreasureMandrake);
        lbl_new_2.SetActive(Memory.Instance.ResetTreasureMandrake);
    }

    void TouchedGogumaOpen()
    {
        GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
        GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Tamhum_Goguma();
    }
}
