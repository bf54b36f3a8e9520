/*
 * Spawns visual effects from prefab fields at given positions. Most methods instantiate a fresh
 * copy and sometimes fire a PlayMaker event on it. The harvest effect works differently: Start
 * fills the nested EffectPool with 16 dust objects and 16 mandrake objects. Each Fx_Mandrake call
 * advances the pool's ring counter and reuses the pair in that slot, so the seventeenth call
 * reuses the first slot's objects. Fx_Mandrake takes its sprites from
 * Memory.Instance.Asset_mand_fx_col, so the group's collection must already be loaded there.
 */
using UnityEngine;
using System.Collections.Generic;

public class effectControl : MonoBehaviour
{

    public GameObject Fx_IconCoin;
    public GameObject Fx_IconStar;
    public GameObject Fx_mandrake_get;
    public GameObject Fx_SprinklerRain;
    public GameObject Fx_WaterCan;
    public GameObject Fx_HarvestDust;
    public GameObject Fx_GachaWait;
    public GameObject Fx_OpenNewPotObj;
	
	private GameObject _fx_mandrake;

	/// <summary>
	/// The pool is filled only in Start, so Fx_Mandrake must not be called before Start has run.
	/// </summary>
	private EffectPool m_EffectPool = new EffectPool();
	
    private void Start()
    {
		m_EffectPool.Load(Fx_HarvestDust, Fx_mandrake_get);
    }
	
	
	public void Fx_Money(Vector3 gen_pos, int a_type)
    {
        // An a_type of 0 spawns a coin and 1 spawns a star. Any other value spawns nothing.
        if (a_type == 0)
        {
            GameObject fx_money = Instantiate(Fx_IconCoin, gen_pos, Quaternion.identity) as GameObject;
        }
        else if (a_type == 1)
        {
            GameObject fx_money = Instantiate(Fx_IconStar, gen_pos, Quaternion.identity) as GameObject;
        }
    }


	public void Fx_Dust(Vector3 gen_pos){
		GameObject fx_dust = Instantiate(Fx_HarvestDust, gen_pos, Quaternion.identity) as GameObject;
	}

	public void Fx_Mandrake(Transform pos_vector, string mand_group, string sprite_name)
    {
		// Prepare is called before both getters so that the dust and the mandrake come from the
		// same slot. The counter starts at 0 and is incremented first, so the first call uses slot
		// 1.
		m_EffectPool.Prepare();
		
        Vector3 get_pos = pos_vector.position;
        // Both objects are placed 200 units toward negative z from the target's position.
        get_pos += new Vector3(0f, 0f, -200f);
		
		GameObject new_dust = m_EffectPool.GetObject_Dust();
		GameObject new_mand = m_EffectPool.GetObject_Mandrake();
		
		new_dust.transform.position = get_pos;
		// Pooled dust has automatic emission turned off in Load, so this call fires one burst
		// manually.
		new_dust.particleEmitter.Emit();

		if(new_mand != null){
			new_mand.SetActive(true);
			// The x and y scale are reset to zero on every reuse, before the "harvest" event is
			// sent.
			new_mand.transform.localScale = new Vector3(0f,0f,1f);
	        new_mand.transform.position = get_pos;
	        // Throws if mand_group is not a key in the cache, for example if SetAssetBundleFx has
	        // not loaded that group.
	        new_mand.GetComponent<tk2dSprite>().SetSprite(Memory.Instance.Asset_mand_fx_col[mand_group], sprite_name);
			new_mand.GetComponent<PlayMakerFSM>().Fsm.Event("harvest");
		}else{
			Debug.Log("Nani suru?");
		}
    }

    public void Fx_Rain()
    {
        GameObject fx_rain = Instantiate(Fx_SprinklerRain, new Vector3(0f, 500f, -80f), Quaternion.identity) as GameObject;
    }

    public void Fx_WaterCanUse(Transform pos_vector, float pos_up)
    {
        Vector3 get_pos = pos_vector.position;
        // Raised 20 units on y and moved pos_up units toward negative z.
        get_pos.y += 20f;
        get_pos.z -= pos_up;

        GameObject fx_watercan = Instantiate(Fx_WaterCan, get_pos, Quaternion.identity) as GameObject;
        fx_watercan.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
    }

    public void Fx_GachaWaitShow(string type, GameObject a_target, List<string> a_arg, string a_msg)
    {
        GameObject fx_gachawait = Instantiate(Fx_GachaWait,new Vector3(0f, 0f, -30f), Quaternion.identity) as GameObject;
		fx_gachawait.GetComponent<fx_gacha_wait>().ShowFxGacha(type, a_target, a_arg, a_msg);
    }

    public void Fx_OpenNewPot()
    {
        GameObject show_new_pot = Instantiate(Fx_OpenNewPotObj, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        show_new_pot.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
    }
	
	private class EffectPool{
		/// <summary>
		/// The ring size, which is the number of dust and mandrake objects created.
		/// </summary>
		private const int MAX_EFFECT = 16;
		
		private int m_Counter;
		
		private List<GameObject> m_list_effect_Dust = new List<GameObject>();
		private List<GameObject> m_list_effect_Mandrake = new List<GameObject>();

		public EffectPool(){
		}


		public void Load(GameObject m_arg_prefab_Dust, GameObject m_arg_prefab_Madrake){			
			for(int i = 0; i < MAX_EFFECT; i ++){
				Veltalor.DebuggingUtility.Log("Load Effect", i.ToString());
				GameObject fx_dust = Instantiate(m_arg_prefab_Dust, new Vector3(0f,0f,0f), Quaternion.identity) as GameObject;
				GameObject fx_madrake = Instantiate(m_arg_prefab_Madrake, new Vector3(0f,0f,0f), Quaternion.identity) as GameObject;
				
				// Turning off autodestruct and emission keeps each pooled dust object alive and
				// idle between uses.
				fx_dust.GetComponent<ParticleAnimator>().autodestruct = false;
				fx_dust.particleEmitter.emit = false;
				
				m_list_effect_Dust.Add(fx_dust);
				m_list_effect_Mandrake.Add(fx_madrake);
			}
		}
		
		public void Prepare(){
			m_Counter ++;
			// The counter wraps at MAX_EFFECT: 15 becomes 16, which resets to 0, so the slots
			// cycle 1 through 15 and then 0.
			if(m_Counter >= MAX_EFFECT){
				m_Counter = 0;
			}
			Veltalor.DebuggingUtility.Log("Counter", m_Counter.ToString());
		}
		
		
		public GameObject GetObject_Dust(){
			return m_list_effect_Dust[m_Counter];
		}
		
		public GameObject GetObject_Mandrake(){
			return m_list_effect_Mandrake[m_Counter];
		}

	}
}
