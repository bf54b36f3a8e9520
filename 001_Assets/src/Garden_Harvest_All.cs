/*
 * Shows one pot-level harvest button for up to four flowers and harvests them one at a time under
 * a PlayMaker FSM. Flowers report readiness through SetCheck. Update redraws the icon only after
 * such a change, unless pot_cooltime_end forces the seeding icon.
 */
using UnityEngine;

public class Garden_Harvest_All : MonoBehaviour
{
    private void Start()
    {
        this.harvest_icon = base.transform.FindChild("Harvest").GetComponent<tk2dBaseSprite>();
    }

    public void SetCheck(int index, bool flag)
    {
        this.harvest_check[index] = flag;
        this.changed = true;
    }

    private void Update()
    {
        if (this.pot_cooltime_end)
        {
            this.harvest_icon.gameObject.SetActive(true);
            this.harvest_icon.SetSprite("UI_Pot_Seeding");
        }
        else if (this.changed)
        {
            this.harvest_icon.SetSprite("UI_btn_flower_ok");
            this.harvest_icon.gameObject.SetActive(this.CheckHarvest());
            this.changed = false;
        }
    }

    public bool CheckHarvest()
    {
        for (int i = 0; i < 4; i++)
        {
            if (this.harvest_check[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Takes a 1-based slot, so slot 2 reads harvest_check[1] and child Flower2. A ready slot is
    /// harvested and the FSM gets next_wait; any other slot gets next_pass.
    /// </summary>
    private void HarvestAllRun(int sel_index)
    {
        if (this.harvest_check[sel_index - 1])
        {
            GameObject flower = base.transform.FindChild(string.Format("Flower{0}", sel_index)).gameObject;
            flower.GetComponent<Garden_Harvest>().GetMandrake(flower.GetComponent<Garden_Flower>().Flower_id);
            base.GetComponent<PlayMakerFSM>().Fsm.Event("next_wait");
        }
        else
        {
            base.GetComponent<PlayMakerFSM>().Fsm.Event("next_pass");
        }
    }

    public bool pot_cooltime_end;

    public bool changed;

    private tk2dBaseSprite harvest_icon;

    public bool[] harvest_check = new bool[4];
}
