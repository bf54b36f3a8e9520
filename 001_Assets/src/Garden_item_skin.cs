/*
 * Fills and handles the sprinkler skin grid inside the garden item popup. ShowSkinList filters the
 * skin table down to the listed skins, writes each one into a grid slot named after its skin id,
 * and records which slots are unlocked. TouchedItem looks up the touched slot by that name: it
 * selects an unlocked skin through a confirm dialog, or offers a purchase for a locked one.
 * Purchases go to the server, and the reply either refreshes the list or starts a currency or
 * illust resync that ends by closing the popup. m_set_btn_Name carries the chosen skin id from the
 * touch to the confirm handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex.CodeExtensions;

public class Garden_item_skin : MonoBehaviour {
	/// <summary>
	/// Sprite name the sprinkler currently shows. It marks the slot in use and blocks choosing that
	/// skin again.
	/// </summary>
	string sprinker_sprite_name = string.Empty;
	
	public UIDraggablePanel m_panel_list;
	public UIGrid m_grid;
	public GameObject m_panel_lock;
	
	/// <summary>
	/// Unlock flag from the last ShowSkinList call, reused when the list is rebuilt after a
	/// purchase.
	/// </summary>
	bool m_unlock;
	string m_set_btn_Name;
	/// <summary>
	/// Unlock state for each shown skin id, filled by ShowSkinList and read by TouchedItem. A
	/// touched id that is missing here throws.
	/// </summary>
	Dictionary<string , bool> m_unlock_slot_check;
	
	/// <summary>
	/// Listed skin rows, renumbered from 0 with no gaps so that grid slot i shows row i.
	/// </summary>
	Dictionary<int, Dictionary<string, string>> setDB;
	
	public void ShowSkinList(bool a_unlock)
	{
		sprinker_sprite_name = GameObject.Find("0_Sprinkler").GetComponent<tk2dSprite>().CurrentSprite.name;
		m_unlock = a_unlock;
		// A locked popup shows the lock overlay over the whole list.
		bool panel_lock = !a_unlock;
		m_unlock_slot_check = new Dictionary<string, bool>();	
		
		m_panel_lock.SetActive(panel_lock);		
		setDB = new Dictionary<int, Dictionary<string, string>>();					
		Dictionary<int, Dictionary<string, string>> allDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData
		("db_item_skins", "type", "0");
		
		int dbCnt =0;
		for(int i=0; i<allDB.Count; i++){
			// Skins with get "1" are always listed; skins with get "2" are listed only once their
			// unlock condition is met. Rows with any other value are skipped.
			if(allDB[i]["get"] == "1"){
				setDB[dbCnt] = allDB[i];
				dbCnt++;
			}else if(allDB[i]["get"] == "2"){
				if(msystem.CheckSlotUnLock(allDB[i]["condition"] , allDB[i]["value"])){
					setDB[dbCnt] = allDB[i];
					dbCnt++;
				}
			}
		}		
			
		// Only the grid's existing child slots are filled. Slots past the listed count are hidden,
		// and rows beyond the slot count are not shown.
		for(int i=0; i < m_grid.transform.childCount; i++){
			tk2dSlicedSprite item_slot = m_grid.transform.GetChild(i).GetComponent<tk2dSlicedSprite>();
			if(i < setDB.Count){
				item_slot.gameObject.SetActive(true);
				item_slot.transform.FindChild("item").GetComponent<tk2dSprite>().SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData ,setDB[i]["sprite"]);
				// The slot takes the skin id as its name, which is how TouchedItem later finds its
				// row.
				item_slot.name = setDB[i]["id"];
				bool isSlotUnLock = msystem.CheckSlotUnLock(setDB[i]["condition"] , setDB[i]["value"]);
				
				
				GameObject lock_icon = item_slot.transform.FindChild("lock").gameObject;			
				GameObject price_icon = lock_icon.transform.FindChild("buy_item").gameObject;
				GameObject condition_text = lock_icon.transform.FindChild("lock_text").gameObject;
				if(isSlotUnLock){
					lock_icon.SetActive(false);							
				}else if(setDB[i]["condition"] == "5"){
					price_icon.SetActive(true);
					price_icon.transform.FindChild("price_icon").GetComponent<tk2dSprite>().SetSprite(msystem.GetIconFromPriceType(setDB[i]["price_type"]));
					price_icon.transform.FindChild("price").GetComponent<tk2dTextMesh>().text = setDB[i]["price"];
					condition_text.SetActive(false);
				}else{
					price_icon.SetActive(false);
					condition_text.SetActive(true);
					condition_text.GetComponent<SysFontText>().Text = msystem.SlotUnlockConditionString(setDB[i]["condition"] , setDB[i]["value"]);
				}
								
				string icon_hot_or_new = msystem.Hot_icon_name(setDB[i]["state"]);
				// "-" from the state-icon lookup means the skin has no state badge.
				if(icon_hot_or_new == "-"){
					item_slot.transform.FindChild("state_icon").gameObject.SetActive(false);
				}else{
					item_slot.transform.FindChild("state_icon").gameObject.SetActive(true);
					item_slot.transform.FindChild("state_icon").GetComponent<tk2dBaseSprite>().SetSprite(icon_hot_or_new);
				}
				
				// A locked popup disables every slot's collider, so no slot can be touched.
				item_slot.GetComponent<BoxCollider>().enabled = a_unlock;
				
				// Add throws if two listed skins share an id, so ids must be unique within the
				// list.
				m_unlock_slot_check.Add(setDB[i]["id"] , isSlotUnLock);
				// The skin currently in use gets a different background and the "on" badge, which
				// replaces any state badge.
				if(sprinker_sprite_name == setDB[i]["sprite"]){
					item_slot.SetSprite("UI_seed_growing");
					if(!item_slot.transform.FindChild("state_icon").gameObject.activeSelf){
						item_slot.transform.FindChild("state_icon").gameObject.SetActive(true);
					}
					item_slot.transform.FindChild("state_icon").GetComponent<tk2dBaseSprite>().SetSprite("UI_shop_on");
				}else{
					item_slot.SetSprite("UI_seed_select");
				}
			}else{
				item_slot.gameObject.SetActive(false);
			}
		}
	}

		
	public void ResetScroll()
	{		
		m_panel_list.ResetPosition();
	}
	
	public void TouchedItem(GameObject item_id){	
		m_set_btn_Name = item_id.name;
		Dictionary<string, string> find_item = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_item_skins", "id", m_set_btn_Name)[0];	
				
		// Touching the skin already in use only plays a sound.
		if(sprinker_sprite_name == find_item["sprite"]){		
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(0);	
			return;
		}
		if(!m_unlock_slot_check[item_id.name]){			
			if(find_item["condition"] == "5"){
				// The price list holds the type at index 0 and the amount at index 1, which is the
				// order ConfirmBuyItem reads.
				List<string> list_price = new List<string>{find_item["price_type"], find_item["price"]};
				GameObject.Find("mainControl").GetComponent<Main_Control>().ConfirmMoney(list_price , msystem.TextLoad(529), msystem.TextLoad(3), this.gameObject, "ConfirmBuyItem" , "CancelTouchedItem");							
			}else{						
				// A locked skin that cannot be bought only shows an alert.
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert( msystem.TextLoad(520), msystem.TextLoad(3));
			}
			return;
		}
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm( msystem.TextLoad(525), msystem.TextLoad(3), this.gameObject, "ConfirmTouchedItem", "CancelTouchedItem");					
	}
	
	void ConfirmTouchedItem()
	{
		Dictionary<string, string> find_item = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_item_skins", "id", m_set_btn_Name)[0];			
		SimpleAES tempAes2 = new SimpleAES();
		// Both the stored value and its key are encrypted with the same SimpleAES instance before
		// saving.
		string save_sprinker = tempAes2.Encrypt(find_item["sprite"]);
		Save.SaveString(tempAes2.Encrypt("KEY-SprinkerImage"), save_sprinker);	
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(519), msystem.TextLoad(3));	
		// The sprinkler reloads so that it picks up the newly saved skin, and then the info window
		// closes.
		GameObject.Find("0_Sprinkler").GetComponent<Garden_item_sprinker>().LoadGardenItem();
		gameObject.GetComponent<Garden_item_info>().CloseWin();	
	}

	void CancelTouchedItem()
	{
		m_set_btn_Name = null;
	}
	
	void ConfirmBuyItem(List<string> a_price){
		int[] user_data = msystem.LoadUserData();
		// The balance is read at the index given by the price type, which works the same way as in
		// the info popup.
		int my_have = user_data[a_price[0].ToInt()];
		if(my_have >= a_price[1].ToInt()){
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(5);				
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			string send_url = Memory.Instance.serverUrl + "/ajax_BuyIllust.aspx";
			Dictionary<string,string> param = new Dictionary<string , string>();
			param.Add("user_key",Memory.Instance.userkey);
			param.Add("uuid",Memory.Instance.uuid);	
			
			// The current money and star are sent from indices 1 and 2 of the saved user data.
			param.Add("current_money",msystem.LoadUserData()[1].ToString());
			param.Add("current_star",msystem.LoadUserData()[2].ToString());
						
			// The skin row's value column is sent as the illust id.
			param.Add("illust_id", OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_item_skins", "id", m_set_btn_Name)[0]["value"] );			
			if(a_price[0] == "1"){
				param.Add("money",a_price[1]);
				param.Add("star","0");				
			}	else if(a_price[0] == "2"){		
				param.Add("money","0");
				param.Add("star",a_price[1]);						
			}
			
			UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<BuyIllustResult>( send_url, param, (BuyIllustResult result) =>
			{
				ResultBuySeedItem(result);
			},( int a_status , string a_result ) =>{
				Fail_Connect(a_status , a_result);
			});
		}else{
			GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(a_price[0].ToInt()+30),msystem.TextLoad(3), a_price[0].ToInt());
		}
	}
	
	void ResultBuySeedItem(BuyIllustResult result){
		if(result.result == (int)GlobalConsts.ErrorNumber.Success){
			msystem.SaveSeedShopData(result.illust_id);	
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money, false);		
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star , false);		
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);	
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();	
			// After a successful purchase the list is rebuilt with the earlier unlock flag, so the
			// bought skin shows as unlocked.
			ShowSkinList(m_unlock);
		}else if(result.result == (int)GlobalConsts.ErrorNumber.NEED_SYNC_CURRENCY){
			// The server can ask for a currency or illust resync instead of finishing the
			// purchase. Each resync ends with an alert and closes the popup.
			SyncDataNow();
		}else if(result.result == (int)GlobalConsts.ErrorNumber.NEED_SYNC_ILLUST){
			SyncIllustData();
		}else{
			Fail_Connect(0, "error");
		}
	}

	void SyncDataNow()
	{
		string send_url = Memory.Instance.serverUrl + "/ajax_GetCurrency.aspx";
	
		Dictionary<string,string> param = new Dictionary<string , string>();
		param.Add("user_key",Memory.Instance.userkey);
		param.Add("uuid",Memory.Instance.uuid);

		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetCurrencyResult>( send_url, param, (GetCurrencyResult result) =>
		{
			GetUserDataResult(result);
		},( int a_status , string a_result ) =>{
			Fail_Connect(a_status , a_result);
		});
	}
	
	void SyncIllustData()
	{
		string send_url = Memory.Instance.serverUrl + "/ajax_GetIllust.aspx";
	
		Dictionary<string,string> param = new Dictionary<string , string>();
		param.Add("user_key",Memory.Instance.userkey);
		param.Add("uuid",Memory.Instance.uuid);
		

		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetIllustResult>( send_url, param, (GetIllustResult result) =>
		{
			GetIllustResult(result);
		},( int a_status , string a_result ) =>{
			Fail_Connect(a_status , a_result);
		});
	}

	
	void GetUserDataResult(GetCurrencyResult result)
	{
		int[] UserData = msystem.LoadUserData();
		UserData[1] = result.money;
		UserData[2] = result.star;
		// The currency reply overwrites money, star and heart at indices 1, 2 and 8, and then
		// saves the whole array.
		UserData[8] = result.heart;
	
		msystem.SaveUserData(UserData);			

		GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);			

		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();	
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(105), msystem.TextLoad(3));
		gameObject.GetComponent<Garden_item_info>().CloseWin();
	}
	
	void GetIllustResult(GetIllustResult result)
	{
		// The returned illust data replaces the in-memory copy.
		Memory.Instance.LoadIllustData = result.illust;	

		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();	
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(105), msystem.TextLoad(3));
		gameObject.GetComponent<Garden_item_info>().CloseWin();
	}
	
	/// <summary>
	/// Unlike the info popup's failure handler, this one also closes the popup.
	/// </summary>
	void Fail_Connect(int result , string message)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();		
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3));
		gameObject.GetComponent<Garden_item_info>().CloseWin();		
	}
}
