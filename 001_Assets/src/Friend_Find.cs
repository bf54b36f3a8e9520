/*
 * Runs a friend-search window: it first fetches up to five recommended users, then lets the player
 * search users by nickname page by page and send a friend request. Each server reply is parsed
 * from XML, and the avatar icon atlases it needs are loaded one asset bundle at a time through
 * callbacks before the list slots are filled. Atlases are cached in load_icon_col, which both the
 * recommendation flow and the search flow share, so a group loaded by one flow is not fetched
 * again by the other. ShowFindFriend must run first, because it finds the page buttons that
 * ShowPageInfo later toggles.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class Friend_Find : MonoBehaviour {
	
	/// <summary>
	/// Plays sound effect 1, then sends "close_win" to the window's PlayMaker state machine, which
	/// handles the closing itself.
	/// </summary>
	void CloseWin()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
		
	}
	void ResetBackbutton()
	{
		//Back 버튼 이벤트 리셋
		Memory.Instance.BackButton = false;
	}
	
	/// <summary>
	/// The nickname input whose value TypeNickName copies into inputnickname.
	/// </summary>
	public GameObject inputnickPanel;

	string inputnickname;

	public SysFontText InfoLabel;
	public GameObject PagePanel;
	public GameObject ListGrid;

	/// <summary>
	/// One-based search page number, sent to the server and shown in the pager.
	/// </summary>
	int currentpage;
	GameObject listpageNext;
	GameObject listpagePrev;
	
	
	//recommended user
	XmlNode getXmlData;
	/// <summary>
	/// Icon groups to load for the recommended list, in request order; load_group_index is the
	/// position of the bundle currently being fetched.
	/// </summary>
	List<string> load_group_list = new List<string>();
	/// <summary>
	/// Icon atlas per group name ("mix" or a mandrake group), filled by both loaders and read by
	/// ListSlot to set avatar sprites.
	/// </summary>
	Dictionary<string, tk2dSpriteCollectionData> load_icon_col = new Dictionary<string, tk2dSpriteCollectionData>();
	int load_group_index = 0;
	int load_group_count = 0;
	
	/// <summary>
	/// Resets the search page to 1, caches the next and previous page buttons from PagePanel, hides
	/// the pager and shows the loading overlay until ShowUserList or Fail_ConnectRecomand closes
	/// it.
	/// </summary>
	public void ShowFindFriend()
	{
		InfoLabel.Text = msystem.TextLoad(128); //친구 찾기
		
		currentpage = 1;
		listpageNext = PagePanel.transform.FindChild("friend_page_next").gameObject;
		listpagePrev = PagePanel.transform.FindChild("friend_page_prev").gameObject;
		PagePanel.SetActive(false);
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		LoadRecommand();
	}
	
	/// <summary>
	/// Posts the player's uuid and user key and asks for five users; the reply goes to
	/// GetRecommanded and a connection failure goes to Fail_ConnectRecomand.
	/// </summary>
	void LoadRecommand()
	{
		string URL = Memory.Instance.serverUrl + "/ajax_GetRecommandedUsers.aspx";
		Dictionary<string, string> FormData = new Dictionary<string, string>();
		FormData.Add("UUID_Player", Memory.Instance.uuid);
		FormData.Add("user_key", Memory.Instance.userkey);
		FormData.Add("count", "5");
		GetComponent<HttpRequester>().Request_Form(URL, FormData, GetRecommanded, Fail_ConnectRecomand);
	}
	
	/// <summary>
	/// Unlike Fail_Connect, this failure also closes the window, because there is no list to show.
	/// </summary>
	void Fail_ConnectRecomand()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3));
		CloseWin();
	}
	
	/// <summary>
	/// Keeps the second top-level node of the reply for ShowUserList, then collects every icon
	/// group that is neither cached nor already queued. Child 2 of each user node is the avatar id,
	/// and id "0" is treated as "1". When the avatar row's m_type is "2" the group is "mix";
	/// otherwise the group comes from the mandrake data.
	/// </summary>
	void GetRecommanded(XmlDocument xmlData)
	{
		getXmlData = xmlData.ChildNodes[1];
		
		XmlNodeList node_list = getXmlData.SelectNodes("//recommandeduser");
		for(int i=0;i<node_list.Count;i++)
		{
			string avataID = node_list.Item(i).ChildNodes[2].InnerText;
			if(avataID == "0") avataID = "1";
			Dictionary<string, string> avata_data = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", avataID)[0];
			string group_name = null;
			if(avata_data["m_type"]=="2")
				group_name = "mix";
			else group_name = msystem.GetMandrakeData(avata_data["m_type"], avata_data["m_id"])["group"];
			
			if(!load_icon_col.ContainsKey(group_name))
			if(!load_group_list.Contains(group_name))
				load_group_list.Add(group_name);
		}
		load_group_count = load_group_list.Count;
		
		
		CheckFriendIconLoad();
	}
	
	/// <summary>
	/// Loads the queued bundles one at a time: each LoadFriendsIcon callback advances
	/// load_group_index and calls back here. When the index reaches the count (or nothing was
	/// queued), the list is shown. For example, with groups ["mix","3"] it loads icon_mix.unity3d,
	/// then icon_mand_group3.unity3d, then calls ShowUserList.
	/// </summary>
	void CheckFriendIconLoad()
	{
		if(load_group_index < load_group_count)
		{
			if(load_group_list[load_group_index]=="mix")
				GetComponent<AssetBundleLoader>().GetSingleAssetBundle(
					string.Format("icon_mix.unity3d"),
					LoadFriendsIcon);
			else GetComponent<AssetBundleLoader>().GetSingleAssetBundle(
					string.Format("icon_mand_group{0}.unity3d",load_group_list[load_group_index]),
					LoadFriendsIcon);
		}
		else//추천 리스트 불러오기.
		{
			ShowUserList();
		}
		
	}
	/// <summary>
	/// Caches the group's tk2d sprite collection, then loads each "atlas{i}" texture and "atlas{i}
	/// material" for every texture the collection lists. This happens before Unload(false), which
	/// drops the bundle but keeps the objects already loaded from it.
	/// </summary>
	void LoadFriendsIcon(AssetBundle tmp_AssetBundle)
	{
		object tmp_atlas_icon = null;
		
		if(load_group_list[load_group_index]=="mix")
		tmp_atlas_icon = tmp_AssetBundle.Load(
				string.Format("atlas_icon_mix"), typeof(tk2dSpriteCollectionData));
		else tmp_atlas_icon = tmp_AssetBundle.Load(
				string.Format("atlas_icon_mand_group{0}",load_group_list[load_group_index]), typeof(tk2dSpriteCollectionData));
		
		tk2dSpriteCollectionData atlas_icon = tmp_atlas_icon as tk2dSpriteCollectionData;
		load_icon_col.Add(load_group_list[load_group_index],atlas_icon);
		
		List<object> tmp_tk2dData = new List<object>();
		List<object> tmp_tk2dMat = new List<object>();
		for(int i=0;i<atlas_icon.textures.Length;i++)
		{
			tmp_tk2dData.Add(tmp_AssetBundle.Load(
				string.Format("atlas{0}",i)));
			tmp_tk2dMat.Add(tmp_AssetBundle.Load(
				string.Format("atlas{0} material",i)));
		}
		tmp_AssetBundle.Unload(false);
		load_group_index++;
		CheckFriendIconLoad();
	}
	
	
	/// <summary>
	/// Every child of the kept node except the first counts as a user, so slot i reads child i+1.
	/// For example, 6 children give 5 users in slots 0–4, and any extra slots are hidden. Within a
	/// user node, children 0, 1, 2, 3 and 5 are the key, nickname, avatar id, mandrake count and
	/// comment. Child 4 is not read.
	/// </summary>
	void ShowUserList()
	{
		int max_count = getXmlData.ChildNodes.Count-1;
		int child_ref = 0;
		for(int i=0;i<ListGrid.transform.childCount;i++)
		{
			GameObject user_slot = ListGrid.transform.GetChild(i).gameObject;
			child_ref = i+1;
			if(i < max_count)
			{
				user_slot.SetActive(true);
				string friend_key = getXmlData.ChildNodes[child_ref].ChildNodes[0].InnerText;
				string nickname = getXmlData.ChildNodes[child_ref].ChildNodes[1].InnerText;
				string avata_id = getXmlData.ChildNodes[child_ref].ChildNodes[2].InnerText;
				string mandrake_count = getXmlData.ChildNodes[child_ref].ChildNodes[3].InnerText;
				string comment = getXmlData.ChildNodes[child_ref].ChildNodes[5].InnerText;
				
				ListSlot(user_slot, nickname, comment, avata_id, mandrake_count, friend_key);
			}
			else
			{
				user_slot.SetActive(false);
			}
		}
		ListGrid.GetComponent<UIGrid>().repositionNow = true;
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
	}
	
	/// <summary>
	/// Nickname and comment arrive URL-escaped and are unescaped for display. The sprite is chosen
	/// by the avatar row's "type" field: "mand" looks up the mandrake group atlas, "mix" uses the
	/// mix atlas, and any other type leaves the icon unchanged. The key stored on Friend_Slot is
	/// what the slot later passes on as the receiver.
	/// </summary>
	void ListSlot(GameObject Slot, string nickname, string comment, string avata_id, string cntmandrake, string user_key)
	{
		tk2dBaseSprite icon = Slot.transform.FindChild("user_avata").GetComponent<tk2dBaseSprite>();

		Slot.transform.FindChild("user_name").GetComponent<SysFontText>().Text = WWW.UnEscapeURL(nickname);
		Slot.transform.FindChild("user_comment").GetComponent<SysFontText>().Text = WWW.UnEscapeURL(comment);
		Slot.transform.FindChild("user_mand_count").GetComponent<tk2dTextMesh>().text = cntmandrake;
		//아바타 아이디->저장하고 뿌려주기.

		if(avata_id == "0") avata_id = "1";
		Dictionary<string, string> avata_data = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", avata_id)[0];
		if(avata_data["type"]=="mand")
			icon.SetSprite(load_icon_col[msystem.GetMandrakeData(avata_data["m_type"], avata_data["m_id"])["group"]],
				avata_data["icon"]);
		else if (avata_data["type"]=="mix")
			icon.SetSprite(load_icon_col["mix"],
				avata_data["icon"]);
		Slot.GetComponent<Friend_Slot>().friend_key = user_key;
	}
	public void TypeNickName()
	{
		inputnickname = inputnickPanel.GetComponent<UIInput>().value;
	}
	/// <summary>
	/// Plays sound effect 2 and searches only when a nickname has been typed; otherwise it shows an
	/// alert instead of sending a request.
	/// </summary>
	void FindFriend()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		if(!string.IsNullOrEmpty(inputnickname))
		{	
			GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
			GetFindPage();
		}
		else
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(17), msystem.TextLoad(3));
		}
	}
	/// <summary>
	/// Sends the nickname URL-escaped as UTF-8, together with currentpage, so paging re-sends the
	/// same nickname with a new page number.
	/// </summary>
	void GetFindPage()
	{
		string URL = Memory.Instance.serverUrl + "/ajax_GetFoundedUsers.aspx";
		Dictionary<string, string> FormData = new Dictionary<string, string>();
		FormData.Add("UUID_Player", Memory.Instance.uuid);
		FormData.Add("user_key", Memory.Instance.userkey);
		FormData.Add("NickName", WWW.EscapeURL(inputnickname, System.Text.Encoding.UTF8));
		FormData.Add("CurrentPage", currentpage.ToString());
		GetComponent<HttpRequester>().Request_Form(URL, FormData, GetFindFriend, Fail_Connect);
	}
	/// <summary>
	/// Closes the loading overlay and alerts, leaving the window and its current list in place.
	/// </summary>
	void Fail_Connect()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3));
	}
	
	//find user
	private XmlNode getXmlDataFinded;
	/// <summary>
	/// Total matches across all pages, used for the pager and the info label.
	/// </summary>
	private int getcount_total;
	/// <summary>
	/// Number of user nodes in this page's reply, which is how many slots are filled.
	/// </summary>
	private int getcount_page;
	
	/// <summary>
	/// Icon groups queued for the search flow, kept apart from the recommendation queue but checked
	/// against the same cache.
	/// </summary>
	List<string> load_group_list_add = new List<string>();
	int load_group_index_add = 0;
	int load_group_count_add = 0;
	
	/// <summary>
	/// Reads the total from the first "totalfoundeduser" node and counts the "recommandeduser"
	/// nodes on this page, then queues uncached icon groups the same way GetRecommanded does.
	/// </summary>
	void GetFindFriend(XmlDocument xmlData)
	{
		getXmlDataFinded = xmlData.ChildNodes[1];
		
		getcount_total = System.Convert.ToInt32(xmlData.SelectNodes("//totalfoundeduser").Item(0).InnerText);
		getcount_page = xmlData.SelectNodes("//recommandeduser").Count;
		
		XmlNodeList node_list = xmlData.SelectNodes("//recommandeduser");
		for(int i=0;i<node_list.Count;i++)
		{
			string avataID = node_list.Item(i).ChildNodes[2].InnerText;
			if(avataID == "0") avataID = "1";
			Dictionary<string, string> avata_data = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", avataID)[0];
			string group_name = null;
			if(avata_data["m_type"]=="2")
				group_name = "mix";
			else group_name = msystem.GetMandrakeData(avata_data["m_type"], avata_data["m_id"])["group"];
			
			if(!load_icon_col.ContainsKey(group_name))
			if(!load_group_list_add.Contains(group_name))
				load_group_list_add.Add(group_name);
		}
		load_group_count_add = load_group_list_add.Count;
		
		CheckFriendIconLoadFind();
	}
	
	/// <summary>
	/// Same one-bundle-at-a-time chain as CheckFriendIconLoad, but it uses the search queue and
	/// ends in ShowFindedUserList.
	/// </summary>
	void CheckFriendIconLoadFind()
	{
		if(load_group_index_add < load_group_count_add)
		{
			if(load_group_list_add[load_group_index_add]=="mix")
				GetComponent<AssetBundleLoader>().GetSingleAssetBundle(
					string.Format("icon_mix.unity3d"),
					LoadFriendsIconAdd);
			else GetComponent<AssetBundleLoader>().GetSingleAssetBundle(
					string.Format("icon_mand_group{0}.unity3d",load_group_list_add[load_group_index_add]),
					LoadFriendsIconAdd);
		}
		else
		{
			ShowFindedUserList();
		}
		
	}
	/// <summary>
	/// Same loading steps as LoadFriendsIcon, driven by the search queue and index.
	/// </summary>
	void LoadFriendsIconAdd(AssetBundle tmp_AssetBundle)
	{
		object tmp_atlas_icon = null;
		
		if(load_group_list_add[load_group_index_add]=="mix")
		tmp_atlas_icon = tmp_AssetBundle.Load(
				string.Format("atlas_icon_mix"), typeof(tk2dSpriteCollectionData));
		else tmp_atlas_icon = tmp_AssetBundle.Load(
				string.Format("atlas_icon_mand_group{0}",load_group_list_add[load_group_index_add]), typeof(tk2dSpriteCollectionData));

		
		tk2dSpriteCollectionData atlas_icon = tmp_atlas_icon as tk2dSpriteCollectionData;
		load_icon_col.Add(load_group_list_add[load_group_index_add],atlas_icon);
		
		List<object> tmp_tk2dData = new List<object>();
		List<object> tmp_tk2dMat = new List<object>();
		for(int i=0;i<atlas_icon.textures.Length;i++)
		{
			tmp_tk2dData.Add(tmp_AssetBundle.Load(
				string.Format("atlas{0}",i)));
			tmp_tk2dMat.Add(tmp_AssetBundle.Load(
				string.Format("atlas{0} material",i)));
		}
		tmp_AssetBundle.Unload(false);
		load_group_index_add++;
		CheckFriendIconLoadFind();
	}
	
	/// <summary>
	/// With no matches on page 1 it only alerts, and both slots and pager keep their previous
	/// state. Otherwise slot i reads child i+2 of the kept node, skipping the two leading children,
	/// and fills as many slots as getcount_page.
	/// </summary>
	void ShowFindedUserList()
	{
		if(getcount_total == 0 && currentpage == 1)
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(130), msystem.TextLoad(3));
		}
		else
		{
			InfoLabel.Text = string.Format(msystem.TextLoad(129), getcount_total);
			
			ShowPageInfo(getcount_total);
			
			int child_ref = 0;
			for(int i=0;i<ListGrid.transform.childCount;i++)
			{
				GameObject user_slot = ListGrid.transform.GetChild(i).gameObject;
				child_ref = i+2;
				if(i < getcount_page)
				{
					user_slot.SetActive(true);
					string friend_key = getXmlDataFinded.ChildNodes[child_ref].ChildNodes[0].InnerText;
					string nickname = getXmlDataFinded.ChildNodes[child_ref].ChildNodes[1].InnerText;
					string avata_id = getXmlDataFinded.ChildNodes[child_ref].ChildNodes[2].InnerText;
					string mandrake_count = getXmlDataFinded.ChildNodes[child_ref].ChildNodes[3].InnerText;
					string comment = getXmlDataFinded.ChildNodes[child_ref].ChildNodes[5].InnerText;
					
					ListSlot(user_slot, nickname, comment, avata_id, mandrake_count, friend_key);
				}
				else
				{
					user_slot.SetActive(false);
				}
			}
		}
		ListGrid.GetComponent<UIGrid>().repositionNow = true;
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
	}
	
	/// <summary>
	/// No bound check is done here. Staying in range depends on ShowPageInfo hiding the next button
	/// on the last page.
	/// </summary>
	void PageNext()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		currentpage++;
		GetFindPage();
	}
	/// <summary>
	/// Relies on ShowPageInfo hiding the previous button on page 1.
	/// </summary>
	void PagePrev()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		currentpage--;
		GetFindPage();
	}
	/// <summary>
	/// Assumes five users per page. For example, 12 matches give ceil(12/5.0) = 3 pages: on page 3
	/// the next button is hidden, and on page 1 the previous button is hidden. With 5 or fewer
	/// matches both are hidden.
	/// </summary>
	void ShowPageInfo(int getcount)
	{
		if(getcount > 0)
		{
			PagePanel.SetActive(true);
			listpageNext.SetActive(true);
			listpagePrev.SetActive(true);
			
			int total_pagecount = Mathf.CeilToInt(System.Convert.ToSingle(getcount)/5.0f);
			
			PagePanel.transform.FindChild("friend_page").GetComponent<SysFontText>().Text = 
				string.Format("{0} / {1}", currentpage, total_pagecount);
			
			if(total_pagecount <= 1 || total_pagecount == currentpage) listpageNext.SetActive(false);
			if(currentpage == 1) listpagePrev.SetActive(false);
		}
		else PagePanel.SetActive(false);
	}
	
	/// <summary>
	/// Sends a friend request from this player's uuid to the given uuid; the result code is handled
	/// in FriendKudasaiCalled.
	/// </summary>
	public void FriendKudasai(string friend_uuid)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		//요청
		string URL = Memory.Instance.serverUrl + "/ajax_RequestFriend.aspx";
		Dictionary<string, string> FormData = new Dictionary<string, string>();
		FormData.Add("user_key", Memory.Instance.userkey);
		FormData.Add("uuid_sender", Memory.Instance.uuid);
		FormData.Add("uuid_receiver", friend_uuid);
		GetComponent<HttpRequester>().Request_Form(URL, FormData, FriendKudasaiCalled, Fail_Connect);
	}
	
	/// <summary>
	/// Reads the "code" attribute of the first error node and shows one message for each of codes
	/// "0" to "3"; any other code shows nothing. ShowFindFriend then runs again, which resets to
	/// page 1 and reloads recommendations in place of the search results.
	/// </summary>
	void FriendKudasaiCalled(XmlDocument xmlData)
	{
		string code = xmlData.SelectNodes("//error").Item(0).Attributes.GetNamedItem("code").Value;
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		switch(code)
		{
		case "0":
			//실패
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(131), msystem.TextLoad(3));
			break;
		case "1":
			//성공
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(132), msystem.TextLoad(3));
			break;
		case "2":
			//최대 인원 초과
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(159), msystem.TextLoad(3));
			break;	
		case "3":
			//상대가 최대 인원 초과
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(160), msystem.TextLoad(3));
			break;	
		}
		ShowFindFriend();

	}
}
