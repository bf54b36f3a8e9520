/*
 * Shows the unlock or buy window for a pot. ShowWin reads the "pot{id}_..." settings and chooses
 * one price. The open price applies when the unlock condition is 0 or the owned illust count
 * reaches it; otherwise the buy price applies. It shows the matching button and stores the choice
 * in Set_Price under "type" and "price". Either button leads to the same confirm, and
 * ConfirmedItem sends the stored message name to the stored object with Set_Price, then closes.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex.CodeExtensions;

public class Garden_Pot_Open : MonoBehaviour 
{
	public tk2dBaseSprite buy_now_price_icon;
	public tk2dTextMesh buy_now_price_label;
	
	public tk2dBaseSprite buy_unlock_price_icon;
	public tk2dTextMesh buy_unlock_price_label;
	
	public SysFontText  label_title;
	public SysFontText  label_condition;
	public GameObject   button_buy_coin;
	public GameObject   button_buy_star;
	
	private GameObject get_send_obj;
	private string get_send_msg;
	/// <summary>
	/// Cleared at the start of each ShowWin so the two Add calls never find existing keys.
	/// </summary>
	private Dictionary<string, string> Set_Price = new Dictionary<string, string>();	

	public void ShowWin(string pot_id, GameObject send_obj, string send_msg)
	{
		get_send_obj = send_obj;
		get_send_msg = send_msg;
		Set_Price.Clear();
		// Example: pot_id "3" reads "pot3_unlock_condition_1". With condition 5, owning 7 illusts
		// gives the open price and owning 3 gives the buy price.
		int _UnlockCondition = msystem.SettingLoad(string.Format("pot{0}_unlock_condition_1", pot_id)).ToInt();

		//팟 제목
		label_title.Text = string.Format(msystem.TextLoad(48), pot_id);
		label_condition.Text = string.Format(msystem.TextLoad(275), _UnlockCondition);
		
		if(_UnlockCondition == 0)
		{
			// The open price fills the buy_unlock_* widgets; the buy_now_* widgets are left as
			// they were.
			buy_unlock_price_icon.SetSprite(msystem.GetIconFromPriceType(msystem.SettingLoad(string.Format("pot{0}_open_price_type", pot_id))));
			buy_unlock_price_label.text = msystem.SettingLoad(string.Format("pot{0}_open_price_value", pot_id));
			
			//무료 오픈
			button_buy_coin.SetActive(true);
			button_buy_star.SetActive(false);
							
			Set_Price.Add("type", msystem.SettingLoad(string.Format("pot{0}_open_price_type", pot_id)));
			Set_Price.Add("price", msystem.SettingLoad(string.Format("pot{0}_open_price_value", pot_id)));	
		}
		else if(msystem.GetIllustHaveCount() >= _UnlockCondition)
		{
			buy_unlock_price_icon.SetSprite(msystem.GetIconFromPriceType(msystem.SettingLoad(string.Format("pot{0}_open_price_type", pot_id))));
			buy_unlock_price_label.text = msystem.SettingLoad(string.Format("pot{0}_open_price_value", pot_id));
			
			//무료 오픈
			button_buy_coin.SetActive(true);
			button_buy_star.SetActive(false);
			
			Set_Price.Add("type", msystem.SettingLoad(string.Format("pot{0}_open_price_type", pot_id)));
			Set_Price.Add("price", msystem.SettingLoad(string.Format("pot{0}_open_price_value", pot_id)));
		}
		else
		{
			// The buy price fills the buy_now_* widgets instead, and only the star button is
			// shown.
			buy_now_price_icon.SetSprite(msystem.GetIconFromPriceType(msystem.SettingLoad(string.Format("pot{0}_buy_price_type", pot_id))));
			buy_now_price_label.text = msystem.SettingLoad(string.Format("pot{0}_buy_price_value", pot_id));
			
			//별로 구매
			button_buy_coin.SetActive(false);
			button_buy_star.SetActive(true);
			
			Set_Price.Add("type", msystem.SettingLoad(string.Format("pot{0}_buy_price_type", pot_id)));
			Set_Price.Add("price", msystem.SettingLoad(string.Format("pot{0}_buy_price_value", pot_id)));
		}
		
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	void OpenCoin()
	{
		// The "ConfirmedItem" callback name must match the method below.
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(325), msystem.TextLoad(3), this.gameObject, "ConfirmedItem", "CanceledItem");
	}
	
	void OpenStar()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(325), msystem.TextLoad(3), this.gameObject, "ConfirmedItem", "CanceledItem");
	}
	
	void ConfirmedItem()
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		// DontRequireReceiver means a missing receiver method raises no error. get_send_obj must
		// have been set by ShowWin.
		get_send_obj.SendMessage(get_send_msg, Set_Price, SendMessageOptions.DontRequireReceiver);		
		CloseWin();
	}
	
	void CloseWin()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	void ResetBackbutton()
	{
		Memory.Instance.BackButton = false;	
	}
}
