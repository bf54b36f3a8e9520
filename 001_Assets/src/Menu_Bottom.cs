using UnityEngine;

public class Menu_Bottom : MonoBehaviour {

	//	tab state of the main scene : children "menu0".."menu4" carry the tab toggles
	public void ShowMainMenu ( string menu_id, bool flag ) {
		// The menu is recorded before the toggle changes, so anything reacting to the toggle
		// already sees it.
		Memory.Instance.SetMenu = menu_id;
		transform.FindChild(menu_id).GetComponent<UIToggle>().value = flag;
		if ( flag && menu_id == "menu4" ) {
			//	the town's tab : the town shown anew (its house list may have changed)
			GameObject town = GameObject.Find("House_Panel(Clone)");
			if ( town != null ) {
				town.GetComponent<House_Panel>().UnLoadAsset();
				Destroy(town);
			}
			// Opened whether or not an old town existed.
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_House_Main();
		}
	}
}
