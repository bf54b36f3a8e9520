/*
 * Shows a paged mail inbox of up to three pages. ShowList shows the loading screen and calls
 * GetMailCount. Its callback, CheckMailCount, stores the totals and requests the current page
 * through GetMailList. SetMailList then fills the fixed child rows of listObj, updates the header
 * and page label, hides the loading screen and shows the window. Any failed request goes to
 * Fail_Connect, which closes the loading screen, shows an alert and closes the window. In each
 * row, exactly one of the children "false" (empty), "true" (item mail) or "notice" (plain message)
 * is left active.
 */
using UnityEngine;
using System.Collections.Generic;

public class mail_main: MonoBehaviour {

	public GameObject listObj;
	public GameObject label_new_mail;
	public GameObject listPageObj;
	private int get_mail_count;
	private int get_mail_count_new;
	
	/// <summary>
	/// The page is 1-based, and PagePrev and PageNext keep it between 1 and 3.
	/// </summary>
	private int MailPage = 1;
	
	private GameObject ShowConnectServer;
	private static Dictionary<string,int> ja;

    /// <summary>
    /// Holds the icon sprite's own collection, stored under "set_collection" the first time an item
    /// row is filled. The default icon case draws from it.
    /// </summary>
    private Dictionary<string, tk2dSpriteCollectionData> get_tk2dcollection = new Dictionary<string, tk2dSpriteCollectionData>();
	
