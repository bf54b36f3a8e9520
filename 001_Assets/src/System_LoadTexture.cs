/*
 * Downloads an image through WebImageDownLoader onto this object's UITexture. On success, a width
 * or height of 0 leaves that size unchanged, and a failure is only logged.
 */
using UnityEngine;


public class System_LoadTexture : MonoBehaviour {
	
	private int set_image_w;
	private int set_image_h;
	
	public void SetTexture (string url, int wight, int height) {
		set_image_w	= wight;
		set_image_h	= height;
		GetComponent<WebImageDownLoader>().Load( url, new WebImageDownLoader.delegate_RecProc(dlg_Complete) , new WebImageDownLoader.delegate_Fail(dlg_Fail)  );
	}
	private void dlg_Complete ( Texture2D loadTexture ) {
		GetComponent<UITexture>().mainTexture	= loadTexture;
		if ( set_image_w != 0 ) {
			GetComponent<UITexture>().width	= set_image_w;
		}
		if ( set_image_h != 0 ) {
			GetComponent<UITexture>().height	= set_image_h;
		}
	}	
	private void dlg_Fail ( string str) {
		Debug.Log ( str );
	}
}
