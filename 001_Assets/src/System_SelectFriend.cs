/*
 * Runs the helper picker for an exploration. ShowSelectFriend stores the call's settings and posts
 * a friend-list request, and GetFriendList then posts a recommended-users request. GetRecommanded
 * fills the grid from both replies and opens the window. AddFriend and RemoveFriend keep
 * select_list within a cap for each choochun, and ShowTime recomputes the remaining time after
 * each change. Confirm sends select_list to the caller's target, and a failed request alerts the
 * player and closes the window.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using OwlDataAssetComponent;

//	helpers for an exploration : friends (choochun "0") and recommended users (choochun "1")
public class System_SelectFriend : MonoBehaviour {
	public GameObject	Object_Friend_Grid;		//	slots : Friend_Slot, "user_name", "reduce_time", "check"
	public tk2dTextMesh	Label_Time;

	/// <summary>
	/// Base exploration time parsed from tamhum_time; ShowTime subtracts the avatar reductions from
	/// it.
	/// </summary>
	private int			set_time;
	private GameObject	set_target;
	private int			set_select_count;
	/// <summary>
	/// Caps how many recommended users may be picked; it is also sent as the count of recommended
	/// users to fetch.
	/// </summary>
	private int			set_osusume_count;
	/// <summary>
	/// Method name that Confirm sends to set_target, with select_list as its argument.
	/// </summary>
	private string		set_send_msg;

	/// <summary>
	/// Kept between the two server replies, so GetRecommanded can only run after GetFriendList has
	/// stored it.
	/// </summary>
	private XmlNodeList	friendNode;
	/// <summary>
	/// Each entry has the keys friend_key, avata_id, reduce_time and choochun, and it is passed to
	/// the target as is.
	/// </summary>
	private List<Dictionary<string, string>> select_list = new List<Dictionary<string, string>>();

	public void ShowSelectFriend ( string mand_group, string tamhum_id, string tamhum_time, GameObject target, int select_count, int osusume_count, string send_msg ) {
		// Loading stays shown until GetRecommanded or Fail_Connect closes it.
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		set_time			= tamhum_time.ToInt();
		set_target			= target;
		set_select_count	= select_count;
		set_osusume_count	= osusume_count;
		set_send_msg		= send_msg;
		// Cleared so picks from an earlier opening don't count against the caps or the time.
		select_list.Clear();

		Dictionary<string, string> FormData = new Dictionary<string, string>();
		FormData.Add("uuid", Memory.Instance.uuid);
		FormData.Add("user_key", Memory.Instance.userkey);
		GetComponent<HttpRequester>().Request_Form(Memory.Instance.serverUrl + "/ajax_GetFriendList_v2.aspx", FormData, GetFriendList, Fail_Connect);
	}

	void GetFriendList ( XmlDocument xmlData ) {
		friendNode = xmlData.SelectNodes("//friend");

		Dictionary<string, string> FormData = new Dictionary<string, string>();
		FormData.Add("UUID_Player", Memory.Instance.uuid);
		FormData.Add("user_key", Memory.Instance.userkey);
		FormData.Add("count", set_osusume_count.ToString());
		GetComponent<HttpRequester>().Request_Form(Memory.Instance.serverUrl + "/ajax_GetRecommandedUsers.aspx", FormData, GetRecommanded, Fail_Connect);
	}

	void GetRecommanded ( XmlDocument xmlData ) {
		// The leading // searches the whole document, but ChildNodes[1] still needs at least two
		// top-level nodes in the reply.
		XmlNodeList userNode = xmlData.ChildNodes[1].SelectNodes("//recommandeduser");

		// Friends fill the first slots, then recommended users, and the rest are hidden. With 6
		// slots, 2 friends and 3 users, slots 0-1 are friends, slots 2-4 are users 0-2, and slot 5
		// is hidden. Entries beyond the slot count are not shown.
		for ( int i = 0; i < Object_Friend_Grid.transform.childCount; i++ ) {
			GameObject slot = Object_Friend_Grid.transform.GetChild(i).gameObject;
			if ( i < friendNode.Count ) {
				XmlAttributeCollection friend = friendNode.Item(i).Attributes;
				ListSlot( slot, friend.GetNamedItem("fuuid").Value, friend.GetNamedItem("friendname").Value, friend.GetNamedItem("friendavata").Value, "0" );
			} else if ( i < friendNode.Count + userNode.Count ) {
				XmlNode user = userNode.Item(i - friendNode.Count);
				// The child elements are read by position as key, nickname, avatar id.
				ListSlot( slot, user.ChildNodes[0].InnerText, user.ChildNodes[1].InnerText, user.ChildNodes[2].InnerText, "1" );
			} else {
				slot.SetActive(false);
			}
		}
		// Reposition is needed so the grid closes the gaps left by hidden slots.
		Object_Friend_Grid.GetComponent<UIGrid>().repositionNow = true;
		// select_list is empty here, so the label shows the base time minus the player's own
		// avatar.
		ShowTime();

		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(9);
		GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	void ListSlot ( GameObject slot, string key, string nickname, string avata_id, string choochun ) {
		slot.SetActive(true);
		Friend_Slot friend = slot.GetComponent<Friend_Slot>();
		friend.friend_key		= key;
		friend.friend_avata		= avata_id;
		// Stored as text so AddFriend can receive it and keep it in select_list unchanged.
		friend.reduce_time		= GetReduceTime(avata_id).ToString();
		friend.friend_choochun	= choochun;

		// Nicknames arrive URL-escaped from the server.
		slot.transform.FindChild("user_name").GetComponent<SysFontText>().Text		= WWW.UnEscapeURL(nickname);
		slot.transform.FindChild("reduce_time").GetComponent<tk2dTextMesh>().text	= string.Format("-{0}", friend.reduce_time);
		// All toggles start unticked to match the freshly cleared select_list.
		slot.transform.FindChild("check").GetComponent<UIToggle>().value				= false;
	}

	//	a helper shortens the exploration by the reduce_time of its avatar, as the player's own avatar does
	int GetReduceTime ( string avata_id ) {
		// Avatar id "0" is looked up as "1".
		if ( avata_id == "0" ) avata_id = "1";
		return OwlDataAssetManager.Instance.GetDataById("db_avata_icon_list", "reduce_time", avata_id).ToInt();
	}

	void ShowTime () {
		// Example: set_time 60, own avatar 10, helpers 5 and 8 gives 37. A negative result is
		// shown as 0.
		int time = set_time - msystem.GetMyAvataTime();
		foreach ( Dictionary<string, string> select in select_list ) {
			time -= select["reduce_time"].ToInt();
		}
		Label_Time.text = Mathf.Max(time, 0).ToString();
	}

	public void AddFriend ( string friend_key, string avata, string reduce_time, string choochun ) {
		int count = 0;
		foreach ( Dictionary<string, string> select in select_list ) {
			if ( select["choochun"] == choochun ) count++;
		}
		// When the cap for this choochun is reached, the tick is undone in the UI and nothing is
		// added. Example: with set_select_count 2 and two friends picked, ticking a third friend
		// unticks it again.
		if ( count >= ( choochun == "1" ? set_osusume_count : set_select_count ) ) {
			for ( int i = 0; i < Object_Friend_Grid.transform.childCount; i++ ) {
				Transform slot = Object_Friend_Grid.transform.GetChild(i);
				if ( slot.GetComponent<Friend_Slot>().friend_key == friend_key ) {
					slot.FindChild("check").GetComponent<UIToggle>().value = false;
				}
			}
			return;
		}
		Dictionary<string, string> add = new Dictionary<string, string>();
		add.Add("friend_key", friend_key);
		add.Add("avata_id", avata);
		add.Add("reduce_time", reduce_time);
		add.Add("choochun", choochun);
		select_list.Add(add);
		ShowTime();
	}

	public void RemoveFriend ( string friend_key ) {
		// Removes every entry with this key, and does nothing if there is none.
		select_list.RemoveAll( select => select["friend_key"] == friend_key );
		ShowTime();
	}

	void Fail_Connect () {
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		// Ids 38 and 3 are Txt.common_retry and Txt.common_ok.
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	//	go with the selected helpers
	void Confirm () {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
		// With DontRequireReceiver, a target without that method raises no error.
		set_target.SendMessage(set_send_msg, select_list, SendMessageOptions.DontRequireReceiver);
	}

	void CloseWin () {
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(1);
		GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	void ResetBackbutton () {
		Memory.Instance.BackButton = false;
	}
}
