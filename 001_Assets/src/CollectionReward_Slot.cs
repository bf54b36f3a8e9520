/*
 * On tap, plays sound 2 and opens the mandrake info popup for this slot's type, id and info text.
 */
using UnityEngine;

public class CollectionReward_Slot : MonoBehaviour {
	
	public string mand_type;
	public string mand_id;
	public string string_info1;
	
	private void ShowDetail()
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find("mainControl").GetComponent<Main_Control>().MandrakeInfo(mand_type, mand_id, string_info1);
	}
}
