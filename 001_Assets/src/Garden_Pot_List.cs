/*
 * Lists pot skins from "db_item_skins" rows of type "1" in a grid and lets the player apply or buy
 * one for a pot. ShowWin must run first: it stores the pot id and current sprite, fills the
 * buttons and records each skin's unlock state. TouchedItem does nothing for the skin in use and
 * opens a money confirm for a locked skin with condition "5". Other locked skins get an alert, and
 * unlocked ones get a confirm that ends in ConfirmTouchedItem. A purchase goes to the server
 * through ConfirmBuyItem. The reply either rebuilds the window or starts a currency or illust
 * sync; every failure closes the window.
 */
using UnityEngine;
using System.Collections.Generic;
using Syderex.CodeExtensions;

public class Garden_Pot_List : MonoBehaviour 
{
	/// <summary>
	/// Each grid child is an item button with children "item", "item_name", "lock" (holding
	/// "buy_item" and "lock_text") and "state_icon".
	/// </summary>
	public UIGrid m_grid;
	
	/// <summary>
	/// Skin id of the last tapped button, read by ConfirmTouchedItem and ConfirmBuyItem and cleared
	/// on cancel.
	/// </summary>
	private string m_set_btn_Name;
	private string m_set_potID;
	private string m_set_SpriteName;
	/// <summary>
	/// Unlock state per skin id, rebuilt on each ShowWin and read by TouchedItem.
	/// </summary>
	private Dictionary<string, bool> m_unlock_slot_check;
	
	public void ShowWin(string pot_id, string a_GetItemImage)
	{
		m_set_potID = pot_id;
		m_set_SpriteName = a_GetItemImage;
		
		//DB Load
		m_unlock_slot_check = new Dictionary<string, bool>();
		// The loop below reads keys 0 to Count - 1, so the result must use contiguous int keys
		// from 0.
		Dictionary<int, Dictionary<string, string>> m_GetData = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_item_skins", "type", "1");

		Dictionary<int, Dictionary<string, string>> m_GetData2 = new Dictionary<int, Dictionary<string, string>>();
		// Compacts rows into m_GetData2 with contiguous keys: "get" "1" is kept, "get" "2" only
		// when unlocked, and any other value is dropped. Example: rows with get 1, 2 (locked) and
		// 1 end up as keys 0 and 1.
		int t = 0;
		for(int i=0; i<m_GetData.Count; i++)
		{
			if(m_GetData[i]["get"] == "1")
			{
				m_GetData2[t] = m_GetData[i];
				t++;
			}
			else if(m_GetData[i]["get"] == "2")
			{
				if(msystem.CheckSlotUnLock(m_GetData[i]["condition"], m_GetData[i]["value"]) == true)
				{
					m_GetData2[t] = m_GetData[i];
					t++;
				}
			}
		}
					

		// Rows beyond the number of grid children are not shown. Children beyond the number of
		// rows are hidden.
		for(int i=0; i<m_grid.transform.childCount; i++)
		{
			tk2dSlicedSprite _ItemButton = m_grid.transform.GetChild(i).GetComponent<tk2dSlicedSprite>();
			
			if(i < m_GetData2.Count)
			{
				_ItemButton.gameObject.SetActive(true);
				
				//아이템 이미지
				_ItemButton.transform.FindChild("item").GetComponent<tk2dSprite>().SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, m_GetData2[i]["sprite"]);
				// The button name becomes the skin id, which TouchedItem uses for lookup.
				_ItemButton.name = m_GetData2[i]["id"]; //버튼에 ID 설정
	
				//아이템 이름 텍스트
				_ItemButton.transform.FindChild("item_name").GetComponent<SysFontText>().Text = m_GetData2[i]["name"].Replace("/n", System.Environment.NewLine);
				
				
				//아이템 잠금 확인
			    bool UnLockStatus = msystem.CheckSlotUnLock(m_GetData2[i]["condition"], m_GetData2[i]["value"]);
				
				//아이템 잠금 오브젝트
				GameObject _LockItem = _ItemButton.transform.FindChild("lock").gameObject;
				GameObject _BuyItem = _LockItem.transform.FindChild("buy_item").gameObject;
				GameObject _LockText = _LockItem.transform.FindChild("lock_text").gameObject;
			    
				if(UnLockStatus == true)
				{
					_LockItem.SetActive(false);
				}
				else
				{
					// Condition "5" shows the price icon and value. Other locked conditions show
					// the unlock condition text instead.
					if(m_GetData2[i]["condition"] == "5") //별로 구매 가능하면 버튼 추가
					{
						_BuyItem.SetActive(true);
												
						//설정된 가격만큼 레이블 설정하기
						_BuyItem.transform.FindChild("price_icon").GetComponent<tk2dSprite>().SetSprite(msystem.GetIconFromPriceType(m_GetData2[i]["price_type"]));
						_BuyItem.transform.FindChild("price").GetComponent<tk2dTextMesh>().text = m_GetData2[i]["price"];
						_LockText.SetActive(false);
					}
					else
					{
						_BuyItem.SetActive(false);
				        _LockText.SetActive(true);	
						_LockText.GetComponent<SysFontText>().Text = msystem.SlotUnlockConditionString(m_GetData2[i]["condition"], m_GetData2[i]["value"]);
					}
				}
				
				// Add throws if two shown rows share an id. The dictionary is recreated at the
				// start of each ShowWin.
				m_unlock_slot_check.Add(m_GetData2[i]["id"], UnLockStatus);
				

				//상점 아이템 태그 설정
				string item_tag = msystem.Hot_icon_name(m_GetData2[i]["state"]);
				if(item_tag == "-")
				{
					//상점 아이템 태그
					_ItemButton.transform.FindChild("state_icon").gameObject.SetActive(false);
				}
				else
				{
					//상점 아이템 태그
					_ItemButton.transform.FindChild("state_icon").gameObject.SetActive(true);
					_ItemButton.transform.FindChild("state_icon").GetComponent<tk2dBaseSprite>().SetSprite(item_tag);
				}
				
				// Runs after the tag step, so the in-use skin's "UI_shop_on" icon overrides any
				// state tag.
				if(m_set_SpriteName == m_GetData2[i]["sprite"])
				{
					_ItemButton.transform.FindChild("state_icon").gameObject.SetActive(true);
					//상점 아이템 태그
					_ItemButton.transform.FindChild("state_icon").GetComponent<tk2dBaseSprite>().SetSprite("UI_shop_on");
					_ItemButton.SetSprite("UI_seed_growing"); //보유하고있는 씨앗 배경
				}
				else
				{
					_ItemButton.SetSprite("UI_seed_select"); //보유하고있지 않은 씨앗 배경
				}

			}
			else
			{
				_ItemButton.gameObject.SetActive(false);
			}
		}
		
		
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		// Buttons are filled before the "show_win" event fires.
		this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void CloseWin()
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	void ResetBackbutton()
	{
		Memory.Instance.BackButton = false;	
	}


