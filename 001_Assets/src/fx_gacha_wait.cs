/*
 * The gacha effect runs once per instance. ShowFxGacha sets the FSM's fx_type and fires show_win.
 * After wait_time seconds, WaitEnd messages the target and destroys this GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//	gacha wait effect : plays, then sends a_msg( a_arg ) to a_target and removes itself
public class fx_gacha_wait : MonoBehaviour {

	public float wait_time = 3f;

	public void ShowFxGacha ( string type, GameObject a_target, List<string> a_arg, string a_msg ) {
		PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
		fsm.Fsm.Variables.GetFsmString("fx_type").Value = type;
		fsm.Fsm.Event("show_win");
		StartCoroutine( WaitEnd( a_target, a_arg, a_msg ) );
	}

	IEnumerator WaitEnd ( GameObject a_target, List<string> a_arg, string a_msg ) {
		yield return new WaitForSeconds( wait_time );
		a_target.SendMessage( a_msg, a_arg, SendMessageOptions.DontRequireReceiver );
		Destroy( gameObject );
	}
}
