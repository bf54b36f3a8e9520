/*
 * Sets the garden backdrop for day or night from the server hour and switches the main music to
 * match. It runs once from Start and can be called again through ChangeBackground.
 */
using UnityEngine;
using Syderex.CodeExtensions;

public class Garden_Background : MonoBehaviour {
	
	public tk2dBaseSprite obj_bg;
	public tk2dSprite obj_table_1;
	public tk2dTiledSprite obj_table_2;
	
	public GameObject Fx_Garden_Sunshine;
	public GameObject Fx_Garden_BugFly;
	
	void Start()
	{
		ChangeBackground();
	}
	
	public void ChangeBackground()
	{
		obj_table_1.SetSprite(Memory.Instance.Asset_garden_table_col as tk2dSpriteCollectionData, "Garden_BG_Table");
		obj_table_2.SetSprite(Memory.Instance.Asset_garden_table_col as tk2dSpriteCollectionData, "Garden_BG_Table");
		
		// Day is the half-open range from day_start_time up to but not including night_start_time.
		// With 6 and 18, hour 6 is day and hour 18 is night.
		if(OwlStringExtensions.ToInt(msystem.SettingLoad("day_start_time")) <= Memory.Instance.SeverTimeHour && Memory.Instance.SeverTimeHour < OwlStringExtensions.ToInt(msystem.SettingLoad("night_start_time")))
		{
			Memory.Instance.MainBGM_Play_ID = 0;
			obj_bg.SetSprite(Memory.Instance.Asset_garden_bg_col as tk2dSpriteCollectionData, "Garden_BG_0");
			Fx_Garden_Sunshine.SetActive(true);	
			Fx_Garden_BugFly.SetActive(false);
		}
		else
		{
			Memory.Instance.MainBGM_Play_ID = 5;
			obj_bg.SetSprite(Memory.Instance.Asset_garden_bg_col as tk2dSpriteCollectionData, "Garden_BG_1");
			Fx_Garden_Sunshine.SetActive(false);	
			Fx_Garden_BugFly.SetActive(true);
		}
		
		// Restarts the music only when the chosen track differs from MainBGM_Prev, so repeated
		// calls within the same period do not replay it.
		if(Memory.Instance.MainBGM_Prev != Memory.Instance.MainBGM_Play_ID)
		{
			GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlayBGM_Main(Memory.Instance.MainBGM_Play_ID);
		}
	}
	
}
