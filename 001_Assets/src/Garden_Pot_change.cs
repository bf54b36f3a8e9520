/*
 * Hides the pot image change button when setting "PotImageChange_System" is "0". ChangePotImage
 * closes the pot info window and opens the skin list for that pot.
 */
using UnityEngine;

public class Garden_Pot_change : MonoBehaviour {
	public GameObject m_btn_PotChange;	//팟 이미지 변경 버튼
	void Start ()
	{
		if(msystem.SettingLoad("PotImageChange_System") == "0")
		{
			m_btn_PotChange.SetActive(false);
		}
		else
		{
			m_btn_PotChange.SetActive(true);
		}
	}
	
	public void ChangePotImage()
	{
		Garden_Pot_info _PotInfo = this.GetComponent<Garden_Pot_info>();
		
		_PotInfo.CloseWin();
		// Reads the current sprite name from the "Pot{id}" object; Garden_Pot_List uses it to mark
		// the skin in use.
		string _TempString = GameObject.Find(string.Format("Pot{0}", _PotInfo.Pot_id.ToString())).GetComponent<tk2dSprite>().CurrentSprite.name;
		
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Garden_PotChange(_PotInfo.Pot_id.ToString(), _TempString);
	}
}
