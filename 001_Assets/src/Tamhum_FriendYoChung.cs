/*
 * Plays sound effect 2 from the soundControl object, then forwards select_chara_no to
 * main_panel.RequestFriend.
 */
using UnityEngine;

public class Tamhum_FriendYoChung : MonoBehaviour {

	public Tamhum_Gogo		main_panel;
	[HideInInspector]
	public string			select_chara_no;
		
		
	void RequestFriend()
	{
		GameObject.Find("soundControl").GetComponent<System_Sound>().PlaySE_ID(2);
		main_panel.RequestFriend( select_chara_no );
	}
}
