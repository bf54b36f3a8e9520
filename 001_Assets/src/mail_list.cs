/*
 * Handles one mail row. Pressing its button sends a claim request carrying the mail's reward
 * details to the server, and on success applies the reward locally by item type, shows a result
 * popup and refreshes the mail list. Any failure, including a non-success result, closes the
 * loading indicator and shows an alert.
 */
using UnityEngine;

public class mail_list : MonoBehaviour
{
	/// <summary>
	/// Reward details set on the row; they are sent to the server as they are, and the applied
	/// reward is read back from the reply.
	/// </summary>
	public int mailid, itemid, itemType, itemCount;
	/// <summary>
	/// When true, the button does nothing at all, not even the sound.
	/// </summary>
	public bool itemrecv;
	public GameObject mailPanel;
    private string get_item_msg;
    private string returnitemkey;
    private string returnitemid;

	void GetMailBtn(){
		
		if(!itemrecv){
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
			// Mail id 0 shows an alert without sending a request.
			if (mailid == 0)
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(98), msystem.TextLoad(3), 0, string.Empty);
			else{
				// The loading indicator opened here is closed by Fail_Connection on failure.
				GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
				GetAttachItem();
			}
		}

	}

	void GetAttachItem()
	{
		string url = Memory.Instance.serverUrl + "/ajax_RecvMail.aspx";
		
		// Every value travels as a string, so the numeric fields are converted with ToString.
		System.Collections.Generic.Dictionary<string, string> sDic=new System.Collections.Generic.Dictionary<string,string>();
		sDic.Add("user_key", Memory.Instance.userkey);
		sDic.Add("uuid", Memory.Instance.uuid);
		sDic.Add("mail_key", mailid.ToString());
		sDic.Add("reward_item_type", itemType.ToString());
		sDic.Add("reward_item_id", itemid.ToString());
		sDic.Add("reward_item_count", itemCount.ToString());
		// The reply is parsed into RecvMailResult; GetRewardMail handles it, and Fail_Connection
		// handles connection errors.
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<RecvMailResult>(url, sDic,
		                                                          GetRewardMail,
		                                                          Fail_Connection);
	}
	
	void GetRewardMail(RecvMailResult result)
	{
		if (result.result == (int)GlobalConsts.ErrorNumber.Success) {
            // The reward comes from the server's reply, not from the row's own fields.
            long ItemType		=	result.reward_item_type;
            // Only types 0 to 9 are applied; a reply type of 12, for example, grants nothing
            // locally but still refreshes the list.
            if( ItemType >= 0 && ItemType < 10 )
            {
                switch((int)ItemType)
	            {
	            case (int)GlobalConsts.ItemType.None :
	                GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(397), msystem.TextLoad(3), 0, string.Empty);
	                break;
                case (int)GlobalConsts.ItemType.UserData :// Zen
                    // The top bar is redrawn after the user data change so the new value is shown.
                    msystem.ChangeUserData( result.reward_item_id, result.reward_item_count, true );
                    GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);
                    GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("1",result.reward_item_id.ToString(),result.reward_item_count.ToString() );

	                break;
	            case (int)GlobalConsts.ItemType.Inventory :	// Seed
	                msystem.ChangeItemCount(result.reward_item_id, true, result.reward_item_count);
	                GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("2",result.reward_item_id.ToString(),result.reward_item_count.ToString() );
	                break;
	            case (int)GlobalConsts.ItemType.Mandrake_Normal :	// Mandrake
	                // The first argument selects the mandrake kind: 0, 1 and 2 for the normal,
	                // rare and composite cases below.
	                msystem.SaveMandrakeCount(0, result.reward_item_id,result.reward_item_count);
        
                // For mandrakes the popup gets the kind index, matching SaveMandrakeCount, in
                // place of the count.
                GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("mail_mandrake",result.reward_item_id.ToString(),"0" );
                break;
	            case (int)GlobalConsts.ItemType.Mandrake_Rare :	// Mandrake
	                msystem.SaveMandrakeCount(1, result.reward_item_id, result.reward_item_count);

                GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("mail_mandrake",result.reward_item_id.ToString(),"1" );
	                break;
	            case (int)GlobalConsts.ItemType.Mandrake_Composite :	// Mandrake
	                msystem.SaveMandrakeCount(2, result.reward_item_id, result.reward_item_count);

                GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("mail_mandrake",result.reward_item_id.ToString(),"2" );
	                break;
	            case (int)GlobalConsts.ItemType.Material :	// 재료수급
	                Memory.Instance.MaterialData.Inc(result.reward_item_id,result.reward_item_count);
                    GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("material",result.reward_item_id.ToString(),result.reward_item_count.ToString() );

	                break;
	            case (int)GlobalConsts.ItemType.Explore :	// 탐험아이템
					// Only the item id is stored; the count in the reply is ignored.
					msystem.SaveTamhumData(result.reward_item_id);
	                GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(106), msystem.TextLoad(3), 0, string.Empty);
	                break;
	            case (int)GlobalConsts.ItemType.BADGE :	// 뱃지
					// Replaces the current badge with the rewarded id, stored as a string.
					Memory.Instance.user_badge_id = result.reward_item_id.ToString();
		            GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(106), msystem.TextLoad(3), 0, string.Empty);
	                break;
	            case (int)GlobalConsts.ItemType.Illust :	// 전용효과
	                // Stores only the item id, then shows the popup with the id and count.
	                msystem.SaveSeedShopData(result.reward_item_id);
            
                    GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_NewFindItem("9",result.reward_item_id.ToString(),result.reward_item_count.ToString() );
	                break;
	            }
            }
            // Runs after any successful reply, whether or not a case matched, so the list reflects
            // the claim.
            mailPanel.GetComponent<mail_main>().ShowList();
		} else {
			// A reply whose result isn't Success takes the same path as a connection failure.
			Fail_Connection(0, "error");
		}		
	}
	
	/// <summary>
	/// Shared by connection errors and failed results; the arguments aren't used, and the same
	/// alert is shown each time.
	/// </summary>
	void Fail_Connection(int result, string msg)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
	}
}
