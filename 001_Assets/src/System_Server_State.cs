/*
 * Downloads the image at url, passes the texture to this object's PlayMaker FSM and fires
 * show_win. A failed download only logs the message.
 */
using UnityEngine;

//	server maintenance notice image
public class System_Server_State : MonoBehaviour {

	public void ShowImage ( string url ) {
		GetComponent<WebImageDownLoader>().Load( url, new WebImageDownLoader.delegate_RecProc(dlg_Complete), new WebImageDownLoader.delegate_Fail(dlg_Fail) );
	}

	private void dlg_Complete ( Texture2D loadTexture ) {
		// The Texture variable is set before the event so that the shown window already has the
		// image.
		GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmTexture("Texture").Value = loadTexture;
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	private void dlg_Fail ( string str ) {
		Debug.Log( str );
	}
}
