// Stand-in for the game server's account pages: nickname check, account creation, the block check, the player's
// properties and data blobs (GetUserData_v3, and CreateAccount's user_data).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStub
{
	public partial class GameServer
	{
		// what a new account starts with
		static readonly int StartCoins = 500, StartStars = 10, StartWateringCans = 3;
		const int WateringCan = 140, Sprinkler = 1, SprinklerItem = 1;

		string IsExistNick(Dictionary<string, string> form)
		{
			string nick = Field(form, "nick");
			if (string.IsNullOrEmpty(nick)) return Xml("IsExistNickResponse", "result", 2);
			return Xml("IsExistNickResponse", "result", NickTaken(nick) ? 545 : 0, "nick", nick);
		}

		bool NickTaken(string nick)
		{
			return accounts.Values.Any(a => a.Nick == nick);
		}

		// type 0 guest, 1 Facebook (id = e-mail, token), 2 own ID (id, Password, Question, Answer); nick as escaped by the client
		string CreateAccount(Dictionary<string, string> form)
		{
			int type;
			string nick = Field(form, "nick"), id = Field(form, "id");
			if (!int.TryParse(Field(form, "type"), out type) || type < 0 || type > 2 || (type != 0 && string.IsNullOrEmpty(id))) return Xml("CreateAccountResult", "result", 202);
			if (nick != null && NickTaken(nick)) return Xml("CreateAccountResult", "result", 545);
			if (type != 0 && accounts.Values.Any(a => a.AccountType == type && a.AccountId == id)) return Xml("CreateAccountResult", "result", 500);
			Account account = AddAccount(nick, type, type == 0 ? null : id);
			account.Token = Field(form, "token");
			account.Password = Field(form, "Password");
			account.Question = Field(form, "Question");
			account.Answer = Field(form, "Answer");
			return Xml("CreateAccountResult", "result", 0, "uuid", account.Uuid, "key", account.UserKey, "service_serial", account.ServiceKey,
				"user_data", UserData(account));
		}

		// a new account's state: currencies, watering cans, the sprinkler, and every flower slot (a weed)
		void SetUpAccount(Account account)
		{
			account.Currencies[1] = StartCoins;
			account.Currencies[2] = StartStars;
			account.Add(account.Inventory, WateringCan, StartWateringCans, NextKey());
			DateTime now = DateTime.Now;
			account.Cooltimes[Sprinkler] = new Cooltime { ItemId = SprinklerItem, End = now, Total = Int(Row("db_garden_items", "id", SprinklerItem)["regen_time"]) * 60 };
			for (int pod = 1; pod <= Int(Setting("use_flower_count")); pod++)
				account.Flowers[pod] = new Flower { PodKey = NextKey(), Planted = now };
		}

		string CheckValidate(Dictionary<string, string> form)
		{
			Account account = Player(form);
			return Xml("Result", "result", account == null ? 502 : account.Blocked ? 201 : 0, "message", "");
		}

		// what the title reads, and what the menus send: the push token, the counts of the books, the profile
		string GetUserProperties_v2(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("error", "code", 502);
			account.PushToken = Field(form, "PushToken") ?? account.PushToken;
			account.CntMandrake = Int(Field(form, "cnt_Mandrake"), account.CntMandrake);
			account.CntIllust = Int(Field(form, "cnt_Illust"), account.CntIllust);
			account.Comment = Field(form, "Comment") ?? account.Comment;
			account.Avata = Int(Field(form, "Avata"), account.Avata);
			account.AvataIllust = Int(Field(form, "AvataIllust"), account.AvataIllust);
			DateTime now = DateTime.Now;
			return Xml("properties", "consecutive_play_day", NextLoginRewardDay(account, now), "daily_reward_recv_today", account.LoginRewardDate == now.Date ? 1 : 0,
				"left_next_day_per_second", (int)(now.Date.AddDays(1) - now).TotalSeconds, "badge_id", account.BadgeId, "nickname", account.Nick ?? "",
				"comment", account.Comment, "cntmandrake", account.CntMandrake, "cntillust", account.CntIllust, "avata", account.Avata, "avataillust", account.AvataIllust);
		}

		string GetUserData_v3(Dictionary<string, string> form)
		{
			Account account = Player(form);
			return account == null ? Xml("error", "code", 502) : "<?xml version=\"1.0\" encoding=\"utf-8\"?><userdata>" + UserData(account) + "</userdata>";
		}

		// the nine blobs (formats: msystem.cs)
		string UserData(Account account)
		{
			int flags = Math.Max(Column("db_seed_list", "item_id").Max(), Column("db_item_skins", "value").Max()) + 1;
			return Fields("udata", string.Join(",", account.Currencies), "ubookn", Account.SlotText(account.BookNormal), "ubookr", Account.SlotText(account.BookRare),
				"uillust", string.Join(",", Enumerable.Range(0, flags).Select(i => account.Bought.Contains(i) ? "1" : "0")), "useed", Account.SlotText(account.Inventory),
				"ututorial", Account.SlotText(account.Tutorial), "umaterial", Account.SlotText(account.Materials), "ubook_c", Account.SlotText(account.BookMix),
				"explore", Account.SlotText(account.Explore));
		}

		// the account that the form's uuid (or UUID) and user_key name; null when there is none
		Account Player(Dictionary<string, string> form)
		{
			Account account = FindAccount(Field(form, "uuid") ?? Field(form, "UUID"));
			return account != null && account.UserKey.ToString() == Field(form, "user_key") ? account : null;
		}
	}
}
