/*
 * Sends and receives friend presents, one friend at a time or all at once. Each action shows the
 * loading indicator, builds a form from the session values in Memory.Instance and posts it to a
 * server page. The send actions use this object's HttpRequester and parse XML. The receive actions
 * use the shared UnDisposableObjectsManager.m_HttpRequester with typed results and add the
 * received item locally through msystem.ChangeItemCount. On success a message is shown and the
 * friend list is redisplayed through Friend_GetList. Failures, including non-success result codes,
 * go to Fail_ConnectionOld, which closes loading and alerts.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;
using System.Xml;
using UnityEngine;
using Syderex;
using Veltalor;

using Object = UnityEngine.Object;

public class Friend_Present : MonoBehaviour
{
	
	
	/// <summary>
	/// friend_key identifies the receiving friend and is sent as UUID_Friend.
	/// </summary>
	public void PresentSend(string friend_key){
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		
		string serverUrl = Memory.Instance.serverUrl+"/ajax_SendAPresent.aspx";
        Dictionary<string, string> sendInfo = new Dictionary<string, string>();
        sendInfo.Add("user_key", Memory.Instance.userkey);
        sendInfo.Add("UUID_Player", Memory.Instance.uuid);
		sendInfo.Add("UUID_Friend", friend_key);
		// The nickname is URL-escaped as UTF-8 before being placed in the form.
		sendInfo.Add("nick", WWW.EscapeURL(Memory.Instance.user_nick,Encoding.UTF8) );
        GetComponent<HttpRequester>().Request_Form(serverUrl, sendInfo, this.PresentSendConfirm,Fail_ConnectionOld);
		
		
	}
	
	private void PresentSendConfirm( XmlDocument xml )
    {		
		GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(140), msystem.TextLoad(3), 0, string.Empty);
		// Redisplays the list through the Friend_GetList on this same GameObject; the all-friends
		// handlers instead find it on the object named Friend_List(Clone).
		GetComponent<Friend_GetList>().ShowFriendList();
    }
	
	
	
	public void PresentTake(string friend_key){
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		
		string serverUrl = Memory.Instance.serverUrl+"/ajax_RecvPresentFromFriend.aspx";
        Dictionary<string, string> sendInfo = new Dictionary<string, string>();
        sendInfo.Add("user_key", Memory.Instance.userkey);
        sendInfo.Add("uuid", Memory.Instance.uuid);
        sendInfo.Add("uuid_friend", friend_key);
		// The table key and item id of the watering-pot slot are sent; the server's reply carries
		// the item_id that PresentTakeConfirm adds to the inventory.
		sendInfo.Add("item_table_key", Memory.Instance.LoadShopItem.GetTableKey(Memory.Instance.WateringPotSlotID).ToString());
        sendInfo.Add("item_id", Memory.Instance.WateringPotSlotID.ToString());
        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<RecvPresentFromFriendResult>(serverUrl, sendInfo, PresentTakeConfirm, Fail_Connection);
		
	}
	
    private void PresentTakeConfirm(RecvPresentFromFriendResult result)
    {		
		if (result.result == (int)GlobalConsts.ErrorNumber.Success) {
			// A single present always adds exactly one of the returned item.
			msystem.ChangeItemCount (result.item_id, true, 1);
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(139), msystem.TextLoad(3), 0, string.Empty);
			GetComponent<Friend_GetList>().ShowFriendList();
		}else{
			// A non-success result goes to the connection-failure alert; Fail_Connection ignores
			// both arguments.
			Fail_Connection( 999, "fail" );
		}
    }
	
	
	public void PresentSendAll(){
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
        string serverUrl = Memory.Instance.serverUrl+"/ajax_SendPresentsToAll.aspx";
        Dictionary<string, string> sendInfo = new Dictionary<string, string>();
        sendInfo.Add("user_key", Memory.Instance.userkey);
        sendInfo.Add("UUID_Player", Memory.Instance.uuid);
		sendInfo.Add("nick_name", Memory.Instance.user_nick);
        GetComponent<HttpRequester>().Request_Form(serverUrl, sendInfo, this.PresentSendAllResult, Fail_ConnectionOld);
		
	}
	private void PresentSendAllResult(XmlDocument xml)
    {
        // The sent count is read from the count attribute of the first totalsent element, so a
        // reply containing a totalsent element with count 3 yields 3.
        XmlNodeList sentnode = xml.SelectNodes("//totalsent");
        int count = Convert.ToInt32(sentnode.Item(0).Attributes.GetNamedItem("count").Value);
		
		if(count>0){
			
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(string.Format(msystem.TextLoad(142), count)  ,msystem.TextLoad(3),0,string.Empty);
			GameObject.Find("Friend_List(Clone)").GetComponent<Friend_GetList>().ShowFriendList();
			
		}else{
			// When nothing was sent, loading is closed explicitly here before the alert appears.
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(141)  ,msystem.TextLoad(3),0,string.Empty);	
		}
    }
	
	
	
	
	
	public void PresentTakeAll(){
		
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		
		string serverUrl = Memory.Instance.serverUrl+"/ajax_RecvPresentFromFriendAll.aspx";
        Dictionary<string, string> sendInfo = new Dictionary<string, string>();
        sendInfo.Add("user_key", Memory.Instance.userkey);
        sendInfo.Add("uuid", Memory.Instance.uuid);
		sendInfo.Add("item_table_key", Memory.Instance.LoadShopItem.GetTableKey(Memory.Instance.WateringPotSlotID).ToString());
        sendInfo.Add("item_id", Memory.Instance.WateringPotSlotID.ToString());
        UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<RecvPresentFromFriendAllResult>(serverUrl, sendInfo, PresentTakeAllResult, Fail_Connection);
	}
	
	private void PresentTakeAllResult(RecvPresentFromFriendAllResult result){
		if (result.result == (int)GlobalConsts.ErrorNumber.Success) {
			// All received presents are added in one call, so an item_count of 4 adds four of
			// item_id.
			if(result.item_count>0){
				msystem.ChangeItemCount (result.item_id, true, result.item_count);
				GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(string.Format(msystem.TextLoad(143),result.item_count),msystem.TextLoad(3),0,string.Empty);
			}else{
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(144), msystem.TextLoad(3), 0, string.Empty);
			}
			GameObject.Find("Friend_List(Clone)").GetComponent<Friend_GetList>().ShowFriendList();
		}else{
			Fail_Connection( 999, "fail take all" );
		}
		
	}
	
	
	
	
	/// <summary>
	/// Shared failure handler for both request styles; it closes loading before showing the alert.
	/// </summary>
	void Fail_ConnectionOld(){
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
	}

    /// <summary>
    /// Adapter matching the failure callback signature of Request_For_Structured; its arguments are
    /// discarded.
    /// </summary>
    void Fail_Connection(int result, string msg)
    {
        Fail_ConnectionOld();
    }
    
	
}
