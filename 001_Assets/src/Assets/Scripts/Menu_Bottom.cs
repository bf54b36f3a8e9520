using UnityEngine;

public class Menu_Bottom : MonoBehaviour {

	//	tab state of the main scene : children "menu0".."menu4" carry the tab toggles
	public void ShowMainMenu ( string menu_id, bool flag ) {
		Memory.Instance.SetMenu = menu_id;
		transform.FindChild(menu_id).GetComponent<UIToggle>().value = flag;
	}
}
