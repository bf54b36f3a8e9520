/*
 * Backs one row in the friend screens. It keeps the friend's key, avatar, time and recommendation
 * strings. Each private handler plays sound effect 2 and passes the key to a component found by
 * name on the open panel (friend list, search, requests or friend selection). Panels are looked up
 * with GameObject.Find by their "(Clone)" names, so each handler works only while that panel
 * exists in the scene.
 */
using UnityEngine;
using Syderex.CodeExtensions;

public class Friend_Slot : MonoBehaviour {

	////친구 정보
	public string friend_key;
	public string friend_avata;
	public string reduce_time;
	public string friend_choochun;
	
	private void EditMyInfo () {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find ("sceneControl").GetComponent<sceneControl>().Open_FriendEdit_Panel();
	}

	////상태값 버튼
	//선물 함
	private void PresentSend() {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find ("Friend_List(Clone)").GetComponent<Friend_Present>().PresentSend(friend_key);
	}
	private void PresentTake() {
	
		// Blocks taking a present when one more watering pot would go past the
		// water_limit_from_friend setting. With a limit of 10, holding 9 is allowed because 10 is
		// not above 10, while holding 10 shows alert text 145 and plays no click sound.
		if(msystem.GetItemHaveCount(Memory.Instance.WateringPotSlotID) + 1 > OwlStringExtensions.ToInt(msystem.SettingLoad("water_limit_from_friend")))
		{
			GameObject.Find ("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(145), msystem.TextLoad(3),0,"");
		}
		else
		{	
			GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
			GameObject.Find ("Friend_List(Clone)").GetComponent<Friend_Present>().PresentTake(friend_key);
		}
	}
	//삭재워드
	private void DeleteFriend() {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		// Passes this object and the names ConfirmDeleteFriend and CancelConfirm to the dialog, so
		// those method names must match. Only the confirm callback removes the friend.
		GameObject.Find ("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(292), msystem.TextLoad(3), gameObject, "ConfirmDeleteFriend", "CancelConfirm",true,0,null);
	}
	private void ConfirmDeleteFriend() 
	{
		GameObject.Find ("Friend_List(Clone)").GetComponent<Friend_Delete>().RemoveFriend(friend_key);
	}
	private void CancelConfirm()
	{
	
	}
	
	////추가검색버튼
	//친구추가하기
	private void FriendKudasai() {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find ("Friend_Find(Clone)").GetComponent<Friend_Find>().FriendKudasai(friend_key);
	}
	////친청요청 버튼
	//수락
	private void RequestAccept() {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find ("Friend_Request(Clone)").GetComponent<Friend_Request>().ConfirmFriendYes(friend_key);
	}
	//거절
	private void RequestRemove() {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		GameObject.Find ("Friend_Request(Clone)").GetComponent<Friend_Request>().AcceptFriend_CANCEL(friend_key);
	}
	
	////선디치 친구추가
	private void Select_Slot (GameObject check_value) {
		GameObject.Find ("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
        // The toggle's new state decides the direction: on adds all four stored fields to the
        // selection, off removes the entry by key alone.
        if (check_value.GetComponent<UIToggle>().value) {
			GameObject.Find ("Select_Friend(Clone)").GetComponent<System_SelectFriend>().AddFriend(friend_key, friend_avata,reduce_time,friend_choochun);
		} else {
			GameObject.Find ("Select_Friend(Clone)").GetComponent<System_SelectFriend>().RemoveFriend(friend_key);
		}
	}
}