	public void CloseWin(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		
		// If a Menu_Panel clone exists, it rechecks mail behind a loading screen. Otherwise the
		// main_top Menu_Top does the check.
		if(GameObject.Find("Menu_Panel(Clone)")){
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			GameObject.Find("Menu_Panel(Clone)").gameObject.GetComponent<Menu_Panel>().MainCheckMail();
		}
		else{
			GameObject.Find("main_top").gameObject.GetComponent<Menu_Top>().MainCheckMail();
		}
		
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	private void ResetBackbutton(){
		Memory.Instance.BackButton = false;
	}
	
	public void ShowList(){
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().ShowLoading();
		// The page label is set before the requests go out and set again after the list arrives.
		SetPageObject();
		GetMailCount();
	}

	void Fail_Connect(int result, string message)
	{
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	public void GetMailCount(){
		string url = Memory.Instance.serverUrl + "/ajax_GetMailCount_v2.aspx";
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("uuid", Memory.Instance.uuid);
		param.Add("user_key", Memory.Instance.userkey);
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<MailInfo>(url, param, CheckMailCount, Fail_Connect);
	}
	
	private void CheckMailCount(MailInfo mcount){
		// Both counts are kept for the header text set at the end of SetMailList.
		get_mail_count_new = mcount.item_not_recv_count;
		get_mail_count = mcount.count;
		GetMailList();
	}
	
	public void GetMailList(){
		string url = Memory.Instance.serverUrl + "/ajax_GetMailList_v2.aspx";
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("uuid", Memory.Instance.uuid);
		param.Add("user_key", Memory.Instance.userkey);
		param.Add("page", MailPage.ToString());

		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<MailList>(url, param, SetMailList, Fail_Connect);
	}
	
	private void SetMailList(MailList getMail){
		// If there are fewer mails than rows, the extra rows stay empty. If there are more, the
		// extra mails are not shown.
		int maxcount = getMail.mails.Count;
		
		for(int i = 0;i < listObj.transform.childCount; i++){
			GameObject targetObj = listObj.transform.GetChild(i).gameObject;
			mail_list targetClass = targetObj.GetComponent<mail_list>();
			GameObject targetPanel = targetObj.transform.FindChild("false").gameObject;
			GameObject itemPanel = targetObj.transform.FindChild("true").gameObject;
			GameObject itemNotice = targetObj.transform.FindChild("notice").gameObject;
			// All three children are activated first, and the branches below then deactivate the
			// ones this row does not use.
			itemPanel.SetActive(true);
			targetPanel.SetActive(true);
			itemNotice.SetActive(true);
			if(i < maxcount){
				targetPanel.SetActive(false);
				targetClass.mailid = System.Convert.ToInt32(getMail.mails[i].idx);
				targetClass.itemid = getMail.mails[i].item_id;
				targetClass.itemType = System.Convert.ToInt32(getMail.mails[i].item_type);
				targetClass.itemCount = getMail.mails[i].item_count;
				targetClass.mailPanel = this.gameObject;
				targetClass.itemrecv = getMail.mails[i].is_item_recv;
				
				// delta_time is in seconds. Under 60 s gives a count of 0 with text 102, and 90 s
				// gives 1 with text 103. For 7200 s, the count becomes 120, which is at least 24,
				// so it becomes 5 with text 104.
				int time_count = 0;
				string time_text = msystem.TextLoad(102);
				float delata_second = System.Convert.ToSingle(getMail.mails[i].delta_time);

				if(delata_second >= 60){
					time_count = Mathf.FloorToInt(delata_second/60);
					time_text = msystem.TextLoad(103);
				}

				if(time_count >= 24){
					time_count = Mathf.FloorToInt(time_count/24);
					time_text = msystem.TextLoad(104);
				}
				
				if(getMail.mails[i].item_type != 0){
					itemNotice.SetActive(false);
					itemPanel.transform.FindChild("time").gameObject.GetComponent<SysFontText>().Text = string.Format(time_text, time_count);
					itemPanel.transform.FindChild("title").gameObject.GetComponent<SysFontText>().Text = getMail.mails[i].mail_title;
					itemPanel.transform.FindChild("text").gameObject.GetComponent<SysFontText>().Text = getMail.mails[i].message;
					
					tk2dBaseSprite itemSprite = itemPanel.transform.FindChild("icon").GetComponent<tk2dBaseSprite>();
                    if (!get_tk2dcollection.ContainsKey("set_collection"))
                    {
                        get_tk2dcollection.Add("set_collection", itemPanel.transform.FindChild("icon").GetComponent<tk2dSprite>().Collection);
                    }
					
					// The key is item_type*100 followed by item_id as text. For example, type 3
					// and id 7 give "3007". The first matching row is used.
					Dictionary<string, string> item_data = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_mail_icon_setting", "new_fid", string.Format("{0}{1}", System.Convert.ToInt32(getMail.mails[i].item_type)*100,getMail.mails[i].item_id))[0];
					
					// Type 9 uses the row's icon from the mandrake icon collection at full scale.
					// Types 3 and 4 look up the mandrake with "0" or "1" and show its group's seed
					// sprite at 0.7 scale. Type 6 uses the combine material icon. Any other type
					// uses the cached collection.
					switch (getMail.mails[i].item_type.ToString()) {
						case "9":
							itemSprite.transform.localScale = new Vector3(1f,1f,1f);
							itemSprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, item_data["icon"]);
						break;
						
						case "3":				
							itemSprite.transform.localScale = new Vector3(0.7f,0.7f,1f);
							itemSprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", msystem.GetMandrakeData("0", item_data["itemid"])["group"])[0]["sprite"]);
						break;
						
						case "4":
							itemSprite.transform.localScale = new Vector3(0.7f,0.7f,1f);
							itemSprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", msystem.GetMandrakeData("1", item_data["itemid"])["group"])[0]["sprite"]);
						break;
						
						case "6":
							itemSprite.transform.localScale = new Vector3(0.7f,0.7f,1f);
							itemSprite.SetSprite(Memory.Instance.Asset_icon_mand_asset_col as tk2dSpriteCollectionData, OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_combine_mate_list", "id", item_data["itemid"])[0]["icon"]);
						break;
						
						default:
							itemSprite.transform.localScale = new Vector3(1f,1f,1f);
                            itemSprite.SetSprite(get_tk2dcollection["set_collection"], item_data["icon"]);
						break;
						
					}
					
					// A received item, or one with a count of zero or less, is dimmed to 40%
					// alpha, and its count and Button are hidden.
					if(getMail.mails[i].is_item_recv || getMail.mails[i].item_count <= 0){
						itemSprite.color = new Color(1f,1f,1f,0.4f);
						itemPanel.transform.FindChild("count").gameObject.SetActive(false);
						itemPanel.transform.FindChild("Button").gameObject.SetActive(false);
					}
					else{
						itemSprite.color = new Color(1f,1f,1f,1f);
						itemPanel.transform.FindChild("count").gameObject.GetComponent<tk2dTextMesh>().text = getMail.mails[i].item_count.ToString();
						itemPanel.transform.FindChild("Button").gameObject.SetActive(true);
					}
				}
				else{
					itemPanel.SetActive(false);
					itemNotice.transform.FindChild("time").gameObject.GetComponent<SysFontText>().Text = string.Format(time_text, time_count);
					itemNotice.transform.FindChild("title").gameObject.GetComponent<SysFontText>().Text = getMail.mails[i].mail_title;
					itemNotice.transform.FindChild("text").gameObject.GetComponent<SysFontText>().Text = getMail.mails[i].message;
					if(getMail.mails[i].is_item_recv){
						itemNotice.transform.FindChild("Button").gameObject.SetActive(false);
					}
					else{
						itemNotice.transform.FindChild("Button").gameObject.SetActive(true);
					}
				}
			}
			else{
				// An empty row gets mailid 0 but keeps a link back to this panel.
				targetClass.mailid = 0;
				targetClass.mailPanel = this.gameObject;
				itemPanel.SetActive(false);
				itemNotice.SetActive(false);
			}
		}
		
		// TextLoad(101) is filled with the total mail count and then the count of items not yet
		// received.
		label_new_mail.GetComponent<SysFontText>().Text = string.Format(msystem.TextLoad(101), get_mail_count, get_mail_count_new);

		// Asks the UIGrid to lay out the rows again after their active children have changed.
		listObj.GetComponent<UIGrid>().repositionNow = true;
		
		SetPageObject();
		
		GameObject.Find("mainControl").gameObject.GetComponent<Main_Control>().CloseLoading();
		
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}
	
	private void PagePrev(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		// Each page change plays a sound, reloads the list and springs the scroll panel back to a
		// fixed position.
		if(MailPage > 1){
			MailPage--;
			ShowList();
			SpringPanel springPanel = listObj.transform.parent.gameObject.GetComponent<SpringPanel>();
			springPanel.target.x = -10f;
			springPanel.target.y = -26f;
			springPanel.target.z = -10f;
			springPanel.enabled = true;
		}
	}

	private void PageNext(){
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		if(MailPage < 3){
			MailPage++;
			ShowList();
			SpringPanel springPanel = listObj.transform.parent.gameObject.GetComponent<SpringPanel>();
			springPanel.target.x = -10f;
			springPanel.target.y = -26f;
			springPanel.target.z = -10f;
			springPanel.enabled = true;
		}
	}
	
	private void SetPageObject(){
		// The "/ 3" here must match the limit in PageNext.
		listPageObj.transform.FindChild("friend_page").gameObject.GetComponent<SysFontText>().Text = MailPage + " / 3";
	}
}
