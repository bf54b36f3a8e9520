/*
 * Runs the player's profile window for nickname, comment, avatar and title illustration.
 * ShowWindow loads the current avatar's icon bundle, and LoadFriendsIcon keeps the atlas and calls
 * ViewMyInfo, which fills the fields and opens the window through PlayMaker. A nickname change
 * costs stars and passes filter checks, a confirm dialog and ajax_ChangeNick. Comment, avatar and
 * illustration changes all go through SetUserInfo to ajax_GetUserProperties_v2. Each successful
 * reply updates Memory and calls ShowWindow again, so the window reloads from the stored values.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using HutongGames.PlayMaker;
using Conditions = Memory.Conditions;
using AccessArchive = Memory.AccessArchive;
using Syderex.CodeExtensions;
using Syderex.Misc;

public class Friend_Edit : MonoBehaviour
{
	public UIInput input_nickname;
	public UIInput input_comment;
	public SysFontText default_nickname;
	public SysFontText default_comment;
	public tk2dBaseSprite price_icon;
	public tk2dTextMesh price_value;
	public tk2dBaseSprite avata_icon;
	public GameObject illust_friend;
	private string get_nickname;
	private string get_comment;
	private string get_avata_id;
	private string get_illust_id;
	/// <summary>
	/// Created in ShowWindow if absent; ConfirmNickName, ConfirmComment and SetUserInfo use it, so
	/// ShowWindow must run before them.
	/// </summary>
	private BannedWordFilter bannedWordFilter;
	/// <summary>
	/// Captured in ViewMyInfo; a rejected entry is reset to these values.
	/// </summary>
	private string originalComment;
	private string originalNickname;
	private Dictionary<string, string> getAvataDB = new Dictionary<string, string>();
	/// <summary>
	/// Holds either a mandrake group number or "mix"; LoadFriendsIcon uses it to name the atlas and
	/// stores the loaded atlas in my_col for ViewMyInfo.
	/// </summary>
	private string my_group;
	private tk2dSpriteCollectionData my_col;

	public void ShowWindow()
	{
		bannedWordFilter = gameObject.GetComponent<BannedWordFilter>();
		// Reuses an existing filter component, so repeated ShowWindow calls add no duplicates.
		if(bannedWordFilter == null)
		{
			bannedWordFilter = gameObject.AddComponent<BannedWordFilter>();
			bannedWordFilter.ReferenceFilename = "ngwordlist";
		}
		// Unload(true) destroys objects from previously loaded icon bundles before a new bundle is
		// requested.
		if(Memory.Instance.get_AssetBundle_MixIcon != null) {
			Memory.Instance.get_AssetBundle_MixIcon.Unload(true);
        }
        if(Memory.Instance.get_AssetBundle_IconPotInfo != null) {
			Memory.Instance.get_AssetBundle_IconPotInfo.Unload(true);
        }

		getAvataDB = OwlDataAssetComponent.OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", Memory.Instance.user_avataid)[0];
		// Only the "mand" and "mix" avatar types request a bundle; any other type loads nothing,
		// so ViewMyInfo never runs and the window stays hidden.
		if(getAvataDB["type"] == "mand") {
			my_group = msystem.GetMandrakeData(getAvataDB["m_type"], getAvataDB["m_id"])["group"];
			gameObject.GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_mand_group" + my_group + ".unity3d", LoadFriendsIcon);
		} else if(getAvataDB["type"] == "mix") {
			my_group = "mix";
			gameObject.GetComponent<AssetBundleLoader>().GetSingleAssetBundle("icon_mix.unity3d", LoadFriendsIcon);
		}
	}

	private void LoadFriendsIcon(AssetBundle tmp_AssetBundle)
	{
		var tmp_Asset = null as object;
		if (my_group == "mix") {
			tmp_Asset = tmp_AssetBundle.Load("atlas_icon_mix", typeof(tk2dSpriteCollectionData));
		} else {
			tmp_Asset = tmp_AssetBundle.Load("atlas_icon_mand_group" + my_group, typeof(tk2dSpriteCollectionData));
		}
		my_col = tmp_Asset as tk2dSpriteCollectionData;
		List<object> tmp_Tex = new List<object>();
		List<object> tmp_Mat = new List<object>();
		// Textures and materials are loaded before Unload(false), which frees the bundle but keeps
		// loaded objects, so my_col stays usable.
		for(int i = 0; i < my_col.textures.Length; i++)
		{
			tmp_Tex.Add(tmp_AssetBundle.Load("atlas" + i));
			tmp_Mat.Add(tmp_AssetBundle.Load("atlas" + i + " material"));
		}
		tmp_AssetBundle.Unload(false);
		ViewMyInfo();
	}

	private void ViewMyInfo()
	{
		// Stored nick and comment are URL-escaped, matching how ConfirmChangeNick and SetUserInfo
		// send them; they are unescaped for display.
		input_nickname.value = WWW.UnEscapeURL(Memory.Instance.user_nick);
		input_comment.value = WWW.UnEscapeURL(Memory.Instance.user_comment);
		originalNickname = input_nickname.value;
		originalComment = input_comment.value;

		default_nickname.Text = WWW.UnEscapeURL(Memory.Instance.user_nick);
		default_comment.Text = WWW.UnEscapeURL(Memory.Instance.user_comment);

		// row star
		price_icon.SetSprite(msystem.GetIconFromPriceType("2"));
		// The displayed price is the same setting that ConfirmNickName checks and
		// ConfirmChangeNick sends as use_star.
		price_value.text = msystem.SettingLoad("friend_nick_change_price");

		// get avata
		avata_icon.SetSprite(my_col, getAvataDB["icon"]);
		// get illust
		illust_friend.GetComponent<Friend_Illust>().LoadTextureIllustFriend(Memory.Instance.user_illustid);

		// show
		gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("show_win");
	}

	/// <summary>
	/// Input callback; ConfirmNickName reads only this cached value, not the input field.
	/// </summary>
	public void TypeNickName()
	{
		get_nickname = input_nickname.value;
	}

	/// <summary>
	/// Checks run in order: empty gives text 428, NicknameFilter gives text 412, and banned words
	/// give text 426 and revert the input. Only after these does it check the star balance; with
	/// enough stars it asks for confirmation, otherwise it opens GoShop.
	/// </summary>
	private void ConfirmNickName()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		if (!string.IsNullOrEmpty(get_nickname))
		{
			if(!NicknameFilter.IsValid(get_nickname))
			{
				GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(412), msystem.TextLoad(3), 0, string.Empty);
				return;
			}

			if(!bannedWordFilter.IsContains(get_nickname))
			{
				// The star count must be at least the price; with a price of 100, 100 stars pass
				// and 99 do not.
				if (msystem.LoadUserData()[(int)GlobalConsts.ItemType_1_ItemNumber.Star] >= msystem.SettingLoad("friend_nick_change_price").ToInt())
				{
					// This GameObject and the method names ConfirmNickNameYes and
					// ConfirmNickNameNo are passed as strings, so those names must keep matching.
					GameObject.Find("mainControl").GetComponent<Main_Control>().Confirm(msystem.TextLoad(313), msystem.TextLoad(3), gameObject, "ConfirmNickNameYes", "ConfirmNickNameNo", true, 0f, null);
				}
				else
				{
					GameObject.Find("mainControl").GetComponent<Main_Control>().GoShop(msystem.TextLoad(32), msystem.TextLoad(3), 2);
				}
			}
			else
			{
				Main_Control.GetInstance().Alert(msystem.TextLoad(426), msystem.TextLoad(3), 0, string.Empty);
				get_nickname = originalNickname;
				input_nickname.value = originalNickname;
			}
		}
		else
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(428), msystem.TextLoad(3), 0, string.Empty);
		}
	}

	private void ConfirmNickNameNo()
	{
		// nothing
	}

	private void ConfirmNickNameYes()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		ConfirmChangeNick();
	}

	/// <summary>
	/// Sends the price from settings and the UTF-8 URL-escaped nickname through the shared
	/// requester, which returns a ChangeNickResult.
	/// </summary>
	private void ConfirmChangeNick()
	{
		string send_url = Memory.Instance.serverUrl + "/ajax_ChangeNick.aspx";
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("user_key", Memory.Instance.userkey);
        dict.Add("uuid", Memory.Instance.uuid);
        dict.Add("use_star", msystem.SettingLoad("friend_nick_change_price"));
        dict.Add("nick", WWW.EscapeURL(get_nickname, System.Text.Encoding.UTF8));
		UnDisposableObjectsManager.m_HttpRequester.Request_For_Structured<ChangeNickResult>(send_url, dict, ChangeNickComplete, Fail_Connect);
	}

	private void Fail_Connect(int result, string msg)
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
	}

	/// <summary>
	/// On success, the nickname and star count come from the server result, the top menu is redrawn
	/// and ShowWindow reloads the window. The two known failure results alert and reload, and any
	/// other result is handled as a connection failure.
	/// </summary>
	private void ChangeNickComplete(ChangeNickResult result)
	{
		if (result.result == Types.ChangeNick.Success)
		{
			Memory.Instance.user_nick = result.nick;
			msystem.ChangeUserData((int)GlobalConsts.ItemType_1_ItemNumber.Star, result.use_star, false);
			GameObject.Find("main_top").GetComponent<Menu_Top>().ShowUserInfo(false);

			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(171), msystem.TextLoad(3), 0, string.Empty);

			ShowWindow();
		}
		else if (result.result == Types.ChangeNick.NotEnoughtStar)
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(0);
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(173), msystem.TextLoad(3), 0, string.Empty);

			ShowWindow();
		}
		else if(result.result == Types.ChangeNick.InvalidName)
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
			GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(0);
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(172), msystem.TextLoad(3), 0, string.Empty);

			ShowWindow();
		}
		else
			Fail_Connect(0, "error");
	}

	/// <summary>
	/// Only fields that are set are sent. The avatar and illustration ids stay in their fields, so
	/// a later comment save sends them again. The comment is left out when it is empty or contains
	/// a banned word.
	/// </summary>
	private void SetUserInfo()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().ShowLoading();
		string url = Memory.Instance.serverUrl + "/ajax_GetUserProperties_v2.aspx";
		Dictionary<string, string> SendDatas = new Dictionary<string, string>();
		SendDatas.Add("uuid", Memory.Instance.uuid);
		SendDatas.Add("user_key", Memory.Instance.userkey);

		if (!string.IsNullOrEmpty(get_comment) && !bannedWordFilter.IsContains(get_comment))
		{
			SendDatas.Add("Comment", WWW.EscapeURL(get_comment, System.Text.Encoding.UTF8));
		}
		if(!string.IsNullOrEmpty(get_avata_id))
		{
			SendDatas.Add("Avata", get_avata_id);
		}
		if(!string.IsNullOrEmpty(get_illust_id))
		{
			SendDatas.Add("AvataIllust", get_illust_id);
		}
		GetComponent<HttpRequester>().Request_Form(url, SendDatas, ChangeOk, Fail_SetUserInfo);
	}

	private void Fail_SetUserInfo()
	{
		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(38), msystem.TextLoad(3), 0, string.Empty);
	}

	private void ChangeOk(XmlDocument xmlData)
	{
		// Each value comes from the first matching node of the reply; avatar "0" is stored as "1".
		Memory.Instance.user_nick = xmlData.SelectNodes("//nickname").Item(0).InnerText;
		Memory.Instance.user_comment = xmlData.SelectNodes("//comment").Item(0).InnerText;
		Memory.Instance.user_badge_id = xmlData.SelectNodes("//badge_id").Item(0).InnerText;
		Memory.Instance.user_avataid = xmlData.SelectNodes("//avata").Item(0).InnerText;
		Memory.Instance.user_illustid = xmlData.SelectNodes("//avataillust").Item(0).InnerText;
		if(Memory.Instance.user_avataid == "0")
			Memory.Instance.user_avataid = "1";
		// The illustration id is also saved as an integer under TITLEILLUST.
		Save.SaveInt("TITLEILLUST", Memory.Instance.user_illustid.ToInt());

		GameObject.Find("mainControl").GetComponent<Main_Control>().CloseLoading();
		GameObject.Find("mainControl").GetComponent<Main_Control>().MsgBox(msystem.TextLoad(171), msystem.TextLoad(3), 0, string.Empty);

		ShowWindow();
	}

	private void OpenAvataList()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		// The string passed here must match the SelectedAvataID method name.
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Mand("1", gameObject, "SelectedAvataID");
	}

	private void SelectedAvataID(string select_id)
	{
		get_avata_id = select_id;
		SetUserInfo();
	}

	private void OpenIllustList()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(9);
		GameObject.Find("sceneControl").GetComponent<sceneControl>().Open_CollectionBook_Illust(gameObject, "SelectedIllustID");
	}

	private void SelectedIllustID(string select_id)
	{
		get_illust_id = select_id;
		SetUserInfo();
	}

	/// <summary>
	/// Sends "0" as the illustration id through SetUserInfo.
	/// </summary>
	private void ResetIllust()
	{
		get_illust_id = "0";
		SetUserInfo();
	}

	public void TypeComment()
	{
		get_comment = input_comment.value;
	}

	/// <summary>
	/// Follows the nickname's filter path without a price: empty gives text 428, and a banned word
	/// gives text 426 and resets to the original comment.
	/// </summary>
	private void ConfirmComment()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(2);
		if(!string.IsNullOrEmpty(get_comment))
		{
			if(!bannedWordFilter.IsContains(get_comment))
			{
				SetUserInfo();
			}
			else
			{
				Main_Control.GetInstance().Alert(msystem.TextLoad(426), msystem.TextLoad(3), 0, string.Empty);
				get_comment = originalComment;
				input_comment.value = originalComment;
			}
		}
		else
		{
			GameObject.Find("mainControl").GetComponent<Main_Control>().Alert(msystem.TextLoad(428), msystem.TextLoad(3), 0, string.Empty);
		}
	}

	/// <summary>
	/// Refreshes the friend list before the FSM closes this window.
	/// </summary>
	private void CloseWin()
	{
		GameObject.Find("soundControl").gameObject.GetComponent<System_Sound>().PlaySE_ID(1);
		GameObject.Find("Friend_List(Clone)").GetComponent<Friend_GetList>().ShowList();
		gameObject.GetComponent<PlayMakerFSM>().Fsm.Event("close_win");
	}

	private void ResetBackbutton()
	{
		Memory.Instance.BackButton = false;
	}
}
