/*
 * Asks the server to remove a friend and reports the result. RemoveFriend shows the loading
 * overlay and posts the ids, and one of two callbacks closes the overlay and shows an alert.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using HutongGames.PlayMaker;
using AccessArchive = Memory.AccessArchive;

public class Friend_Delete : MonoBehaviour
{

	public void RemoveFriend(string fuuid)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();

		string url = Memory.Instance.serverUrl + "/ajax_RemoveFriend.aspx";
		Dictionary<string, string> SendDatas = new Dictionary<string, string>();
		SendDatas.Add("user_key", Memory.Instance.userkey);
		SendDatas.Add("UUID_Player", Memory.Instance.uuid);
		SendDatas.Add("UUID_Friend", fuuid);
		// The form carries the session key, this player's UUID and the friend's UUID;
		// DelFriendData handles a reply and Fail_RemoveFriend handles a failed request.
		gameObject.GetComponent<HttpRequester>().Request_Form(url, SendDatas, DelFriendData, Fail_RemoveFriend);
	}

	private void Fail_RemoveFriend()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
	}

	private void DelFriendData(XmlDocument xml)
	{
		// Reads the value attribute of the first <return> node. A value of 0 only shows text 124,
		// 2 shows the same text and reloads the friend list, and any other value shows text 125
		// and also reloads the list.
		XmlNodeList resultList = xml.SelectNodes("//return");
		int result = System.Convert.ToInt32(resultList.Item(0).Attributes.GetNamedItem("value").Value);
		if (result == 0)
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(124), msystem.TextLoad(3), 0, string.Empty);
		}
		else if (result == 2)
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(124), msystem.TextLoad(3), 0, string.Empty);
			GameObject.Find("Friend_List(Clone)").GetComponent<Friend_GetList>().ShowFriendList();
		}
		else
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(125), msystem.TextLoad(3), 0, string.Empty);
			GameObject.Find("Friend_List(Clone)").GetComponent<Friend_GetList>().ShowFriendList();
		}
	}
}
