/*
 * Shows a paged list of incoming friend requests and lets the player accept or decline them.
 * ShowRequestFriend resets to page 1 and fetches that page as XML. GetRecommanded stores the
 * reply, updates the count labels and collects the distinct avatar icon groups the page needs.
 * CheckFriendIconLoad and LoadFriendsIcon then call each other, loading one asset bundle per group
 * and caching its sprite collection in load_icon_col. Once every group is loaded, ShowFriendList
 * fills the grid slots. Accept and decline send a confirmation, then refresh the friend list and
 * refetch the request list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using UnityEngine;
using Syderex;
using Veltalor;

using Object = UnityEngine.Object;

using OwlDataAssetComponent;

using System.Xml;


public class Friend_Request : MonoBehaviour
{
	
	//要求表示先のオブジェクト
	public SysFontText Label_Request_Count;
	public SysFontText Label_Friend_Count;
	public GameObject PagePanel;
	public GameObject ListGrid;
	
	
	/// <summary>
	/// One-based page number sent as CurrentPage; ShowRequestFriend sets it to 1, and PageNext and
	/// PagePrev move it.
	/// </summary>
	int currentpage;
	GameObject listpageNext;
	GameObject listpagePrev;

	//サーバーから取得してきたXMLをここに格納しておく
	XmlNode getXmlData;
	/// <summary>
	/// getcount_total is the server's total request count across pages, and getcount_page is the
	/// number of entries in the current reply.
	/// </summary>
	int getcount_total;
	int getcount_page;
	
	/// <summary>
	/// Icon loading state. load_group_list holds distinct group names, load_group_index walks
	/// through it, and load_icon_col maps each group name to its loaded sprite collection for
	/// ListSlot.
	/// </summary>
	private int load_group_index = 0;
	private int load_group_count = 0;
	private List<string> load_group_list = new List<string>();
	private Dictionary<string, tk2dSpriteCollectionData> load_icon_col = new Dictionary<string, tk2dSpriteCollectionData>();
	
	// ========	================================	================================ //
	
	void CloseWin() {
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound> ().PlaySE_ID(1);
		this.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}
	
	public void ShowRequestFriend() {
		currentpage = 1;
		// Page buttons are looked up once here and reused by ShowPageInfo.
		listpageNext = PagePanel.transform.FindChild("friend_page_next").gameObject;
		listpagePrev = PagePanel.transform.FindChild("friend_page_prev").gameObject;
		// The page panel stays hidden until ShowPageInfo decides what to show.
		PagePanel.SetActive(false);
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		GetRequestList();
	}
	
	private void GetRequestList() {
        string serverUrl = Memory.Instance.serverUrl + "/ajax_GetRequestedFriendList.aspx";
        Dictionary<string, string> sendInfo = new Dictionary<string, string>();
        sendInfo.Add("uuid", Memory.Instance.uuid);
        sendInfo.Add("user_key", Memory.Instance.userkey);
        sendInfo.Add( "CurrentPage", currentpage.ToString() );
        GetComponent<HttpRequester>().Request_Form(serverUrl, sendInfo, this.GetRecommanded, Fail_ConnectRequest);
	}
	
	void Fail_ConnectRequest() {
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3),	0,string.Empty);
		CloseWin();
	}

    void GetRecommanded(XmlDocument xmlData)
    {
		//XML解析
		getXmlData = xmlData.ChildNodes[1];
		XmlNodeList xmllist = getXmlData.SelectNodes ("//requestedusers");
		getcount_page = xmllist.Count;
		// The total comes from the text of the first totalrequestedusers element, and both labels
		// are formatted from the reply and Memory.
		getcount_total = Convert.ToInt32( xmlData.SelectNodes( "//totalrequestedusers" ).Item(0).InnerText);
		Label_Request_Count.Text = string.Format(msystem.TextLoad(134), getcount_total);
		Label_Friend_Count.Text = string.Format( msystem.TextLoad(135), Memory.Instance.friendcount, Memory.Instance.friendMax );
		
		for(int i=0; i<xmllist.Count; i++){

			// The third child of each entry is the avatar id, and "0" is replaced by "1", the same
			// default that ListSlot applies.
			string avata_col = xmllist.Item(i).ChildNodes[2].InnerText;
			if( avata_col == "0" ){
				avata_col = "1";
			}

			Dictionary<string, string> mand = OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", avata_col)[0];
			string col_name = null;
			// An avatar row with m_type "2" uses the shared "mix" group; any other row takes the
			// group column of its mandrake data.
			if( mand["m_type"] == "2" ){
				//2はミックス栽培物
				col_name = "mix";
			}else{
				col_name = msystem.GetMandrakeData(mand["m_type"], mand["m_id"])["group"];
			}
			
			// The Contains check keeps each group only once in the list, so each bundle is
			// requested once.
			if( load_group_list.Contains(col_name) == false ){
				load_group_list.Add(col_name);
			}
		}
		
		load_group_count = load_group_list.Count;
		
		CheckFriendIconLoad();
    }
	
	void CheckFriendIconLoad() {
		// Loads the bundle for the group at load_group_index. LoadFriendsIcon advances the index
		// and calls back here, so for groups ["3","mix"] it loads icon_mand_group3.unity3d, then
		// icon_mix.unity3d, then shows the list.
		if( load_group_index < load_group_count ){
			if( load_group_list[load_group_index] != "mix" ){
				GetComponent<AssetBundleLoader>().GetSingleAssetBundle(string.Format("icon_mand_group{0}.unity3d", load_group_list[load_group_index]), LoadFriendsIcon);
			}else{
				GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_mix.unity3d", LoadFriendsIcon);
			}
		}else{
			ShowFriendList();
		}
		
	}
	
	void LoadFriendsIcon(AssetBundle tmp_AssetBundle) {
		Object obj = null;
		if( load_group_list[load_group_index] != "mix" ){
			obj = tmp_AssetBundle.Load(string.Format("atlas_icon_mand_group{0}",load_group_list[load_group_index]),typeof(tk2dSpriteCollectionData));
		}else{
			obj = tmp_AssetBundle.Load("atlas_icon_mix",typeof(tk2dSpriteCollectionData));
		}
		tk2dSpriteCollectionData col = obj as tk2dSpriteCollectionData;
		// The collection is stored under its group name, which ListSlot uses as the key.
		load_icon_col.Add( load_group_list[load_group_index], col );
		
		List<Object> temp_atlas_tex = new List<Object>();
		List<Object> temp_atlas_mat = new List<Object>();
		// Each atlas texture and material is loaded explicitly before the bundle is unloaded.
		// Unload(false) keeps objects already loaded from it alive, so the cached collection keeps
		// its textures.
		for(int i = 0;i < col.textures.Length;++i) {
			temp_atlas_tex.Add(tmp_AssetBundle.Load(string.Format("atlas{0}",i)));
			temp_atlas_mat.Add(tmp_AssetBundle.Load(string.Format("atlas{0} material",i)));
		}
		
		tmp_AssetBundle.Unload(false);
		
		load_group_index++;
		CheckFriendIconLoad();
	}
	
	
	
	
	//アイテムリストの表示処理
	void ShowFriendList() {
        if (getcount_total > 0)
        {
			ShowPageInfo(getcount_total);
			int i = 0;
			for(int slot_index=0; slot_index<ListGrid.transform.childCount; slot_index++){
				GameObject Slot = ListGrid.transform.GetChild(slot_index).gameObject;
				// Entry nodes start at child index 2 of the stored node, so slot 0 reads
				// ChildNodes[2] and slot 1 reads ChildNodes[3].
				i = slot_index + 2;			
				
				// Slots beyond the entries on this page are hidden, so a page with 3 entries and a
				// 5-slot grid shows 3 slots.
				if( slot_index < getcount_page ){
					//表示するアイテム分
					Slot.SetActive(true);
					//リスト初期化
					string uuidrivalkey = getXmlData.ChildNodes[i].ChildNodes[0].InnerText;
					string name = getXmlData.ChildNodes[i].ChildNodes[1].InnerText;
					string avata_id = getXmlData.ChildNodes[i].ChildNodes[2].InnerText;
					string cntmandrake = getXmlData.ChildNodes[i].ChildNodes[3].InnerText;
					string comment = getXmlData.ChildNodes[i].ChildNodes[5].InnerText;

					ListSlot(Slot, name, comment, avata_id ,cntmandrake, uuidrivalkey);
					
				}else{
					//使わないアイテム分
					Slot.SetActive(false);	
				}
				
			}
			
			
            // The grid is repositioned so that deactivated slots leave no gaps.
            ListGrid.GetComponent<UIGrid>().repositionNow = true;
            this.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
		} else {
			// With no pending requests the window is closed instead of shown.
			CloseWin();	
		}
        // Loading is closed on both paths, after the window has been shown or closed.
        GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
    }
	
	void ListSlot(GameObject Slot, string nickname, string comment, string avata_id, string cntmandrake, string user_key) {
		
		tk2dBaseSprite m_avata_sp = Slot.transform.FindChild("user_avata").GetComponent<tk2dBaseSprite>();
		// Names and comments are URL-unescaped for display.
		Slot.transform.FindChild("user_name").GetComponent<SysFontText>().Text = WWW.UnEscapeURL(nickname);
		Slot.transform.FindChild("user_comment").GetComponent<SysFontText>().Text = WWW.UnEscapeURL(comment);
		Slot.transform.FindChild("user_mand_count").GetComponent<tk2dTextMesh>().text = cntmandrake;
		
		if( avata_id == "0" ){
			avata_id = "1";
		}
		Dictionary<string, string> avata = OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", avata_id)[0];
		
		// The avatar type chooses the sprite collection; a type other than "mand" or "mix" leaves
		// the sprite as it was.
		if( avata["type"] == "mand" ){
			m_avata_sp.SetSprite( load_icon_col[ msystem.GetMandrakeData(avata["m_type"], avata["m_id"])["group"] ], avata["icon"] );		
		}else if( avata["type"] == "mix" ){
			m_avata_sp.SetSprite( load_icon_col[ "mix" ], avata["icon"] );		
		}

		// The requester key is stored on the slot's Friend_Slot component.
		Slot.GetComponent<Friend_Slot>().friend_key = user_key;

	}
	
	
	void PageNext() {
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		// The page changes before the refetch, so the request asks for the new page; ShowPageInfo
		// hides the buttons at the ends of the range.
		currentpage += 1;
		GetRequestList();
	}
	
	void PagePrev() {
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		currentpage -= 1;
		GetRequestList();
	}
	
	void ShowPageInfo(int getcount) {
		if(getcount > 0){
			PagePanel.SetActive(true);
			listpageNext.SetActive(true);
			listpagePrev.SetActive(true);
			// Five requests fit on a page, so a total of 12 gives CeilToInt(2.4) = 3 pages and a
			// label of "1 / 3" on page 1.
			int totalpage = Mathf.CeilToInt((Convert.ToSingle(getcount) / 5));
            PagePanel.transform.FindChild("friend_page").GetComponent<SysFontText>().Text = string.Format("{0} / {1}",currentpage ,totalpage);	
			// Next is hidden on the last or only page, and Prev is hidden on page 1.
			if(totalpage <= 1 || totalpage == currentpage){
				listpageNext.SetActive(false);
			}
			if(currentpage == 1){
				listpagePrev.SetActive(false);
			}
		}else{
			PagePanel.SetActive(false);
		}
	}

	
	void Fail_Connect() {
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3),	0,string.Empty);
	}
	
	
	
	public void ConfirmFriendYes(string friend_userkey) {
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
        string serverUrl = Memory.Instance.serverUrl + "/ajax_ConfirmFriendRequest.aspx";
        Dictionary<string, string> sendInfo = new Dictionary<string, string>();
        sendInfo.Add("user_key", Memory.Instance.userkey);
        sendInfo.Add("UUID_Player", Memory.Instance.uuid);
		sendInfo.Add("UUID_Friend", friend_userkey);
        sendInfo.Add("Confirm", "YES");
        GetComponent<HttpRequester>().Request_Form(serverUrl, sendInfo, this.AcceptActionYES, Fail_Connect);
	}
	
	
	void AcceptActionYES(XmlDocument xmlData) {
		// The reply is judged by its whole inner text, matched against fixed status words.
		string Recived = xmlData.InnerText;
		if(Recived == "SUCCESS") {
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(136), msystem.TextLoad(3),	0,string.Empty);
			// Only an accepted request refreshes the friend list, because only then does a new
			// friend appear.
			GameObject.Find("Friend_List(Clone)").GetComponent<Friend_GetList>().ShowFriendList();
		} else if(Recived == "FRIEND_FULL") {
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(137), msystem.TextLoad(3),	0,string.Empty);
		} else if(Recived == "FRIEND_TARGET_FULL") {
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(138), msystem.TextLoad(3),	0,string.Empty);
		} else {
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3),	0,string.Empty);
		}
		// Whatever the result, the request list is fetched again so that the handled entry
		// disappears.
		GetRequestList ();
	}
	
	public void AcceptFriend_CANCEL(string friend_userkey) {
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
        string serverUrl = Memory.Instance.serverUrl + "/ajax_ConfirmFriendRequest.aspx";
        Dictionary<string, string> sendInfo = new Dictionary<string, string>();
        sendInfo.Add("user_key", Memory.Instance.userkey);
        sendInfo.Add("UUID_Player", Memory.Instance.uuid);
		sendInfo.Add("UUID_Friend", friend_userkey);
        sendInfo.Add("Confirm", "NO");
        GetComponent<HttpRequester>().Request_Form(serverUrl, sendInfo, this.AcceptActionNO, Fail_Connect);
	}
	
	void AcceptActionNO(XmlDocument xmlData) {
		// Declining refreshes the friend list and then refetches the request list.
		GameObject.Find("Friend_List(Clone)").GetComponent<Friend_GetList>().ShowFriendList();
		GetRequestList ();
	}
	
	
}
