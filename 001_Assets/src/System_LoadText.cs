using UnityEngine;

public class System_LoadText : MonoBehaviour {

	public int text_id;
	// Use this for initialization
	void Start () {
		// This runs once at start, so later changes to text_id are not shown.
		GetComponent<SysFontText>().Text		= msystem.TextLoad(text_id);
		
	}
	

}
