/*
 * Drives one planted flower slot. It reads the stored growth record, works out each frame how long
 * remains until the ready time, and picks one of five growth sprites plus an hour or minute
 * countdown icon. When the time passes, it marks its index as harvestable on the parent's
 * Garden_Harvest_All and stops updating. A touch then harvests it once, or opens the info panel
 * while it is still growing. Slots whose id is above use_flower_count are never loaded and stay
 * inert.
 */
using UnityEngine;
using Syderex.CodeExtensions;

public class Garden_Flower : MonoBehaviour {
	
	public int Flower_id;
	public int Flower_index;
	public bool TouchedEnable;
	
	////꽃 이펙트등등
		//레벨이펙트
			private Vector3 show_time = new Vector3(1f,1f,1f);
			private Vector3 hide_time = new Vector3(0f,0f,0f);
		//시간표시
		public tk2dBaseSprite _time_bg;
		public tk2dBaseSprite _time_show;
		public tk2dTextMesh _time_value;
	
	////시간계산 변수
	private System.DateTime dTime;
	private System.DateTime nTime;
	private System.TimeSpan rTime;
	private float growTime;
	
	private int nowGrowLevel = 0;
	private string prevSpriteName;
	
	private string[] loadFtime;
	
	private bool growComplete = false;
	
	private tk2dBaseSprite _sprite;
	
	//이전의 시간을 기억해둠 : 변경시에만 텍스트 데이타를 새로 고침
	private string prevTimeshow = null;
	
	void Start()
	{
		if(Flower_id <= OwlStringExtensions.ToInt(msystem.SettingLoad("use_flower_count")))
		{
			_sprite = GetComponent<tk2dBaseSprite>();
			_time_bg.transform.localScale = show_time;
			_time_bg.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, 0);
			TouchedEnable = true;
			LoadFlower();
		}
	}
    
	public void LoadFlower()
	{
		// 현재 꽃 성장 정보를 읽어옴
		loadFtime = msystem.LoadFlowerTime(Flower_id.ToString());
		// A null record leaves loadFtime null, which also keeps Update and ShowFlowerInfo idle.
		if (loadFtime == null) return;

		// Each reload clears the harvest flag, which Update sets again once the ready time passes.
		transform.parent.GetComponent<Garden_Harvest_All>().SetCheck (Flower_index, false);
		
		////기본성장상태에 대한 처리
		growComplete = false;
		growTime = System.Convert.ToSingle(loadFtime[6]);
		
		//현재 시간
		nTime = System.DateTime.Now;
		
		//파종된 종자의 부화일
		dTime = System.DateTime.Parse(loadFtime[2]);
		// An element 3 of "0" marks a weed slot with no seed; it gets no countdown background and
		// uses the flower_jabcho sprites.
		if (loadFtime[3] != "0") {
			rTime = dTime - nTime;
			
			if (rTime.TotalHours >= 1) {
				_time_bg.transform.localScale = show_time;
				_time_show.SetSprite ("UI_time_h");
			} else if (rTime.TotalHours < 1) {
				_time_bg.transform.localScale = show_time;
				_time_show.SetSprite ("UI_time_m");
			} else if (rTime.TotalSeconds < 0) {
				_time_bg.transform.localScale = hide_time;
			}
			_time_bg.transform.localScale = show_time;
			_time_bg.SetSprite (string.Format ("time_seed_{0}", msystem.GetMandrakeData (loadFtime [4], loadFtime [3]) ["group"]));
		} else {
			_time_bg.transform.localScale = hide_time;
		}
		
		ShowFlowerInfo();
	}
	
	private void ShowTimeIcon()
	{
		if (loadFtime [3] != "0") {
			if (rTime.TotalHours >= 1) {
				// Subtracting 0.5 before the rounding "#" format turns hours into whole hours
				// rounded down (2.9 gives 2). Adding 0.5 to minutes rounds them up instead (12.2
				// gives 13).
				string time_show = string.Format ("{0:#}", (rTime.TotalHours - 0.5));
			
				// Text and icon are rewritten only when the shown number changes, not every frame.
				if (prevTimeshow != time_show) {
					_time_show.SetSprite ("UI_time_h");
					_time_value.text = time_show;
					prevTimeshow = time_show;
				}
			
			} else {
				string time_show = string.Format ("{0:#}", (rTime.TotalMinutes + 0.5));
			
				if (prevTimeshow != time_show) {
					_time_show.SetSprite ("UI_time_m");
					_time_value.text = time_show;
					prevTimeshow = time_show;
				}
			}
		}
	}
	
	private void ShowFlowerInfo()
	{
		if(loadFtime == null) return;
		if(growComplete == true)
		{
			nowGrowLevel = 4;
		}
		else
		{
			// Counts the remaining time in quarters of the full growth time, down from 3. With
			// 3600 seconds total, 3600 left gives -1, clamped to 0; 1800 left gives 1; and 100
			// left gives 3. Level 4 comes once the time is past, because the negative remainder
			// floors to -1.
			nowGrowLevel = (int)(3 - Mathf.Floor(Mathf.Floor((float)rTime.TotalSeconds) / Mathf.Floor(growTime) * 4));
		
			if(nowGrowLevel < 0)
			{
				nowGrowLevel = 0;
			}
			else if(nowGrowLevel > 4)
			{
				nowGrowLevel = 4;
			}
		}
		
		if(loadFtime[3] == "0")
		{
			ChangeSprite ("flower_jabcho_" + nowGrowLevel);
		}
		else
		{
			ChangeSprite ("flower_" + loadFtime[4] + "_" + nowGrowLevel);
		}
	}
	
	void ChangeSprite(string spriteName)
	{
		if(prevSpriteName != spriteName)
		{
			_sprite.SetSprite(spriteName);
			prevSpriteName = spriteName;
		}
	}
	
    void Update()
    {
		if (!growComplete && loadFtime != null) {
			nTime = System.DateTime.Now;
			rTime = dTime - nTime;
    	
			// ShowFlowerInfo runs here with the negative remainder, which gives the final sprite,
			// before growComplete stops further updates.
			if (rTime.TotalSeconds < 0)
			{
				////시간이 0초이하임
				transform.parent.GetComponent<Garden_Harvest_All>().SetCheck (Flower_index, true);
				
				ShowFlowerInfo();
				
				_time_bg.transform.localScale = hide_time;
			
				growComplete = true;
			
			} else {
				ShowTimeIcon();
			
				ShowFlowerInfo();
			}
		}
    }
	
	////꽃클릭
	public void TouchedFlower()
	{
		GameObject.Find ("sceneControl").GetComponent<sceneControl>().CloseAllWin();
		
		//성장완료
		if(growComplete && TouchedEnable){
			// Touch is turned off before harvesting, so a second tap cannot start another harvest.
			TouchedEnable = false;
			GetComponent<Garden_Harvest>().GetMandrake(Flower_id);
		}else{	//성장중
			ViewFlowerInfo();
		}
	}
	
	////꽃비주얼 줌인시키기
	private void ViewFlowerInfo(){	
		GameObject.Find ("mainControl").GetComponent<Main_Control>().ShowEventFocus(gameObject, transform.position, 0f, 40f, -50f);
		GameObject.Find ("sceneControl").GetComponent<sceneControl>().Open_FlowerInfo(gameObject, Flower_id);
	}

}
