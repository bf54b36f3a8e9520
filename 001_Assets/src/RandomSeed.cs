/*
 * Seed shown in the pot detail view that buys a randomly chosen seed. ShowInfo shows the price or
 * the remaining time. BuyItem opens a two-button confirmation whose handlers are named on the
 * detail view object, and PlantSeed leads to RandomSeedItem. RandomSeedItem checks the balance,
 * picks a seed with GetRandomSeedID and sends ajax_ChangeCoolTimeInfo_v2. SetRandomSeed applies
 * the reply to the cooldown, the currencies and the screens, then closes the window.
 */
using UnityEngine;

public class RandomSeed : Seed
{
	
	private string m_SeedID = string.Empty;
	
	public RandomSeed(GameObject arg_obj_DetailView, int arg_PotID, string arg_SeedID, bool arg_Event) : base(arg_obj_DetailView, arg_PotID, arg_SeedID, arg_Event)
	{
		m_SeedID = arg_SeedID;
	}
	
	public override void ShowInfo()
	{
		base.ShowInfo();
		// Stays true unless the time is still running and the pot's current item is above
		// EVENT_SEED_PREFIX.
		UpdateTime = true;
		
		m_DetailView.random_seeding_btn.SetActive(true);
		m_DetailView.random_seeding_price_icon.SetActive(true);
		m_DetailView.random_seeding_price_value.SetActive(true);

		// While cTime is positive, the purchase button is offered only when index 5 of
		// LoadPotCoolTimeData exceeds EVENT_SEED_PREFIX. Otherwise the button is hidden and the
		// remaining time is shown.
		if(cTime.TotalSeconds > 0)
		{
			if(LoadPotCoolTimeData[5].ToInt() > EVENT_SEED_PREFIX)
			{
				UpdateTime = false;
				m_DetailView.random_seeding_btn.SetActive(true);
				m_DetailView.have_label_1.SetActive(false);
				m_DetailView.have_label_2.SetActive(false);
				m_DetailView.random_seeding_price_icon.SetActive(true);
				m_DetailView.random_seeding_price_value.SetActive(true);
				
				tk2dBaseSprite temp_icon  = m_DetailView.random_seeding_price_icon.GetComponent<tk2dBaseSprite>();
				temp_icon.SetSprite(msystem.GetIconFromPriceType(getDB["buy_type"]));
				m_DetailView.random_seeding_price_value.GetComponent<tk2dTextMesh>().text = getDB["buy_price"];
				_discript2.Text = msystem.TextLoad(35);
			}
			else
			{
				m_DetailView.random_seeding_btn.SetActive(false);
				// TotalHours is cast rather than using Hours, so 25 h 2 m 3 s shows 25, 2, 3
				// instead of wrapping at a day.
				_discript2.Text = string.Format(load_show_str, (int)cTime.TotalHours, cTime.Minutes, cTime.Seconds);
			}
		}
		else
		{
			// With no time left, the counter shows zeros and the price controls appear.
			_discript2.Text = string.Format(load_show_str, 0, 0, 0);
			
			m_DetailView.random_seeding_btn.SetActive(true);
			m_DetailView.have_label_1.SetActive(false);
			m_DetailView.have_label_2.SetActive(false);
			m_DetailView.random_seeding_price_icon.SetActive(true);
			m_DetailView.random_seeding_price_value.SetActive(true);
			
			tk2dBaseSprite temp_icon  = m_DetailView.random_seeding_price_icon.GetComponent<tk2dBaseSprite>();
			temp_icon.SetSprite(msystem.GetIconFromPriceType(getDB["buy_type"]));
			m_DetailView.random_seeding_price_value.GetComponent<tk2dTextMesh>().text = getDB["buy_price"];
		}
		
		// 랜덤씨앗 설명에 들어가는 등급위치의 오브젝트 숨김
		m_DetailView.seed_grade.gameObject.SetActive(false);
		
		// 완료
		m_DetailView.m_Complete.SetActive(false);
		
		Closing();
	}
	
	private bool IsItRandomSeed(int arg_SeedID)
	{
		System.Collections.Generic.Dictionary<string, string> getDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "id", arg_SeedID.ToString() )[0];
		
		if (getDB["item_id"] == "0")
			return true;
		
