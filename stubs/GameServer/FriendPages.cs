// Stand-in for the game server's friend pages: each account's friends (the legacy XML the friend screens parse) and
// the users it recommends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace GameServerStub
{
	public partial class Account
	{
		public List<string> Friends = new List<string>();		// uuids
		public List<string> HelpedBy = new List<string>();		// who took this account exploring: a reward waits for each
	}

	public partial class GameServer
	{
		const int MaxFriends = 30;

		// <friend …/> a friend: the attributes Friend_GetList reads
		string GetFriendList_v2(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("error", "code", 502);
			List<Account> friends = account.Friends.Select(FindAccount).Where(f => f != null).ToList();
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><friends>" + Fields("friend_count", friends.Count, "maxfriend_count", MaxFriends) + string.Concat(friends.Select(f =>
				string.Format("<friend fuuid=\"{0}\" friendname=\"{1}\" comment=\"{2}\" friendavata=\"{3}\" avataillust=\"{4}\" cntmandrake=\"{5}\" cntillust=\"{6}\" didisendapresent=\"0\" " +
				"istheremypresent=\"0\" logintime=\"0\" badge_id=\"{7}\" is_explore_help_reward=\"{8}\"/>", f.Uuid, Attribute(f.Nick), Attribute(f.Comment), Math.Max(1, f.Avata), f.AvataIllust,
				f.CntMandrake, f.CntIllust, f.BadgeId, account.HelpedBy.Contains(f.Uuid) ? 1 : 0))) + "</friends>";
		}

		static string Attribute(string value)
		{
			return SecurityElement.Escape(value ?? "");
		}

		// up to count other accounts that are not friends yet, the newest first: uuid, nickname, avatar, mandrakes, illusts, comment
		string GetRecommandedUsers(Dictionary<string, string> form)
		{
			Account account = FindAccount(Field(form, "UUID_Player"));
			if (account == null || account.UserKey.ToString() != Field(form, "user_key")) return Xml("error", "code", 502);
			IEnumerable<Account> others = accounts.Values.Where(a => a != account && !account.Friends.Contains(a.Uuid)).OrderByDescending(a => a.ServiceKey).Take(Int(Field(form, "count"), 5));
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><users><count>" + others.Count() + "</count>" + string.Concat(others.Select(UserRow("recommandeduser"))) + "</users>";
		}

		static Func<Account, string> UserRow(string element)
		{
			return a => string.Format("<{0}>{1}</{0}>", element, Fields("uuid", a.Uuid, "nick", a.Nick ?? "", "avata", Math.Max(1, a.Avata), "cntmandrake", a.CntMandrake, "cntillust", a.CntIllust, "comment", a.Comment));
		}
	}
}
