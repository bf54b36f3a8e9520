/*
 * Icon in a collection book that reacts only when touched. It plays a sound, then either sends its
 * item id to a configured receiver and closes the window, or opens a detail panel chosen by
 * item_type.
 */
using UnityEngine;

public class CollectionBook_Icon : MonoBehaviour {
	public int item_id;
	public int mandrake_id;
	public int mandrake_type;
	public string item_type;
	public bool touched;
	public GameObject return_object;
	public string return_sendmsg;
	public GameObject close_win;

	void ShowDetail(){
		if(touched){
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);

			// Both return fields must be set to return the id; otherwise a panel opens, and an
			// unknown item_type does nothing.
			if(return_object!=null && return_sendmsg!=null){
				Confirm();
			}else{
				switch(item_type){
				case "mand":
					GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_DetailMandrakePanel(mandrake_type, mandrake_id);
					break;
				case "illust":
					GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_DetailIllustPanel(item_id.ToString(), false);
					break;
				case "story" :
					GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_StoryPanel(item_id, 0, false);
					break;
				}
			}
		}
	}

	void Confirm(){
		return_object.SendMessage(return_sendmsg, item_id.ToString(), SendMessageOptions.DontRequireReceiver);
		close_win.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
}
