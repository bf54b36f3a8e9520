// Stand-in for the game server's account pages: nickname check, account creation, the block check, the player's
// properties and data blobs (GetUserData_v3, and CreateAccount's user_data); logging in by ID or Facebook, the ID's
// security question and password, registering a guest's ID or Facebook, deleting the account.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace GameServerStub
{
	public partial class GameServer
	{
		// what a new account starts with
		static readonly int StartCoins = 500, StartStars = 10, StartWateringCans = 3;
		const int WateringCan = 140, Sprinkler = 1, SprinklerItem = 1, TutorialExplore = 0;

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

		// a new account's state: currencies, watering cans, the sprinkler, every flower slot (a weed), the treasure hunt
		void SetUpAccount(Account account)
		{
			account.Currencies[1] = StartCoins;
			account.Currencies[2] = StartStars;
			account.Add(account.Inventory, WateringCan, StartWateringCans, NextKey());
			// the tutorial's exploration (0), played before any other screen (the title sends an account without pot 1
			// there) and reported to no page: its Prologue opens in the story book (db_story_list check_tamhurm 0)
			account.Add(account.Explore, TutorialExplore, 1, NextKey());
			DateTime now = DateTime.Now;
			account.Cooltimes[Sprinkler] = new Cooltime { ItemId = SprinklerItem, End = now, Total = Int(Row("db_garden_items", "id", SprinklerItem)["regen_time"]) * 60 };
			for (int pod = 1; pod <= Int(Setting("use_flower_count")); pod++)
				account.Flowers[pod] = new Flower { PodKey = NextKey(), Planted = now };
			// a treasure-hunt day already over: the first hunt draws the new one
			int[] normals = Column("db_mand_list_normal", "id").Take(5).ToArray();
			account.Treasure = Enumerable.Range(1, 6).Select(i => new TreasureSlot { Index = i, Expire = now,
				MandrakeType = i < 6 ? 3 : 5, MandrakeId = i < 6 ? normals[i - 1] : Column("db_mand_list_mix", "id").First() }).ToList();
		}

		string CheckValidate(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account != null) account.LastLogin = DateTime.Now;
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
			return Fields("udata", string.Join(",", account.Currencies), "ubookn", Account.SlotText(account.BookNormal), "ubookr", Account.SlotText(account.BookRare),
				"uillust", IllustFlags(account), "useed", Account.SlotText(account.Inventory),
				"ututorial", Account.SlotText(account.Tutorial), "umaterial", Account.SlotText(account.Materials), "ubook_c", Account.SlotText(account.BookMix),
				"explore", Account.SlotText(account.Explore));
		}

		// type 1 Facebook (id = e-mail; the token is taken as Facebook checked it), 2 own ID (id, Password)
		string AccountLogin(Dictionary<string, string> form)
		{
			int type = Int(Field(form, "type"));
			Account account = IdAccount(type, Field(form, "id"));
			if (account == null || (type == 2 && account.Password != Field(form, "Password"))) return Xml("AccountLoginResult", "result", 500);
			if (type == 1) account.Token = Field(form, "token");
			return Xml("AccountLoginResult", "result", 0, "uuid", account.Uuid, "key", account.UserKey, "service_key", account.ServiceKey);
		}

		Account IdAccount(int type, string id)
		{
			return type == 0 || id == null ? null : accounts.Values.FirstOrDefault(a => a.AccountType == type && a.AccountId == id);
		}

		// the ID's security question, as it was typed
		string GetQuestion(Dictionary<string, string> form)
		{
			Account account = IdAccount(Int(Field(form, "type")), Field(form, "id"));
			return Xml("SimpleResult", "is_success", account != null, "result_text", account == null ? null : WebUtility.UrlDecode(account.Question));
		}

		// a right answer gets the account's uuid, which the password change then names
		string IsItCorrectAnswer(Dictionary<string, string> form)
		{
			Account account = IdAccount(Int(Field(form, "type")), Field(form, "id"));
			bool right = account != null && account.Answer == Field(form, "Answer");
			return Xml("SimpleResult", "is_success", right, "result_text", right ? account.Uuid : null);
		}

		string ChangePassword(Dictionary<string, string> form)
		{
			Account account = IdAccount(Int(Field(form, "type")), Field(form, "id"));
			bool changed = account != null && account.Uuid == Field(form, "uuid") && !string.IsNullOrEmpty(Field(form, "Password"));
			if (changed) account.Password = Field(form, "Password");
			return Xml("SimpleResult", "is_success", changed);
		}

		// a guest's account gets an ID (type 2: id, Password, Question, Answer) or a Facebook login (type 1: id, token)
		string RegistAccount(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int type = Int(Field(form, "type"));
			string id = Field(form, "id");
			if (account == null) return Xml("Result", "result", 502, "message", "");
			if (IdAccount(type, id) != null) return Xml("Result", "result", 500, "message", "");
			if (account.AccountType != 0 || string.IsNullOrEmpty(id)) return Xml("Result", "result", 501, "message", "");
			account.AccountType = type;
			account.AccountId = id;
			account.Token = Field(form, "token");
			account.Password = Field(form, "Password");
			account.Question = Field(form, "Question");
			account.Answer = Field(form, "Answer");
			return Xml("Result", "result", 0, "message", "");
		}

		// the push notice choice (Push = Enable / Disable)
		string SetOption(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("error", "code", 502);
			account.Push = Field(form, "Push") == "Enable";
			return Xml("option", "push", account.Push ? "Enable" : "Disable");
		}

		string DeleteAccount(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account != null) accounts.Remove(account.Uuid);
			return Xml("DeleteAccountResult", "result", account == null ? 502 : 0);
		}

		// uillust: a bought flag for every seed item_id and skin value of the master data
		string IllustFlags(Account account)
		{
			int flags = Math.Max(Column("db_seed_list", "item_id").Max(), Column("db_item_skins", "value").Max()) + 1;
			return string.Join(",", Enumerable.Range(0, flags).Select(i => account.Bought.Contains(i) ? "1" : "0"));
		}

		// the account that the form's uuid (UUID, or the legacy pages' UUID_Player, uuid_sender, SenderUUID) and user_key name; null when there is none
		Account Player(Dictionary<string, string> form)
		{
			Account account = FindAccount(Field(form, "uuid") ?? Field(form, "UUID") ?? Field(form, "UUID_Player") ?? Field(form, "uuid_sender") ?? Field(form, "SenderUUID"));
			return account != null && account.UserKey.ToString() == Field(form, "user_key") ? account : null;
		}
	}
}
