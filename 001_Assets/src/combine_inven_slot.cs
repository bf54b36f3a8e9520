/*
 * Grid cell for one material. Both handlers play sound 2 and open the material combine or sell
 * screen for material_id, which combine_inven sets.
 */
using UnityEngine;

public class combine_inven_slot : MonoBehaviour {
	
	public string material_id;

	private void CombineMaterial()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Material_Combine(material_id);
	}
	
	private void SellingMaterial()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_Material_Sell(material_id);
	}
	
}
