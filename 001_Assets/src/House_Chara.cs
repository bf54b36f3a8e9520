/*
 * Moves a character sprite around inside a house area. PlayAction caches the sprite, PlayMaker FSM
 * and UIWidget, gives the character a random facing and a random height between 0 and 80, then
 * fires "set_action" on the FSM. SetActionState carries out the direction picked on its previous
 * call (stop, left or right), with a random speed and wait time, and then picks the next
 * direction. While a move is running, Update keeps the draw depth in step with the height and
 * clamps the position to the house bounds. When the position hits a bound, Update stops the move
 * and fires "set_action" again.
 */
using UnityEngine;

public class House_Chara : MonoBehaviour {
	public float house_size;
	public int mandrake_type;
	public string mandrake_id;
	public string mandrake_voice;
	
	private int chara_state;
	private int chara_move_direct;
	private tk2dAnimatedSprite _chr;
	
	private UIWidget _wg;
	private PlayMakerFSM _pm;
	private Vector3 chara_pos;
	/// <summary>
	/// Set true only by the two move cases in SetActionState; while false, Update does nothing.
	/// </summary>
	private bool update_action;
	
	public void PlayAction () {
		update_action = false;
		
		_chr 	= GetComponent<tk2dAnimatedSprite>();
		_pm		= GetComponent<PlayMakerFSM>();
		_wg 	= GetComponent<UIWidget>();
		
		SetInitPos();
		
		_pm.Fsm.Event("set_action");
	}
	
	private void SetInitPos () {
		// The int overload of Random.Range excludes the upper bound, so this is a 50/50 pick
		// between normal and mirrored facing.
		if (Random.Range(0, 2) == 0) {
			transform.localScale = new Vector3(1f, 1f, 1f);
		} else {
			transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		
		chara_pos 		= transform.localPosition;
		chara_pos.y 	= Random.Range(0f, 80f);
		chara_pos.z 	= chara_pos.y * 0.1f;
		// Higher characters draw behind lower ones. For example, y 80 gives z 8 and depth 3, y 35
		// gives z 3.5, rounded up to 4, and depth 7, and y 0 gives depth 11.
		_wg.depth 		= 11 - Mathf.CeilToInt(chara_pos.z);
		transform.localPosition = chara_pos;
	}
	
	private void SetActionState () {
		float tmpSpeed = Random.Range(-10f, 10f);
		
		// Wait Time
		_pm.Fsm.Variables.GetFsmFloat("wait_time").Value = Random.Range(1f, 8f);
		
		// The direction applied here was picked at the end of the previous call, so the first call
		// uses the default 0 and stops.
		switch (chara_move_direct) {
		case 0:
			_pm.Fsm.Event("move_stop");
			update_action = false;
			break;
		case 1: 
			_pm.Fsm.Variables.GetFsmFloat("UD_speed").Value = tmpSpeed;
			_pm.Fsm.Event("move_left");
			update_action = true;
			break;
		case 2:
			_pm.Fsm.Variables.GetFsmFloat("UD_speed").Value = tmpSpeed;
			_pm.Fsm.Event("move_right");
			update_action = true;
			break;
		}
		
		// Picks 0, 1 or 2 for the next call.
		chara_move_direct = Random.Range(0, 3);
	}
	
	public void TouchedChara () {
		// A voice of "-" means no voice clip, and voices are skipped in low-quality town mode.
		if (mandrake_voice != "-" && !Memory.Instance.TownLowQuality) {
			GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_VoiceDot(mandrake_voice);
		}
		
		GetComponent<PlayMakerFSM>().Fsm.Event("touched_anime");
	}
	
	void Update () {
		if (!update_action)
			return;
		
		chara_pos = transform.localPosition;
		chara_pos.z = chara_pos.y * 0.1f;
		_wg.depth = 11 - Mathf.CeilToInt(chara_pos.z);
		
		// X Dir Check
		if (chara_pos.x <= 10f) {
			chara_pos.x = 10f;
			update_action = false;
			_pm.Fsm.Event("set_action");
		}
		
		// The right bound depends on house size: with house_size 300, x is clamped at 280.
		if (chara_pos.x >= house_size - 20f) {
			chara_pos.x = house_size - 20f;
			update_action = false;
			_pm.Fsm.Event("set_action");
		}
		
		// y Dir Check
		if (chara_pos.y >= 80f) {
			chara_pos.y = 80f;
			update_action = false;
			_pm.Fsm.Event("set_action");
		}
		
		if (chara_pos.y <= 0f) {
			chara_pos.y = 0f;
			update_action = false;
			_pm.Fsm.Event("set_action");
		}
		
		// Writes back the clamped position and the new z.
		transform.localPosition = chara_pos;
		
	}
}
