/*
 * On touch, clears the mix panel's focus, shows this block's focus object, plays sound 9 and opens
 * the info popup for block_id with that object.
 */
using UnityEngine;
using OwlDataAssetComponent;
using OwlAudioManagerComponent;
using Syderex.CodeExtensions;

public class House_Mix_Block : MonoBehaviour {
	public string block_id;
	public GameObject obj_Focus;
	

	private void TouchedBlock(){
		GameObject.Find("House_Panel_Mix(Clone)").gameObject.GetComponent<House_Panel_Mix>().ResetFocus();
		obj_Focus.SetActive( true );
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_HouseInfoMix( obj_Focus, block_id );
	}



}
