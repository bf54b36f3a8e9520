/*
 * Plays a sound and asks the in-app purchase module on sceneControl to buy shopItemId; nothing is
 * bought if sceneControl is not found.
 */
using UnityEngine;


public class Shop_Store_List : MonoBehaviour
{
	public string shopItemId = null;

	void BuyItem ()
	{
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (2);   
		GameObject sceneControl_obj = GameObject.Find ("sceneControl");
		
		if (sceneControl_obj != null) {
			sceneControl_obj.GetComponent<ModuleIAP>().BuyItem(this.shopItemId);
		}
		
	}
}
