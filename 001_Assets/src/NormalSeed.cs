/*
 * NormalSeed fills a pot's seed detail panel and runs the request that plants the seed for a
 * price. ShowInfo sets the grade stars and the buy button and price. It also shows the complete
 * marker when every linked mandrake is owned, and writes the cooltime text. BuyItem opens a
 * confirm dialog with the names PlantSeed and PlantSeedError. PlantSeed checks the player's
 * currency and calls PlantAndBuy, which posts to the server and, on success, stores the new
 * cooltime, applies the spent currency, refreshes the UI and closes the window. PlantSeedItem_Old
 * and UnlockSeedItem send other requests, and SetHaveSeed handles the reply to the older one.
 */
using UnityEngine;

public class NormalSeed : Seed
{
	/// <summary>
	/// Pot id from the constructor, read in BuyItem as a 1-based index into Pot_System_List.
	/// </summary>
	private int m_PotId;

	public NormalSeed(GameObject arg_obj_DetailView, int arg_PotID, string arg_SeedID, bool arg_Event) : base(arg_obj_DetailView, arg_PotID, arg_SeedID, arg_Event)
	{
		m_PotId = arg_PotID;
	}
	
	public override void ShowInfo()
	{
		base.ShowInfo();
		UpdateTime = false;
		
		// "-" or "0" means the seed has no grade; any other value picks a sprite by name, so "3"
		// gives "UI_grade_star_3".
		if(getDB["random_set"] == "-" || getDB["random_set"] == "0")
		{
			m_DetailView.seed_grade.gameObject.SetActive(false);
		}
		else
		{
			m_DetailView.seed_grade.gameObject.SetActive(true);
			m_DetailView.seed_grade.SetSprite(string.Format("UI_grade_star_{0}", getDB["random_set"]));
		}

		// The buttons are changed only when the shop entry for this item id is "0"; otherwise they
		// keep whatever state they already had.
		if (msystem.LoadSeedShopData()[getDB["item_id"].ToInt()] == "0")
		{
			// When this pot's current cooldown item is this seed and time is still left, the buy
			// button is hidden; once cTime reaches zero or below, the same price-showing layout as
			// the else branch is used.
			if(LoadPotCoolTimeData[3] == getDB["item_id"])
			{
				if(cTime.TotalSeconds > 0)
				{
					m_DetailView.random_seeding_btn.SetActive(false);
				}
				else
				{
					m_DetailView.random_seeding_btn.SetActive(true);
					m_DetailView.have_label_1.SetActive(false);
					m_DetailView.have_label_2.SetActive(false);
					m_DetailView.random_seeding_price_icon.SetActive(true);
					m_DetailView.random_seeding_price_value.SetActive(true);
				}
			}
			else
			{
				m_DetailView.random_seeding_btn.SetActive(true);
				m_DetailView.have_label_1.SetActive(false);
				m_DetailView.have_label_2.SetActive(false);
				m_DetailView.random_seeding_price_icon.SetActive(true);
				m_DetailView.random_seeding_price_value.SetActive(true);
			}
		}
		

		// Price icon and value are filled in whether or not the button is visible.
		tk2dBaseSprite temp_icon  = m_DetailView.random_seeding_price_icon.GetComponent<tk2dBaseSprite>();
		temp_icon.SetSprite(msystem.GetIconFromPriceType(getDB["buy_type"]));
		m_DetailView.random_seeding_price_value.GetComponent<tk2dTextMesh>().text = getDB["buy_price"];
		
		// Reset first so the marker shows only when this pass finds every required mandrake.
		m_DetailView.m_Complete.SetActive(false);
		

		// 필요만드라고라 리스트 생성		
		System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, string>> getMandLink;
		getMandLink = msystem.MandrakeListCreate(getDB["item_id"]);
		
		int mandCount = 0;
		
		// Counts the linked entries with a held count above zero, reading keys 0 to Count-1 in
		// order.
		for(int a=0; a < getMandLink.Count; a++)
		{	
			int tempCnt = msystem.GetMandCount(getMandLink[a]["type"].ToInt(), getMandLink[a]["id"].ToInt());
			
			if(tempCnt > 0)
			{
				mandCount++;
			}
			
		}
		
		// With an empty list both counts are zero, so the complete marker is shown.
		if(getMandLink.Count == mandCount)
		{
			m_DetailView.m_Complete.SetActive(true);
		}
		
		// A cooltime that is not a multiple of 60 shows the raw value with text 463; otherwise
		// text 462 shows the value divided by 60. For example, 90 gives "90" and 120 gives "2".
		// The "{1}" slot takes discript_3 with each "/n" turned into a newline.
		if(getDB["seed_cooltime"].ToInt() % 60 != 0)
		{
			_discript2.Text = string.Format(msystem.TextLoad(463) + "{1}", getDB["seed_cooltime"], getDB["discript_3"].Replace("/n", System.Environment.NewLine));
		}
		else
		{
			_discript2.Text = string.Format(msystem.TextLoad(462) + "{1}", (getDB["seed_cooltime"].ToInt() / 60).ToString(), getDB["discript_3"].Replace("/n", System.Environment.NewLine));
		}

		Closing();
	}
	
