// Stand-in for the game server's daily pages: the login reward (one a day by the server's clock, days in a row), the
// events it runs, the treasure-hunt slots and the completed collect quests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStub
{
	public partial class GameServer
	{
		// the login reward of each day in a row: item type (1 currency, 2 item, 3/4/5 mandrake, 6 material), item id, count
		static readonly int[][] LoginRewards = {
			new[] { 1, 1, 100 }, new[] { 2, WateringCan, 2 }, new[] { 1, 2, 3 }, new[] { 6, 1, 3 }, new[] { 1, 1, 300 }, new[] { 2, 141, 1 }, new[] { 1, 2, 10 } };

		// the events the server runs: seed events (type 1) name a db_seed_list item_id, exploration events (type 2) a db_tamhum_list id
		readonly List<ServerEvent> events = new List<ServerEvent> {
			new ServerEvent { Key = 1, Type = 1, ExecuteId = 3, Name = "Potato Festival", Start = DateTime.Now.AddHours(-1), End = DateTime.Now.AddDays(30) },
			new ServerEvent { Key = 2, Type = 2, ExecuteId = 4, Name = "Moonlight Party", Start = DateTime.Now.AddHours(-1), End = DateTime.Now.AddDays(30), Repeat = true } };

		class ServerEvent
		{
			public int Key, Type, ExecuteId;
			public string Name;
			public DateTime Start, End;
			public bool Repeat;		// false: once an account
		}

		// the events running now that the account may still take part in
		IEnumerable<ServerEvent> RunningEvents(Account account, DateTime now)
		{
			return events.Where(e => e.Start <= now && now < e.End && !account.UsedEvents.Contains(e.Key));
		}

		// the day whose reward comes next: the one after yesterday's (or today's), day 1 after a missed day or the last day
		static int NextLoginRewardDay(Account account, DateTime now)
		{
			if (account.LoginRewardDate == now.Date) return account.LoginRewardDay;
			return account.LoginRewardDate == now.Date.AddDays(-1) && account.LoginRewardDay < LoginRewards.Length ? account.LoginRewardDay + 1 : 1;
		}

		string GetLoginRewardState(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("LoginRewardState", "result", 502);
			DateTime now = DateTime.Now;
			return Xml("LoginRewardState", "result", 0, "nextLoginRewardDay", NextLoginRewardDay(account, now),
				"leftNextLoginRewardSecond", account.LoginRewardDate == now.Date ? (int)(now.Date.AddDays(1) - now).TotalSeconds : 0);
		}

		string GetLoginRewardInfoList(Dictionary<string, string> form)
		{
			if (Player(form) == null) return Xml("LoginRewardInfoList", "result", 502);
			return Xml("LoginRewardInfoList", "result", 0, "loginRewardList", new Raw(string.Concat(LoginRewards.Select((r, i) => string.Format(
				"<LoginRewardInfo>{0}</LoginRewardInfo>", Fields("loginDay", i + 1, "itemID", r[1], "itemType", r[0], "itemCount", r[2]))))));
		}

		// the client sends the day and the reward it shows; the server checks them against today's and grants it
		string AcquireLoginReward(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("LoginRewardAcquireResponse", "result", 502);
			DateTime now = DateTime.Now;
			int day = Int(Field(form, "rewardLoginDay")), type = Int(Field(form, "rewardItemType")), id = Int(Field(form, "rewardItemID")), count = Int(Field(form, "rewardItemCount"));
			if (account.LoginRewardDate == now.Date) return Xml("LoginRewardAcquireResponse", "result", 521);
			if (day != NextLoginRewardDay(account, now)) return Xml("LoginRewardAcquireResponse", "result", 566);
			if (!LoginRewards[day - 1].SequenceEqual(new[] { type, id, count })) return Xml("LoginRewardAcquireResponse", "result", 565);
			Grant(account, type, id, count);
			account.LoginRewardDay = day;
			account.LoginRewardDate = now.Date;
			return Xml("LoginRewardAcquireResponse", "result", 0, "rewardLoginDay", day, "rewardItemType", type, "rewardItemID", id, "rewardItemCount", count);
		}

		// the events running now, with the seconds since they started (negative) and until they end
		string GetEventEnableList(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("error", "code", 502);
			DateTime now = DateTime.Now;
			return Xml("EventEnableListResult", "event_state_list", new Raw(string.Concat(RunningEvents(account, now).Select(e => string.Format(
				"<EventState>{0}</EventState>", Fields("event_key", e.Key, "event_type", e.Type, "excute_id", e.ExecuteId, "is_repeat", e.Repeat, "name", e.Name,
				"left_enable_start_time", (int)(e.Start - now).TotalSeconds, "left_enable_end_time", (int)(e.End - now).TotalSeconds))))));
		}

		// the day's treasure-hunt slots (none before the first hunt), with the seconds until they expire
		string GetTreasureHuntStateList(Dictionary<string, string> form)
		{
			Account account = Player(form);
			DateTime now = DateTime.Now;
			return Xml("GetTreasureHuntStateListResponse", "result", account == null ? 502 : 0, "stete_list", new Raw(account == null ? "" : string.Concat(account.Treasure.Select(t =>
				"<TreasureHuntState>" + Fields("mandrake_type", t.MandrakeType, "mandrake_id", t.MandrakeId, "is_complete", t.Complete, "slot_idx", t.Index,
				"left_expire_second", (int)(t.Expire - now).TotalSeconds) + "</TreasureHuntState>"))));
		}

		// 60 completed-quest bits a chunk (bit k = save_slot k + 1), at least one chunk
		string GetCompleteCollectQuestList(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("CompleteCollectQuestList", "result", 502);
			long[] chunks = new long[Math.Max(1, (account.CollectQuests.DefaultIfEmpty(0).Max() + 59) / 60)];
			foreach (int slot in account.CollectQuests) chunks[(slot - 1) / 60] |= 1L << ((slot - 1) % 60);
			return Xml("CompleteCollectQuestList", "result", 0, "completeChunkList", new Raw(string.Concat(chunks.Select(c => "<long>" + c + "</long>"))));
		}
	}

	public partial class Account
	{
		public SortedSet<int> UsedEvents = new SortedSet<int>();	// the events taken part in that do not repeat
	}
}