	public void TouchedItem(GameObject item_id)
	{
		m_set_btn_Name = 	item_id.name;
		// Takes the first row with this id, so the id must exist in the table. The callback names
		// passed to Main_Control below must match methods in this class.
		Dictionary<string, string> _ItemData = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_item_skins", "id", m_set_btn_Name)[0];
		
		//현재 쓰고 있는 씨앗이면 효과음만 내고 끝내기
		if(_ItemData["sprite"] == m_set_SpriteName)
		{
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(0);
			return;
		}
		
		//쓰고 있지 않는 씨앗이면 확인창으로 넘어가기
		if(m_unlock_slot_check[item_id.name] == false)
		{
			if(_ItemData["condition"] == "5")
			{
		        //구매 경고창
			    List<string> get_price = new List<string>();
			    // Element 0 is the price type and element 1 is the price, the order ConfirmBuyItem
			    // reads.
			    get_price.Add(_ItemData["price_type"]);
			    get_price.Add(_ItemData["price"]);
			    GameObject.Find("mainControl").GetComponent<Main_Control>().ConfirmMoney(get_price, msystem.TextLoad(530), msystem.TextLoad(3), this.gameObject, "ConfirmBuyItem", "CancelTouchedItem");				
			}
			else
			{
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(520), msystem.TextLoad(3), 0);
			}
		}
		else
		{
			//배경 교체 경고창
	        GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(526), msystem.TextLoad(3), this.gameObject, "ConfirmTouchedItem", "CancelTouchedItem");	
		}
	}
	
	void ConfirmTouchedItem()
	{
		// Saves under the same encrypted key that Garden_Pot.PotImageInit reads. The save happens
		// before PotImageInit is called, so the pot shows the new sprite.
		string m_currnt = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_item_skins", "id", m_set_btn_Name)[0]["sprite"];
		
		//설정 저장
		string Seted = new SimpleAES().Encrypt(m_currnt);
		Save.SaveString(new SimpleAES().Encrypt(string.Format("KEY-PotImage-{0}", m_set_potID)), Seted);
		
		//완료 안내창
		GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(string.Format(msystem.TextLoad(524), m_set_potID), msystem.TextLoad(3), 0);
		
		//팟 이미지 교체
		GameObject.Find(string.Format("Pot{0}", m_set_potID)).GetComponent<Garden_Pot>().PotImageInit();
		CloseWin();
	}
	
	void CancelTouchedItem()
	{
		m_set_btn_Name = null;	
	}
	
	void ConfirmBuyItem(List<string> a_price)
	{
		// Example: type "2", price "300" needs LoadUserData()[2] >= 300 and sends money "0", star
		// "300". A type other than "1" or "2" sends neither field.
		if(msystem.LoadUserData()[a_price[0].ToInt()] >= a_price[1].ToInt())
		{
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(5);
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			
			//결제를 시작할 url
			string req_url = Memory.Instance.serverUrl + "/ajax_BuyIllust.aspx";
	
			//결제를 시작할때 보낼 param
			Dictionary<string, string> _param = new Dictionary<string, string>();
			_param.Add("user_key", Memory.Instance.userkey);
			_param.Add("uuid", Memory.Instance.uuid);
			_param.Add("current_money", msystem.LoadUserData()[1].ToString());
			_param.Add("current_star", msystem.LoadUserData()[2].ToString());
			// The server id is the row's "value" column, not its "id".
			_param.Add("illust_id", OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_item_skins", "id", m_set_btn_Name)[0]["value"]);
			
			if(a_price[0] == "1")
			{
				_param.Add("money", a_price[1]);
				_param.Add("star", "0");
			}
			else if(a_price[0] == "2")
			{
				_param.Add("money", "0");
				_param.Add("star", a_price[1]);
			}

			//서버에 구매 시작 전송
			UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<BuyIllustResult>(
				req_url, 				
				_param,
				ResultBuySeedItem,
				Fail_Connect
			);	
		}
		else
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(a_price[0].ToInt() + 30), msystem.TextLoad(3), a_price[0].ToInt());
		}
	}
	
	void ResultBuySeedItem(BuyIllustResult result)
	{
		// The loading indicator stays up during either sync request and is closed by its result
		// handler or Fail_Connect.
		if(result.result == (int)GlobalConsts.ErrorNumber.Success)
		{
			//씨앗 구매 기록 저장
			msystem.SaveSeedShopData(result.illust_id);
			
			//잔액 변경
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Money, result.money, false);
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.star, false);
			
			//화면 상단 잔액 갱신
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			
			// Rebuilds the list with the same pot and sprite, so the lock states are read again
			// after the purchase is saved.
			ShowWin(m_set_potID, m_set_SpriteName);
		}
		else if(result.result == (int)GlobalConsts.ErrorNumber.NEED_SYNC_CURRENCY)
		{
			// The purchase is not retried after the sync; the window closes when the sync
			// finishes.
			SyncDataNow();
		}
		else if(result.result == (int)GlobalConsts.ErrorNumber.NEED_SYNC_ILLUST) //일러스트 갯수가 안맞음.
		{
			SyncIllustData();
		}
		else
		{
			Fail_Connect(0, "error");
		}
	}
	
	void SyncDataNow()
	{
		//결제를 시작할 url
		string req_url = Memory.Instance.serverUrl + "/ajax_GetCurrency.aspx";
	
		//결제를 시작할때 보낼 param
		Dictionary<string, string> _param = new Dictionary<string, string>();
		_param.Add("user_key", Memory.Instance.userkey);
		_param.Add("uuid", Memory.Instance.uuid);

		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetCurrencyResult>(
			req_url, 				
			_param,
			GetUserDataResult,
			Fail_Connect
			);	

	}
	
	void SyncIllustData()
	{
		//결제를 시작할 url
		string req_url = Memory.Instance.serverUrl + "/ajax_GetIllust.aspx";
	
		//결제를 시작할때 보낼 param
		Dictionary<string, string> _param = new Dictionary<string, string>();
		_param.Add("user_key", Memory.Instance.userkey);
		_param.Add("uuid", Memory.Instance.uuid);
		
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<GetIllustResult>(
			req_url, 				
			_param,
			GetIllustResult,
			Fail_Connect
			);	
	}
	
	void GetUserDataResult(GetCurrencyResult result)
	{
		//서버에서 온 원장 수정
		int[] get_Account = msystem.LoadUserData();
		// Only indices 1, 2 and 8 are replaced; the other local values are saved back unchanged.
		get_Account[1] = result.money;
		get_Account[2] = result.star;
		get_Account[8] = result.heart;
		msystem.SaveUserData(get_Account);
					
		//화면 상단 잔액 갱신
		GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();				
		
		//알림창
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(105), msystem.TextLoad(3), 0);//완료
		this.CloseWin();
	}
	
	void GetIllustResult(GetIllustResult result)
	{
		//받은 일러스트 저장
		Memory.Instance.LoadIllustData = result.illust;
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();				
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(105), msystem.TextLoad(3), 0);//완료
		this.CloseWin();
	}

	/// <summary>
	/// Handles both network failures and unrecognised result codes from ResultBuySeedItem.
	/// </summary>
	void Fail_Connect(int result, string message)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();				

		//실패했어요 root1
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0);
		this.CloseWin();
	}	
}