		return false;
	}
	
	public override void BuyItem()
	{
		// Text 544 takes the name, minimum and maximum. When those two match, text 259 takes the
		// name and the single count instead.
		string temp = string.Format(msystem.TextLoad(544), getDB["name"], getDB["get_min"], getDB["get_max"]);

		if(getDB["get_min"] == getDB["get_max"])
		{
			temp = string.Format(msystem.TextLoad(259), getDB["name"], getDB["get_max"]);
		}
		
		// The detail view object gets its handlers by name: PlantSeed once and PlantSeedError
		// twice.
		Main_Control.GetInstance().ConfirmTypeTwoBtn(temp, msystem.TextLoad(427), msystem.TextLoad(30),
		                                             m_obj_DetailView, "PlantSeedError", "PlantSeed", "PlantSeedError");
	}
	
	public override void PlantSeed()
	{
		RandomSeedItem();
	}
	
	protected void RandomSeedItem()
	{
		// buy_type indexes the user data array, and the purchase goes ahead only when that balance
		// reaches buy_price, e.g. balance 100 against price 100 proceeds.
		if(msystem.LoadUserData()[getDB["buy_type"].ToInt()] >= getDB["buy_price"].ToInt())
		{
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(5);
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			
			// GetRandomSeedID gets get_min and get_max. Only the picked item id is sent to the
			// server.
			System.Collections.Generic.Dictionary<string, string> randomResult = GetRandomSeedID(getDB["get_min"], getDB["get_max"]);
			
			string requestUrl = Memory.Instance.serverUrl + "/ajax_ChangeCoolTimeInfo_v2.aspx";
			System.Collections.Generic.Dictionary<string, string> queryDic = new System.Collections.Generic.Dictionary<string, string>();
			
			queryDic.Add("user_key", Memory.Instance.userkey);
			queryDic.Add("uuid", Memory.Instance.uuid);
			queryDic.Add("id", Memory.Instance.pot_id[pot_id].ToString());
			// The picked id is sent with RANDOM_SEED_PREFIX added. SetRandomSeed removes the
			// prefix from the returned id before looking up the name.
			queryDic.Add("item_id", (randomResult["item_id"].ToInt() + RANDOM_SEED_PREFIX).ToString());
			// This is the same value ShowInfo compares with EVENT_SEED_PREFIX.
			queryDic.Add("current_item_id", LoadPotCoolTimeData[5]);
			queryDic.Add("key_category", 4.ToString());

			// buy_type "1" charges money and "2" charges star. Any other value sends neither
			// field.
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
			
			// The setting is multiplied by 60, e.g. 30 sends 1800.
			queryDic.Add("endtime", (msystem.SettingLoad("shop_seed_cooltime").ToInt() * 60).ToString());
			
			UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ChangeCoolTimeInfoResult>(requestUrl, queryDic, SetRandomSeed, Fail_ConnectSeeding);
		}
		else
		{
			// The text id is buy_type + 30, so money gives text 31 and star gives text 32.
			// buy_type also goes to GoShop.
			GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(getDB["buy_type"].ToInt() + 30), msystem.TextLoad(3), getDB["buy_type"].ToInt());
		}
	}
	
	protected void SetRandomSeed(ChangeCoolTimeInfoResult result)
	{
		if(result.is_success)
		{
			// The returned endtime fills both time arguments.
			msystem.SaveCoolTimeFromServer(result.id, result.endtime.ToString(), result.endtime.ToString(), result.item_id.ToString());

			// The new values are applied before the top bar below redraws from
			// msystem.LoadUserData().
			msystem.ChangeUserData(  (int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money, addingStatpoint: false );
			msystem.ChangeUserData(  (int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star, addingStatpoint: false );
			
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
			GameObject.Find("sceneControl").GetComponent<sceneControl>().Show_PotInfo();
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();

			// A returned id above the prefix is reduced first, e.g. prefix + 12 looks up item_id
			// 12. The first matching seed row gives the name.
			if (result.item_id > RANDOM_SEED_PREFIX) {
				GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox (string.Format(msystem.TextLoad(37), OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", (result.item_id - RANDOM_SEED_PREFIX).ToString() )[0]["name" ] )
				, msystem.TextLoad(3), 0, string.Empty );
			}
			else {
				GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox (string.Format(msystem.TextLoad(37), OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", result.item_id.ToString() )[0]["name" ])
				                                                                    , msystem.TextLoad(3), 0, string.Empty );
			}

			GameObject.Find("sceneControl").GetComponent<assetbundleControl>().SetAssetBundleFx();
		}
		else
		{
			// A failed reply also triggers SyncCooltimeData, so the local cooldowns are reloaded
			// from the server.
			Fail_Connect(0, "error");
			GameObject.Find("sceneControl").GetComponent<sceneControl>().SyncCooltimeData();
		}
		
		// The detail window closes on both outcomes.
		m_DetailView.Parent_panel.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

}