	public override void BuyItem()
	{
		// Reads pot_cooltime_end from the pot at index m_PotId-1; this only chooses between prompt
		// texts 46 and 544, while the buttons and handler names stay the same.
		bool haveCooltime = GameObject.Find("Garden_Pot").GetComponent<Garden_Pot_panel>().Pot_System_List[m_PotId-1].GetComponent<Garden_Harvest_All>().pot_cooltime_end;
		
		if(haveCooltime)
		{
			Main_Control.GetInstance().ConfirmTypeTwoBtn(string.Format(msystem.TextLoad(46), getDB["name"]), msystem.TextLoad(427), msystem.TextLoad(30),
			                                             m_obj_DetailView, "PlantSeedError", "PlantSeed", "PlantSeedError");
		}
		else
		{
			Main_Control.GetInstance().ConfirmTypeTwoBtn(string.Format(msystem.TextLoad(544), getDB["name"]), msystem.TextLoad(427), msystem.TextLoad(30),
			                                             m_obj_DetailView, "PlantSeedError", "PlantSeed", "PlantSeedError");
		}
	}
	
	public override void PlantSeed()
	{
		int buy_type = getDB["buy_type"].ToInt();
		// buy_type is both the index into the user's currency data and the currency checked
		// against the price.
		int have = msystem.LoadUserData()[buy_type];
		
		int cost = getDB["buy_price"].ToInt();
		
		if( (have - cost) >= 0 )
		{
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(5);
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			
			// The price goes to the money or the star argument to match buy_type, and the other
			// gets 0. For example, a money seed costing 300 calls PlantAndBuy(300, 0); any other
			// buy_type sends 0 for both.
			PlantAndBuy(buy_type == (int)Key.KEY_CATEGORY_MONEY  
			            ? cost
			            : 0
			            , buy_type == (int)Key.KEY_CATEGORY_STAR
			            ? cost
			            : 0);
		}
		else
		{
			// Not enough currency opens the shop with text buy_type+30 for that currency.
			Main_Control.GetInstance().GoShop(msystem.TextLoad(buy_type + 30), msystem.TextLoad(3), buy_type);
		}
	}
	
	public override void PlantSeedError()
	{
		Debug.Log("BuyCanceled");
	}
	
	protected static readonly string kPlantAndBuyPage = "ajax_ChangeCoolTimeForPot.aspx";
	
