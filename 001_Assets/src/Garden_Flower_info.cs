/*
 * Fills the growth info window for one flower. ShowFlowerInfo loads the flower's record, caches
 * the text and gauge components and opens the window. While showWin is set, Update then redraws
 * the remaining time, the gauge and the number of waterings needed. The window closes itself once
 * the ready time passes. The flower object is handed to Garden_UseWater on the same object for
 * watering.
 */
using UnityEngine;
using Syderex.CodeExtensions;

public class Garden_Flower_info : MonoBehaviour {
	public int Flower_id; 								//꽃 아이디
	System.DateTime nTime, dTime;
	System.TimeSpan rTime;
	private string[] loadFtime;							//불러온 꽃정보
	private float tTime;

    public GameObject Object_titleTxt;
    public GameObject Object_timebar;					//시간바
    public GameObject Object_timeTxt;					//시간 텍스트
	
	private tk2dSlicedSprite _gagebar;
	private SysFontText _timeTxt;
	public bool showWin = false;						//창이 켜져있으면 시간갱신
		
	//이전의 시간을 기억해둠 : 변경시에만 텍스트 데이타를 새로 고침
	private string prevTime = null;
		//물 사용관련
	public GameObject Object_have_watercount; 			//보유 물수
	public GameObject Object_need_watercount; 			//필요한 물수
	public GameObject Object_need_label;				//필요한 물을 설명하는 라벨
	
	private tk2dTextMesh _need_watercount;
	private SysFontText _need_label;
	public int WaterNeedCount;							//필요한 물수
	
	private int WaterHaveCount;							//보유중인 
	private double water_time;							//한칸당 물소모될 시간
	
	private string get_need_label_text;
		//씨감별용
	public GameObject jabcho_flower1;
	public GameObject jabcho_flower2;
	
	public GameObject[] hide_panel = new GameObject[3];
	
	
	public void ShowFlowerInfo(GameObject get_flower, int flowerid)
	{
		//물주기용 사이드패널에 물주기할 꽃을 보냄.
		GetComponent<Garden_UseWater>().Object_flower = get_flower;
		
		//사운드
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		
		//받아온 꽃번호
		Flower_id = flowerid;
		
		//창켜짐
		showWin = true;
		
		////오브젝트 데이터 저장
		_gagebar = Object_timebar.GetComponent<tk2dSlicedSprite>();
		_timeTxt = Object_timeTxt.GetComponent<SysFontText>();
		
		////몇쌍텍스트 데이터 준비
		_need_watercount = Object_need_watercount.GetComponent<tk2dTextMesh>();
		_need_label = Object_need_label.GetComponent<SysFontText>();
		get_need_label_text = msystem.TextLoad(76);
		
		////물계산용
		water_time = OwlStringExtensions.ToDouble(msystem.SettingLoad("WateringTime"));
		
		WaterHaveCount = msystem.GetItemHaveCount(Memory.Instance.WateringPotSlotID);
		
	
		//////데이터
		loadFtime = msystem.LoadFlowerTime(Flower_id.ToString());
		
		//파종된 종자의 부화일
		dTime = System.DateTime.Parse(loadFtime[2]);
		
		rTime = dTime - nTime;
		
		//로드한 성장완료 시간
		tTime = OwlStringExtensions.ToSingle(loadFtime[6]);
		
		
		Object_have_watercount.GetComponent<tk2dTextMesh>().text = WaterHaveCount.ToString();
		
		// Weed slots ("0" in element 3) show the first and last weed sprites and title text 91.
		// Seeds take their title from the seed list entry matching the flower's group.
		if(loadFtime[3] == "0")
		{
			jabcho_flower1.GetComponent<tk2dBaseSprite>().SetSprite("flower_jabcho_0");
			jabcho_flower2.GetComponent<tk2dBaseSprite>().SetSprite("flower_jabcho_4");
			Object_titleTxt.GetComponent<SysFontText>().Text = msystem.TextLoad(91);
		}
		else
		{
			Object_titleTxt.GetComponent<SysFontText>().Text = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData ("db_seed_list", "item_id", msystem.GetMandrakeData(loadFtime[4], loadFtime[3])["group"])[0]["name"];
		}
		
		GetComponent<PlayMakerFSM>().Fsm.Event ("show_win");
	}
	
	/////닫기
	public void CloseWin()
	{
		// Clearing showWin stops Update's redraws before the focus is released and the close event
		// fires.
		showWin = false;
		GameObject.Find ("mainControl").GetComponent<Main_Control>().CloseEventFocus();
		
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event ("close_win");
	}

	void Update () {
		if (showWin) {
			nTime = System.DateTime.Now;
			rTime = dTime - nTime;
			
			//시간계산
			if (rTime.TotalSeconds <= 0) {
				// Reaching the ready time shows a zero time, stops updating and closes the window.
				_timeTxt.Text = "0day 00:00:00";
				prevTime = "";
				
				showWin = false;
				
				GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
				
				CloseWin();
				
			} ////시간계산
			else {

				int gagebar_start = 450;
				int gagebar_min = 20;

				// The gauge grows as time runs out. Its width is 450 minus the remaining share of
				// 450, clamped to 20..450, so with 3600 seconds total and 900 left it is 450 - 112
				// = 338.
				int gagebar_calc = (int)(System.Math.Floor(rTime.TotalSeconds) / tTime * gagebar_start);
				int gagebar_result = gagebar_start - gagebar_calc;

				if(gagebar_result < gagebar_min)
				{
					gagebar_result = gagebar_min;
				}
				else if(gagebar_result > gagebar_start)
				{
					gagebar_result = gagebar_start;
				}
				
				_gagebar.dimensions = new Vector2((float)gagebar_result, 20F);

				//시간출력
				if(prevTime != string.Format("{0:d2}", rTime.Seconds))
				{
					// Waterings needed round up, with WateringTime minutes per watering. 25
					// minutes left at 10 minutes per watering needs 3, and the label is given 3 ×
					// 10 = 30 minutes.
					WaterNeedCount = System.Convert.ToInt32(System.Math.Ceiling(rTime.TotalMinutes / water_time) * 1);
					_need_watercount.text = WaterNeedCount.ToString();
					_need_label.Text = string.Format(get_need_label_text, WaterNeedCount*water_time);
					// Days, hours, minutes and seconds come from the TimeSpan parts, e.g. 1day
					// 02:05:09.
					_timeTxt.Text = string.Format ("{0}day {1:d2}:{2:d2}:{3:d2}", rTime.Days, rTime.Hours, rTime.Minutes, rTime.Seconds);
					prevTime = string.Format("{0:d2}", rTime.Seconds);
				}
			} //else
		} //if
	} //Update
} //Garden_Flower_info
