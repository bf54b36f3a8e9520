/*
 * Drives the shop's detail panel for one seed and is the base that EventSeed, RandomSeed and
 * NormalSeed extend. The constructor reads the seed's row from db_seed_list by id and the selected
 * pot's cool-time record. Every later step reads getDB and the cool-time fields it sets up. The
 * detail panel calls Update each frame to redraw the remaining cool time, and Closing fills and
 * opens the panel. The purchase helpers either apply a server result locally or re-fetch currency
 * or illustration data before alerting the player.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Syderex.CodeExtensions;

public class Seed
{
	public enum SEED_TYPE 
	{
		NormalSeed,
		RandomeSeed,
		EventSeed,
		NormalLimited,
	}

	public const int RANDOM_SEED_PREFIX = 1000;
	public const int EVENT_SEED_PREFIX = 2000;
	public const int RANDOMLIMITED_SEED_PREFIX = 3000;

	protected GameObject m_obj_DetailView;
	protected Shop_PotList_Detail m_DetailView;
	protected SysFontText _discript2;
	/// <summary>
	/// Row of db_seed_list for this seed, keyed by column name; filled by the constructor and read
	/// by Closing, PurchasedAlready and SaveNewUserDataResult.
	/// </summary>
	protected Dictionary<string, string> getDB = new Dictionary<string, string> ();
	/// <summary>
	/// Cool-time record of the pot: index 1 is parsed as the start time and index 2 as the end
	/// time.
	/// </summary>
	protected string[] LoadPotCoolTimeData ;
	protected DateTime coolTime;
	protected TimeSpan cTime;
	protected TimeSpan totalT;
	protected int totalTime;
	/// <summary>
	/// While true, Update rewrites the countdown each frame; Update clears it once the countdown
	/// reaches zero.
	/// </summary>
	protected bool UpdateTime;
	protected string load_show_str;

	protected bool m_EventSeed;
	protected int m_ID;
	protected int m_ItemID;


	public Seed(GameObject arg_obj_DetailView, int arg_PotID, string arg_SeedID, bool arg_Event ) {

		m_ID = OwlStringExtensions.ToInt( arg_SeedID );
		m_obj_DetailView = arg_obj_DetailView;
		m_DetailView	 = arg_obj_DetailView.GetComponent<Shop_PotList_Detail>();
		m_EventSeed		 = arg_Event;
		this.pot_id = arg_PotID;

		_discript2 = arg_obj_DetailView.transform.FindChild("discript2").GetComponent<SysFontText>();

		// Takes the first row matching the id; an id with no row throws here, before any later
		// field is set.
		getDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "id", arg_SeedID)[0];
		m_ItemID = OwlStringExtensions.ToInt( getDB["item_id"] );

		// Looks up the pot's stored key through its index and loads that pot's cool-time record;
		// DateTime.Parse throws if index 1 or 2 is not a parsable date.
		LoadPotCoolTimeData = msystem.LoadCoolTime (Memory.Instance.pot_id[pot_id]);
		coolTime = DateTime.Parse (LoadPotCoolTimeData [2]); 
		// totalT is the full span from start to end, and cTime is the time left from now; cTime is
		// negative once the end has passed.
		totalT = coolTime - DateTime.Parse (LoadPotCoolTimeData [1]);
		cTime = coolTime - DateTime.Now;
		// Format string for the countdown, loaded once so Update does not reload it every frame;
		// it receives hours, minutes and seconds as arguments 0 to 2.
		load_show_str = msystem.TextLoad(95);
	}

	public int pot_id { get; protected set; }

	public virtual void ShowInfo() {
		Veltalor.DebuggingUtility.Log ("Seed base - ShowInfo");
		PlaySound ("DisplayInfo");
	}
	
	public virtual void BuyItem() {
	}
	
	public virtual void PlantSeed() {
	}
	
	public virtual void PlantSeedError() {
	}

	public virtual void Update() {
		if( UpdateTime ) {
			// Recomputed from the clock each frame, so the shown time does not depend on frame
			// rate.
			cTime = coolTime - DateTime.Now;
			// At or below zero, the finished text is shown once and the flag turns off, so later
			// frames do nothing.
			if (cTime.TotalSeconds <= 0) {
				_discript2.Text = msystem.TextLoad (35);
				UpdateTime = false;
			} else {
				// Hours are total hours, not the hour component, so spans over a day keep
				// counting: 1 day 2 h 5 min 7 s gives TotalHours 26.08, shown as 26, 5, 7.
				_discript2.Text = string.Format (load_show_str, (int)cTime.TotalHours, cTime.Minutes, cTime.Seconds);
			}
		}
	}
	
	//================================================================================
	//Help Function
	//================================================================================
	
	protected void Closing() {
	
		m_obj_DetailView.transform.FindChild("name").GetComponent<SysFontText>().Text =	getDB["name"];
		// The data stores line breaks as the literal two characters /n, which are turned into real
		// newlines here.
		m_obj_DetailView.transform.FindChild("discript1").GetComponent<SysFontText>().Text = getDB["discript_1"].Replace("/n", System.Environment.NewLine);

		
		tk2dBaseSprite	tmp_sprite = m_obj_DetailView.transform.FindChild("icon").GetComponent<tk2dBaseSprite>();
		tmp_sprite.SetSprite( Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, getDB["sprite"]);
		
		
		//Get Mandrake
		var rtnDic_group = msystem.MandrakeListCreate( getDB["item_id"] );

		// Walks every pre-made icon in the grid. The first rtnDic_group.Count children get one
		// group entry each and the rest are hidden, so a group larger than the grid shows only as
		// many entries as there are children.
		for( int i=0; i<m_DetailView.mandlist_grid.transform.childCount; ++i ) {
			GameObject _gameObject_of_child = m_DetailView.mandlist_grid.transform.GetChild(i).gameObject;
			if( i < rtnDic_group.Count ) {

				_gameObject_of_child.SetActive(true);
				
				//default base icon 
				tk2dBaseSprite	tmp_mand_sprite =_gameObject_of_child.GetComponent<tk2dBaseSprite>();
				var have_mand_count = msystem.GetMandCount( rtnDic_group[i]["type"].ToInt(), rtnDic_group[i]["id"].ToInt() );

				//change icon base have itme_id
				if( have_mand_count > 0 ) {
					tmp_mand_sprite.SetSprite( Memory.Instance.Asset_icon_mand_group_col as tk2dSpriteCollectionData, msystem.LoadMandrakeSpriteName( rtnDic_group[i]["type"].ToInt(), rtnDic_group[i]["id"].ToInt() ));
					_gameObject_of_child.GetComponent<CollectionBook_Icon>().item_id = rtnDic_group[i]["id"].ToInt();
					_gameObject_of_child.GetComponent<CollectionBook_Icon>().mandrake_id = rtnDic_group[i]["id"].ToInt();
					_gameObject_of_child.GetComponent<CollectionBook_Icon>().mandrake_type = rtnDic_group[i]["type"].ToInt();
					_gameObject_of_child.GetComponent<CollectionBook_Icon>().item_type = "mand";
					_gameObject_of_child.GetComponent<CollectionBook_Icon>().touched = true;
				}
				else {
					_gameObject_of_child.GetComponent<CollectionBook_Icon>().touched = false;
					// Unowned entries show a placeholder: type "0" uses mandrake_n_empty, any
					// other type uses mandrake_r_empty, and touching is turned off.
					if( rtnDic_group[i]["type"] == "0" ) {
						tmp_mand_sprite.SetSprite( Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, "mandrake_n_empty");
					}
					else {
						tmp_mand_sprite.SetSprite( Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, "mandrake_r_empty");					
				 	}
				}
			}
			else {
				_gameObject_of_child.SetActive(false);
			}
		}
		
		// Requests a grid re-layout, since icons may just have been shown or hidden.
		m_DetailView.mandlist_grid.GetComponent<UIGrid>().repositionNow = true;
		
		// Opens the panel through its state machine only after every field has been filled.
		m_obj_DetailView.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");


	}
    /// <summary>
    /// Picks one seed row from all rows whose random_set lies in the inclusive range min to max,
    /// both parsed as integers.
    /// </summary>
    protected Dictionary<string, string> GetRandomSeedID(string min, string max)
    {
        // Rows are keyed 0 to n-1 in the order found, so a label from the picker maps straight
        // back to a row.
        var tmpSeed = new Dictionary<int, Dictionary<string, string>>();
        int tmp_AryCnt = 0;
        for (int i = min.ToInt(); i <= max.ToInt(); i++)
        {
            var rtnDic_Seed = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "random_set", i.ToString());
			for( int subCnt = 0 ; subCnt < rtnDic_Seed.Count ; subCnt++ ) {
				tmpSeed.Add(tmp_AryCnt, rtnDic_Seed [subCnt] );
            	tmp_AryCnt++;
			}
        }

		string[]	getProbStr = new string[ tmpSeed.Count ];
		int[]		getProbValue = new int[ tmpSeed.Count ];

		// Builds parallel label and weight arrays. With min "1" and max "2", where set 1 has two
		// rows weighted 10 and 30 and set 2 has one row weighted 60, the labels are 0, 1, 2 with
		// weights 10, 30, 60.
		for( int i = 0; i < tmpSeed.Count; i++ ) {
			getProbStr[ i ] = i.ToString();

			getProbValue[ i ] = tmpSeed[i]["random_prob"].ToInt();
		}

		ProbCalc2 tmp_prob = new ProbCalc2( getProbStr, getProbValue );

		// ProbCalc2 returns one of the labels; parsing it back gives the key of the chosen row.
		return tmpSeed[tmp_prob.GetNext().ToInt()];
	}


    /// <summary>
    /// The shop data is indexed by item id; any value other than "0" counts as already bought.
    /// </summary>
    protected bool PurchasedAlready()
    {
        var nowBaseSeedShopData = msystem.LoadSeedShopData();
		if( nowBaseSeedShopData[ getDB["item_id"].ToInt() ] != "0" ) 
			return true;
		else
			return false;
	}

    /// <summary>
    /// Handles the purchase reply. Success updates local data and the UI, the two sync codes
    /// re-fetch server state, and any other code shows the generic connection failure.
    /// </summary>
    protected void SaveNewUserDataResult(BuyIllustResult result)
    {
        if (result.result == (int)GlobalConsts.ErrorNumber.Success) {
			// On success, the server's money and star values are written locally, the top bar and
			// pot info refresh, loading closes, and a message names the bought seed.
			msystem.SaveSeedShopData(result.illust_id);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money, false);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star, false);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
	        GameObject.Find("sceneControl").GetComponent<sceneControl>().Show_PotInfo ();	
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

			var rtnDic = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", getDB["item_id"]);
			
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox( string.Format( msystem.TextLoad(96), rtnDic[0]["name"]) ,msystem.TextLoad(3), 0, string.Empty);
			
			// Rebuilds the shop window on the same pot with this seed selected, so its new state
			// shows.
			m_DetailView.Parent_panel.GetComponent<Shop_PotList_Main>().ShowWindow(this.pot_id, getDB["id"]);

		}
		else if( result.result == (int)GlobalConsts.ErrorNumber.NEED_SYNC_CURRENCY ) {
			SyncDataNow();
		}
		else if( result.result == (int)GlobalConsts.ErrorNumber.NEED_SYNC_ILLUST ) {
			SyncIllustData();
		}
		else {
			Fail_Connect(0, "error");
		}
	}

	/// <summary>
	/// Sends user_key and uuid; GetUserDataResult handles the reply and Fail_Connect handles any
	/// failure.
	/// </summary>
	protected void SyncDataNow(){

		string httpUrl = Memory.Instance.serverUrl + "/ajax_GetCurrency.aspx";
		var param = new System.Collections.Generic.Dictionary<string, string> ();
		param.Add("user_key", Memory.Instance.userkey);
		param.Add("uuid", Memory.Instance.uuid);

		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetCurrencyResult>(httpUrl, param, GetUserDataResult, Fail_Connect);
	}

	protected void SyncIllustData(){
		
		string httpUrl = Memory.Instance.serverUrl + "/ajax_GetIllust.aspx";
		var param = new System.Collections.Generic.Dictionary<string, string> ();
		param.Add("user_key", Memory.Instance.userkey);
		param.Add("uuid", Memory.Instance.uuid);
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetIllustResult>(httpUrl, param, this.GetIllustResult, Fail_Connect);
	}

	/// <summary>
	/// Overwrites money, star and heart in the saved user data with the server values, then
	/// refreshes the top bar and alerts the player.
	/// </summary>
	protected void GetUserDataResult(GetCurrencyResult result){
		int[] userdata = msystem.LoadUserData();
		userdata [(int)GlobalConsts.ItemType_1_ItemNumber.Money] = result.money;
		userdata [(int)GlobalConsts.ItemType_1_ItemNumber.Star] = result.star;
		userdata [(int)GlobalConsts.ItemType_1_ItemNumber.Heart] = result.heart;
		msystem.SaveUserData (userdata);
		GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(105), msystem.TextLoad(3), 0, string.Empty);
	}

	protected void GetIllustResult(GetIllustResult result){
		// Replaces the cached illustration data with the server copy as a whole.
		Memory.Instance.LoadIllustData = result.illust;
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(105), msystem.TextLoad(3), 0, string.Empty);
	}

	/// <summary>
	/// Both parameters are ignored; every failure closes the loading indicator and shows the same
	/// alert.
	/// </summary>
	protected void Fail_Connect(int result, string message){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
	}

	protected void Fail_ConnectSeeding(int result, string message){
		Fail_Connect (0, "error");
		// After the failure alert, asks scene control to resync the cool-time data.
		GameObject.Find ("sceneControl").GetComponent<sceneControl>().SyncCooltimeData();
		
	}

	protected void PlaySound( string arg_Index ) {
	
		// Only DisplayInfo maps to a sound; any other key plays nothing.
		switch (arg_Index) {
			case "DisplayInfo":
				GameObject.Find("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID (9);
				break;
		}
		
	}
	
	protected void ShowLoading( bool arg_Flag ) {
	
		if( arg_Flag == true ) {
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		}
		else {
		
		}
	
	}
	
}