	protected void PlantAndBuy(int cost_money, int cost_star)
	{
		// The first lambda handles a parsed reply, the second a failed request, and the rest are
		// query key/value pairs.
		Veltalor.NetworksUtility.QueryToServer<CoolTimeChangeForPotResult>
		(
		 kPlantAndBuyPage
		 , (result_packet) =>
		 {
				CoolTimeChangeForPotResult.Result result = (CoolTimeChangeForPotResult.Result)result_packet.result;
				if (result == CoolTimeChangeForPotResult.Result.SUCCESS)
				{
					// cooltime_interval is passed for both of the middle arguments.
					msystem.SaveCoolTimeFromServer(  result_packet.cooltime_id
					                               , result_packet.cooltime_interval.ToString()
					                               , result_packet.cooltime_interval.ToString()
					                               , result_packet.cooltime_item_id.ToString() );
					
					// Applies the packet's use_money and use_star to the stored currency, then the
					// top bar is redrawn from that data.
					msystem.ChangeUserData(  (int)Key.KEY_CATEGORY_MONEY, result_packet.use_money, addingStatpoint: false );
					msystem.ChangeUserData(  (int)Key.KEY_CATEGORY_STAR, result_packet.use_star, addingStatpoint: false );
				
					GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
					GameObject.Find("sceneControl").GetComponent<sceneControl>().Show_PotInfo();
					
					GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

					// Ids above RANDOMLIMITED_SEED_PREFIX carry the offset added in
					// next_cooltime_item_id, so it is removed before the name lookup; [0] expects
					// a matching row.
					if (result_packet.cooltime_item_id > RANDOMLIMITED_SEED_PREFIX) {
						Main_Control.GetInstance().MsgBox( string.Format(msystem.TextLoad(37),
						                                                 OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", ( result_packet.cooltime_item_id - RANDOMLIMITED_SEED_PREFIX ).ToString() )[0]["name"] )
						                   , msystem.TextLoad(3), 0, string.Empty );
					}
					else {
						Main_Control.GetInstance().MsgBox( string.Format(msystem.TextLoad(37),
						                                                 OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", result_packet.cooltime_item_id.ToString() )[0]["name"] )
						                   , msystem.TextLoad(3), 0, string.Empty );
					}

					// The window closes only on SUCCESS; the error branches leave it open.
					m_DetailView.Parent_panel.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
				}
				else if (result == CoolTimeChangeForPotResult.Result.NotExistAccountFromUUID) {
					Fail_Connect((int)result, "error");
				}
				else if (result == CoolTimeChangeForPotResult.Result.NOT_EXIST_COOLTIME) {
					Fail_Connect((int)result, "error");
				}
				else if (result == CoolTimeChangeForPotResult.Result.NEED_SYNC_COOLTIME) {
					// After the error, cooltime data is resynced; the currency branch below calls
					// SyncDataNow instead.
					Fail_Connect((int)result, "error");
					GameObject.Find("sceneControl").GetComponent<sceneControl>().SyncCooltimeData();
				}
				else if (result == CoolTimeChangeForPotResult.Result.NEED_SYNC_CURRENCY) {
					Fail_Connect((int)result, "error");
					SyncDataNow();
				}
				else {
					Fail_Connect((int)result, "error");
				}
				// Runs after every parsed result code, success or error, but not in the
				// request-failure lambda.
				GameObject.Find("sceneControl").GetComponent<assetbundleControl>().SetAssetBundleFx();
			 }
		 		, (result, message) => {
								// If the request itself fails, the error is shown and cooltimes
								// are resynced.
								Fail_Connect(0, "error");
								GameObject.Find("sceneControl").GetComponent<sceneControl>().SyncCooltimeData();
			}
		 , "user_key", Memory.Instance.userkey
		 , "uuid", Memory.Instance.uuid
		 , "cooltime_id", Memory.Instance.pot_id[pot_id].ToString()
		 , "current_cooltime_item_id", msystem.LoadCoolTime(Memory.Instance.pot_id[pot_id])[5]
		 , "next_cooltime_item_id", (getDB["item_id"].ToInt() + RANDOMLIMITED_SEED_PREFIX).ToString()
		 , "current_money", msystem.LoadUserData()[(int)Key.KEY_CATEGORY_MONEY].ToString()
		 , "current_star", msystem.LoadUserData()[(int)Key.KEY_CATEGORY_STAR].ToString()
		 , "use_money", cost_money.ToString()
		 , "use_star", cost_star.ToString()
		 , "cooltime_interval", (getDB["seed_cooltime"].ToInt() * 60).ToString()
		 );
	}
	
	/// <summary>
	/// Sends the seed's id plus the prefix with zero money, star and endtime, and SetHaveSeed
	/// handles the reply.
	/// </summary>
	protected void PlantSeedItem_Old()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		
		string requestUrl = Memory.Instance.serverUrl + "/ajax_ChangeCoolTimeInfo_v2.aspx";
		System.Collections.Generic.Dictionary<string, string> queryDic = new System.Collections.Generic.Dictionary<string, string>();
		
		queryDic.Add("user_key", Memory.Instance.userkey);
		queryDic.Add("uuid", Memory.Instance.uuid);
		queryDic.Add("id", Memory.Instance.pot_id[pot_id].ToString());
		queryDic.Add("item_id", (getDB["item_id"].ToInt() + RANDOMLIMITED_SEED_PREFIX).ToString());
		queryDic.Add("current_item_id", getDB["item_id"].ToInt().ToString() );
		
		
		queryDic.Add("money", "0");
		queryDic.Add("star", "0");
		queryDic.Add("endtime", "0");
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ChangeCoolTimeInfoResult>(requestUrl, queryDic, SetHaveSeed, Fail_ConnectSeeding);
	}
	
	// 구매해금
	protected void UnlockSeedItem()
	{
		// When the balance of the buy_type currency covers buy_price, an ajax_BuyIllust request is
		// sent with the item id as illust_id; otherwise the shop opens for that currency.
		if(msystem.LoadUserData()[getDB["buy_type"].ToInt()] >= getDB["buy_price"].ToInt())
		{
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(5);
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			
			string requestUrl = Memory.Instance.serverUrl + "/ajax_BuyIllust.aspx";
			
			System.Collections.Generic.Dictionary<string, string> queryDic = new System.Collections.Generic.Dictionary<string, string>();
			
			queryDic.Add("user_key", Memory.Instance.userkey);
			queryDic.Add("uuid", Memory.Instance.uuid);
			queryDic.Add("current_money", msystem.LoadUserData()[(int)Key.KEY_CATEGORY_MONEY].ToString());
			queryDic.Add("current_star", msystem.LoadUserData()[(int)Key.KEY_CATEGORY_STAR].ToString());
			queryDic.Add("illust_id", getDB["item_id"]);
			
			// buy_type "1" charges money and "2" charges stars; any other value adds neither key.
			if(getDB["buy_type"] == "1")
			{
				queryDic.Add("money", getDB["buy_price"]);
				queryDic.Add("star", "0");
			}
			else if(getDB["buy_type"] == "2")
			{
				queryDic.Add("money", "0");
				queryDic.Add("star", getDB["buy_price"]);
			}
			
			UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<BuyIllustResult>(requestUrl, queryDic, SaveNewUserDataResult, Fail_Connect);
		}
		else
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(getDB["buy_type"].ToInt() + 30), msystem.TextLoad(3), getDB["buy_type"].ToInt());
		}
	}

	/// <summary>
	/// Handles the reply to PlantSeedItem_Old. On success it stores the cooltime id, applies the
	/// currency, refreshes the UI and shows the seed name; on failure it shows the error and
	/// resyncs cooltimes.
	/// </summary>
	protected void SetHaveSeed(ChangeCoolTimeInfoResult result)
	{
		if(result.is_success){
			msystem.SaveCoolTimeIdFromServer(result.id, result.item_id.ToString());
			
			msystem.ChangeUserData(  (int)Key.KEY_CATEGORY_MONEY, result.money, addingStatpoint: false );
			msystem.ChangeUserData(  (int)Key.KEY_CATEGORY_STAR, result.star, addingStatpoint: false );

			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Show_PotInfo();
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

			// The same offset removal as in PlantAndBuy before looking up the seed name.
			if (result.item_id > RANDOMLIMITED_SEED_PREFIX) {
				GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox (
						string.Format(msystem.TextLoad(37),
				              OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", 
				                                                                                     (result.item_id - RANDOMLIMITED_SEED_PREFIX).ToString() )[0]["name"])
				, msystem.TextLoad(3), 0, string.Empty);
			}
			else {
				GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox (
						string.Format(msystem.TextLoad(37),
				              OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", result.item_id.ToString())[0]["name"])
				, msystem.TextLoad(3), 0, string.Empty);
			}

			GameObject.Find("sceneControl").GetComponent<assetbundleControl>().SetAssetBundleFx();
		}
		else
		{
			Fail_Connect(0, "error");
			GameObject.Find("sceneControl").GetComponent<sceneControl>().SyncCooltimeData();
		}
		
		// Unlike PlantAndBuy, the window closes on failure as well as on success.
		m_DetailView.Parent_panel.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

}
