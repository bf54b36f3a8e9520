// Stand-in for the game server's friend pages: friends and friend requests (the legacy XML the friend screens parse),
// found and recommended users, presents (one watering can a friend a day), the help rewards of explorations, the
// nickname, and the invitation codes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security;

namespace GameServerStub
{
	public partial class Account
	{
		public List<string> Friends = new List<string>();		// uuids
		public List<string> Requests = new List<string>();		// who asked to be this account's friend
		public List<string> PresentsFrom = new List<string>();	// friends whose present waits here
		public Dictionary<string, DateTime> PresentSent = new Dictionary<string, DateTime>();	// friend -> the day a present went
		public List<string> HelpedBy = new List<string>();		// who took this account exploring: a reward waits for each
		public DateTime LastLogin;
		public string InvitedBy;								// the public serial this account registered
		public int Invited;										// how many registered this account's serial

		public string PublicSerial { get { return "MK" + ServiceKey.ToString(CultureInfo.InvariantCulture); } }
	}

	public partial class GameServer
	{
		const int HelpReward = 10, PageSize = 5;
		int MaxFriends { get { return Int(Setting("friend_max_count")); } }

		// <friend …/> a friend: the attributes Friend_GetList reads (logintime: minutes since the friend's last start)
		string GetFriendList_v2(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("error", "code", 502);
			List<Account> friends = account.Friends.Select(FindAccount).Where(f => f != null).ToList();
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><friends>" + Fields("friend_count", friends.Count, "maxfriend_count", MaxFriends) + string.Concat(friends.Select(f =>
				string.Format("<friend fuuid=\"{0}\" friendname=\"{1}\" comment=\"{2}\" friendavata=\"{3}\" avataillust=\"{4}\" cntmandrake=\"{5}\" cntillust=\"{6}\" didisendapresent=\"{9}\" " +
				"istheremypresent=\"{10}\" logintime=\"{11}\" badge_id=\"{7}\" is_explore_help_reward=\"{8}\"/>", f.Uuid, Attribute(f.Nick), Attribute(f.Comment), Math.Max(1, f.Avata), f.AvataIllust,
				f.CntMandrake, f.CntIllust, f.BadgeId, account.HelpedBy.Contains(f.Uuid) ? 1 : 0, SentToday(account, f.Uuid) ? 1 : 0, account.PresentsFrom.Contains(f.Uuid) ? 1 : 0,
				(int)(DateTime.Now - f.LastLogin).TotalMinutes))) + "</friends>";
		}

		static string Attribute(string value)
		{
			return SecurityElement.Escape(value ?? "");
		}

		// up to count other accounts that are not friends yet, the newest first: uuid, nickname, avatar, mandrakes, illusts, comment
		string GetRecommandedUsers(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("error", "code", 502);
			IEnumerable<Account> others = accounts.Values.Where(a => a != account && !account.Friends.Contains(a.Uuid)).OrderByDescending(a => a.ServiceKey).Take(Int(Field(form, "count"), 5));
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><users><count>" + others.Count() + "</count>" + string.Concat(others.Select(UserRow("recommandeduser"))) + "</users>";
		}

		static Func<Account, string> UserRow(string element)
		{
			return a => string.Format("<{0}>{1}</{0}>", element, Fields("uuid", a.Uuid, "nick", a.Nick ?? "", "avata", Math.Max(1, a.Avata), "cntmandrake", a.CntMandrake, "cntillust", a.CntIllust, "comment", a.Comment));
		}

		static bool SentToday(Account account, string friend)
		{
			DateTime day;
			return account.PresentSent.TryGetValue(friend, out day) && day == DateTime.Now.Date;
		}

		static string Rows(string root, string total, int count, int page, IEnumerable<Account> users, string row)
		{
			return string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><{0}><page>{1}</page><{2}>{3}</{2}>{4}</{0}>", root, page, total, count,
				string.Concat(users.Skip((page - 1) * PageSize).Take(PageSize).Select(UserRow(row))));
		}

		// users whose nickname holds the one typed (both URL-escaped as the client sends them), five a page
		string GetFoundedUsers(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("error", "code", 502);
			string nick = WebUtility.UrlDecode(Field(form, "NickName") ?? "");
			List<Account> found = accounts.Values.Where(a => a != account && nick != "" && WebUtility.UrlDecode(a.Nick ?? "").IndexOf(nick, StringComparison.OrdinalIgnoreCase) >= 0)
				.OrderBy(a => a.ServiceKey).ToList();
			return Rows("users", "totalfoundeduser", found.Count, Math.Max(1, Int(Field(form, "CurrentPage"), 1)), found, "recommandeduser");
		}

		string GetRequestedFriendList(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("error", "code", 502);
			List<Account> requests = account.Requests.Select(FindAccount).Where(a => a != null).ToList();
			return Rows("requests", "totalrequestedusers", requests.Count, Math.Max(1, Int(Field(form, "CurrentPage"), 1)), requests, "requestedusers");
		}

		// error code 1 sent, 0 not (self, already friends or asked), 2 the sender's list is full, 3 the receiver's
		string RequestFriend(Dictionary<string, string> form)
		{
			Account sender = Player(form), receiver = FindAccount(Field(form, "uuid_receiver"));
			int code = sender == null || receiver == null || receiver == sender || sender.Friends.Contains(receiver.Uuid) || receiver.Requests.Contains(sender.Uuid) ? 0
				: sender.Friends.Count >= MaxFriends ? 2 : receiver.Friends.Count >= MaxFriends ? 3 : 1;
			if (code == 1) receiver.Requests.Add(sender.Uuid);
			return string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><result><error code=\"{0}\"/></result>", code);
		}

		// Confirm YES makes both friends (unless a list is full), NO declines; the request is gone either way
		string ConfirmFriendRequest(Dictionary<string, string> form)
		{
			Account account = Player(form), friend = FindAccount(Field(form, "UUID_Friend"));
			string answer = account == null || friend == null || !account.Requests.Contains(friend.Uuid) ? "FAIL"
				: Field(form, "Confirm") != "YES" ? "SUCCESS" : account.Friends.Count >= MaxFriends ? "FRIEND_FULL" : friend.Friends.Count >= MaxFriends ? "FRIEND_TARGET_FULL" : "SUCCESS";
			if (answer != "FAIL" && answer != "FRIEND_FULL") account.Requests.Remove(friend.Uuid);
			if (answer == "SUCCESS" && Field(form, "Confirm") == "YES") {
				account.Friends.Add(friend.Uuid);
				friend.Friends.Add(account.Uuid);
			}
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><result>" + answer + "</result>";
		}

		// value 2: removed on both sides (the client then refreshes the list)
		string RemoveFriend(Dictionary<string, string> form)
		{
			Account account = Player(form), friend = FindAccount(Field(form, "UUID_Friend"));
			bool removed = account != null && friend != null && account.Friends.Remove(friend.Uuid);
			if (removed) {
				friend.Friends.Remove(account.Uuid);
				account.PresentsFrom.Remove(friend.Uuid);
				friend.PresentsFrom.Remove(account.Uuid);
			}
			return string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><result><return value=\"{0}\"/></result>", removed ? 2 : 1);
		}

		// a present (a watering can) to a friend, once a day each
		bool SendPresent(Account account, Account friend)
		{
			if (friend == null || !account.Friends.Contains(friend.Uuid) || SentToday(account, friend.Uuid)) return false;
			account.PresentSent[friend.Uuid] = DateTime.Now.Date;
			if (!friend.PresentsFrom.Contains(account.Uuid)) friend.PresentsFrom.Add(account.Uuid);
			return true;
		}

		string SendAPresent(Dictionary<string, string> form)
		{
			Account account = Player(form);
			bool sent = account != null && SendPresent(account, FindAccount(Field(form, "UUID_Friend")));
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><result>" + (sent ? 0 : 2) + "</result>";
		}

		string SendPresentsToAll(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int sent = account == null ? 0 : account.Friends.Select(FindAccount).ToList().Count(f => SendPresent(account, f));
			return string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><result><totalsent count=\"{0}\"/></result>", sent);
		}

		// the presents taken: one watering can each
		string RecvPresentFromFriend(Dictionary<string, string> form)
		{
			Account account = Player(form);
			string friend = Field(form, "uuid_friend");
			if (account == null || !account.PresentsFrom.Remove(friend)) return Xml("RecvPresentFromFriendResult", "result", account == null ? 502 : 541, "uuid_friend", friend);
			Grant(account, 2, WateringCan, 1);
			return Xml("RecvPresentFromFriendResult", "result", 0, "uuid_friend", friend, "item_id", WateringCan, "item_table_key", account.Inventory[WateringCan].TableKey, "item_count", 1);
		}

		string RecvPresentFromFriendAll(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("RecvPresentFromFriendAllResult", "result", 502);
			int count = account.PresentsFrom.Count;
			account.PresentsFrom.Clear();
			Grant(account, 2, WateringCan, count);
			Slot cans;
			account.Inventory.TryGetValue(WateringCan, out cans);
			return Xml("RecvPresentFromFriendAllResult", "result", 0, "item_id", WateringCan, "item_table_key", cans?.TableKey ?? 0, "item_count", count);
		}

		// HelpReward coins for each exploration this account helped on
		string RecvHelpExploreReward(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int count = account?.HelpedBy.Count ?? 0;
			if (count == 0) return Xml("RecvHelpExploreRewardResult", "result", account == null ? 502 : 552);
			account.HelpedBy.Clear();
			account.Currencies[1] += count * HelpReward;
			return Xml("RecvHelpExploreRewardResult", "result", 0, "recv_reward_count", count, "reward_money", count * HelpReward);
		}

		// a new nickname (URL-escaped) for use_star stars: 545 taken, 511 too few stars
		string ChangeNick(Dictionary<string, string> form)
		{
			Account account = Player(form);
			string nick = Field(form, "nick");
			int star = Int(Field(form, "use_star"));
			int result = account == null ? 502 : string.IsNullOrEmpty(nick) || NickTaken(nick) ? 545 : star < 0 || account.Currencies[2] < star ? 511 : 0;
			if (result != 0) return Xml("ChangeNickResult", "result", result);
			account.Currencies[2] -= star;
			account.Nick = nick;
			return Xml("ChangeNickResult", "result", 0, "nick", nick, "use_star", account.Currencies[2]);
		}

		// the account's invitation code, and how it stands
		string UpdateRecommendState(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("RecommendStateResult", "result", 502);
			return Xml("RecommendStateResult", "result", 0, "recommend_public_serial", account.PublicSerial, "recommended_count", account.Invited,
				"is_recommend_target", account.InvitedBy != null, "limit_mandrake_count", 0);
		}

		string GetRecommendRewardInfoList(Dictionary<string, string> form)
		{
			return Xml("RecommendRewardInfoListResult", "result", Player(form) == null ? 502 : 0);
		}

		// the code of the account that invited this one: 612 no such code, 613 one is registered already
		string RegisterRecommendTarget(Dictionary<string, string> form)
		{
			Account account = Player(form);
			string serial = Field(form, "target_user_public_serial");
			Account target = accounts.Values.FirstOrDefault(a => a.PublicSerial == serial && a != account);
			int result = account == null ? 502 : target == null ? 612 : account.InvitedBy != null ? 613 : 0;
			if (result == 0) {
				account.InvitedBy = serial;
				target.Invited++;
				InviteReward(account, 1);
				InviteReward(target, target.Invited);
			}
			return Xml("RecommendRegisterTargetResult", "result", result);
		}

		// by mail, the reward of db_friend_invite's row n (coins or stars, by its icon): the invited's first, the inviter's by its count
		void InviteReward(Account account, int n)
		{
			Dictionary<string, string> row = Table("db_friend_invite").FirstOrDefault(r => r["id"] == n.ToString());
			if (row != null) SendMail(account, 1, row["icon"].Contains("star") ? 2 : 1, Int(row["value"]), "Invitation", "Your invitation reward.");
		}
	}
}
