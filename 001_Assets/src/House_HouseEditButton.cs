/*
 * Opens the house editor only when have_seed_count is at least 20, closing any open House_Info
 * window first. Otherwise it shows message 487 with the current count.
 */
using UnityEngine;

public class House_HouseEditButton : MonoBehaviour {
	public int have_seed_count;
	
	private void TouchedHouseEdit () {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		
		if (have_seed_count >= 20) {
			if (GameObject.Find("House_Info(Clone)")) {
				GameObject.Find("House_Info(Clone)").GetComponent<House_Info>().CloseWin();
			}
		
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_HouseEditPanel();
		} else {
			GameObject.Find("mainControl").GetComponent<Main_Control>().ViewMsg(string.Format(msystem.TextLoad(487), have_seed_count), msystem.TextLoad(3), 0, string.Empty);
		}
	}
}
