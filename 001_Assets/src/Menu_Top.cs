/*
 * Top bar of the main screen. It shows money, star and heart from msystem.LoadUserData(), and a
 * badge with the count of mails whose items are not yet received. Start fills both. ShowUserInfo
 * is called again after balances change, as RandomSeed does.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_Top : MonoBehaviour {

	public tk2dTextMesh label_have_coin;
	public tk2dTextMesh label_have_star;
	public tk2dTextMesh label_have_heart;

	public GameObject   obj_mail_badge;
	public tk2dTextMesh label_mail_count;

	void Start () {
		ShowUserInfo(false);
		MainCheckMail();
	}

	//	currency bar ( flag : with the coin sound )
	public void ShowUserInfo ( bool flag = false ) {
		int[] user_data = msystem.LoadUserData();

		// The array is indexed by the GlobalConsts item numbers, so each label reads its own
		// currency slot.
		label_have_coin.text	= user_data[(int)GlobalConsts.ItemType_1_ItemNumber.Money].ToString();
		label_have_star.text	= user_data[(int)GlobalConsts.ItemType_1_ItemNumber.Star].ToString();
		label_have_heart.text	= user_data[(int)GlobalConsts.ItemType_1_ItemNumber.Heart].ToString();

		if ( flag ) {
			GameObject.Find ("soundControl").GetComponent<System_Sound>().PlaySE_ID(4);
		}
	}

	//	mail badge
	public void MainCheckMail () {
		string xml_url = Memory.Instance.serverUrl+"/ajax_GetMailCount_v2.aspx";
		Dictionary<string, string> list = new Dictionary<string, string>();
		list.Add ("uuid", Memory.Instance.uuid);
		list.Add ("user_key", Memory.Instance.userkey);
		// Replies go to CheckMailCount, and failures go to Fail_MainCheckMail, which hides the
		// badge.
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<MailInfo> ( xml_url, list, CheckMailCount, Fail_MainCheckMail);
	}

	void Fail_MainCheckMail ( int result, string message ) {
		obj_mail_badge.SetActive(false);
	}

	void CheckMailCount ( MailInfo mcount ) {
		// A count of zero or less hides the badge. Otherwise the count is shown and a notice with
		// text 310 goes to Main_Control.Notifi.
		if ( mcount.item_not_recv_count > 0 ) {
			obj_mail_badge.SetActive(true);
			label_mail_count.text = mcount.item_not_recv_count.ToString();
			GameObject.Find("mainControl").GetComponent<Main_Control>().Notifi(msystem.TextLoad(310), 0);
		} else {
			obj_mail_badge.SetActive(false);
		}
	}
}
