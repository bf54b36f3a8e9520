// Stand-in for the game server's exploration pages (one running exploration an account, its reward as the client
// sends it, finished early for stars) and the treasure hunt (six slots a day, drawn by the client).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStub
{
	public partial class Account
	{
		public Exploration Exploring;			// the running exploration, or null
		public List<TreasureSlot> Treasure = new List<TreasureSlot>();
	}

	public class Exploration
	{
		public int Id, RewardType, RewardId, RewardCount, EventKey;
		public bool Unlimited;
		public DateTime End;
		public List<string> Helpers = new List<string>();		// the uuids of the friends and the recommended user who came along
	}

	// a treasure-hunt slot: mandrake_type as the client sends it (table type + 3), done once, until the day is over
	public class TreasureSlot
	{
		public int Index, MandrakeType, MandrakeId;
		public bool Complete;
		public DateTime Expire;
	}

	public partial class GameServer
	{
		string GetRunningExploreState(Dictionary<string, string> form)
		{
			Account account = Player(form);
			Exploration running = account?.Exploring;
			if (running == null) return Xml("GetRunningExploreResult", "result", account == null ? 502 : 548);
			Slot done;
			account.Explore.TryGetValue(running.Id, out done);
			return Xml("GetRunningExploreResult", "result", 0, "explore_id", running.Id, "left_complete_in_second", Math.Max(0, (int)Math.Ceiling((running.End - DateTime.Now).TotalSeconds)),
				"is_unlimited_type", running.Unlimited, "explred_count", done?.Count ?? 0, "reward_item_type", running.RewardType, "reward_item_id", running.RewardId,
				"reward_item_count", running.RewardCount, "helper_friend_list", new Raw(string.Concat(running.Helpers.Select(FindAccount).Where(h => h != null).Select(h =>
				"<HelperFriend>" + Fields("user_key", h.UserKey, "nick", h.Nick, "avata", h.Avata, "cnt_mandrake", h.CntMandrake, "cnt_illust", h.CntIllust,
				"comment", h.Comment, "is_my_friend", account.Friends.Contains(h.Uuid)) + "</HelperFriend>"))));
		}

		// the client sends the price, how long it takes, the reward and who comes along; a one-shot exploration is done once
		string StartExplore(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int id = Int(Field(form, "explore_id")), money = Int(Field(form, "use_money")), star = Int(Field(form, "use_star")), key = Int(Field(form, "event_key"));
			bool unlimited = Field(form, "is_unlimited_type") == "1";
			ServerEvent running = key == 0 || account == null ? null : RunningEvents(account, DateTime.Now).FirstOrDefault(e => e.Key == key && e.Type == 2);
			int result = account == null ? 502 : !Column("db_tamhum_list", "id").Contains(id) ? 546 : account.Exploring != null ? 547
				: !unlimited && account.Explore.ContainsKey(id) ? 551 : key != 0 && running == null ? 558 : running != null && running.ExecuteId != id ? 559 : CurrencyCheck(account, form, money, star);
			if (result != 0) return Xml("RequestStartExploreResult", "result", result, "explore_id", id);
			Pay(account, money, star);
			if (running != null && !running.Repeat) account.UsedEvents.Add(key);
			account.Exploring = new Exploration { Id = id, Unlimited = unlimited, EventKey = key, End = DateTime.Now.AddSeconds(Int(Field(form, "explore_deltatime_second"))),
				RewardType = Int(Field(form, "reward_item_type")), RewardId = Int(Field(form, "reward_item_id")), RewardCount = Int(Field(form, "reward_item_count")) };
			foreach (string field in new[] { "user_key_friend_1", "user_key_friend_2", "user_key_friend_3", "user_key_friend_4", "user_key_none_friend" })
				if (FindAccount(Field(form, field)) != null) account.Exploring.Helpers.Add(Field(form, field));
			return Xml("RequestStartExploreResult", "result", 0, "explore_id", id, "use_money", account.Currencies[1], "use_star", account.Currencies[2], "event_key", key);
		}

		string CancelExplore(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int id = Int(Field(form, "explore_id"));
			if (account?.Exploring == null || account.Exploring.Id != id) return Xml("RequestCancelExploreResult", "result", account == null ? 502 : 548, "explore_id", id);
			account.Exploring = null;
			return Xml("RequestCancelExploreResult", "result", 0, "explore_id", id);
		}

		// once its time is up, or earlier for use_star stars (one tamhum_complete_price a started half hour left)
		string CompleteExplore(Dictionary<string, string> form)
		{
			Account account = Player(form);
			Exploration running = account?.Exploring;
			int id = Int(Field(form, "explore_id")), star = Int(Field(form, "use_star"));
			double left = running == null ? 0 : (running.End - DateTime.Now).TotalSeconds;
			int result = account == null ? 502 : running == null || running.Id != id ? 546
				: left > 0 && star < Math.Ceiling(left / 1800) * Int(Setting("tamhum_complete_price")) ? 550 : account.Currencies[2] < star ? 511 : 0;
			if (result != 0) return Xml("RequestCompleteExploreResult", "result", result, "explore_id", id);
			account.Currencies[2] -= star;
			Grant(account, running.RewardType, running.RewardId, running.RewardCount);
			account.Add(account.Explore, id, 1, NextKey());
			foreach (Account helper in running.Helpers.Select(FindAccount).Where(h => h != null)) helper.HelpedBy.Add(account.Uuid);
			account.Exploring = null;
			return Xml("RequestCompleteExploreResult", "result", 0, "explore_id", id, "is_unlimited_type", running.Unlimited, "reward_item_type", running.RewardType,
				"reward_item_id", running.RewardId, "reward_item_count", running.RewardCount, "explored_count", account.Explore[id].Count, "use_star", account.Currencies[2]);
		}

		// a reward by item type: 1 currency, 2 inventory item, 3/4/5 normal/rare/mix mandrake, 6 material
		void Grant(Account account, int type, int id, int count)
		{
			if (count == 0) return;
			switch (type) {
			case 1: account.Currencies[id] += count; break;
			case 2: account.Add(account.Inventory, id, count, NextKey()); break;
			case 3: account.Add(account.BookNormal, id, count, NextKey()); break;
			case 4: account.Add(account.BookRare, id, count, NextKey()); break;
			case 5: account.Add(account.BookMix, id, count, NextKey()); break;
			case 6: account.Add(account.Materials, id, count, NextKey()); break;
			}
		}

		// the day's six treasure-hunt slots as the client drew them (slot_n_mandrake_type, slot_n_mandrake_id)
		string ResetTreasureHunt(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("ResetTreasureHuntResponse", "result", 502);
			DateTime tomorrow = DateTime.Now.Date.AddDays(1);
			account.Treasure = Enumerable.Range(1, 6).Select(i => new TreasureSlot { Index = i, Expire = tomorrow,
				MandrakeType = Int(Field(form, string.Format("slot_{0}_mandrake_type", i))), MandrakeId = Int(Field(form, string.Format("slot_{0}_mandrake_id", i))) }).ToList();
			return Xml("ResetTreasureHuntResponse", "result", 0);
		}

		// a slot's hunt: the client sends its payout; a slot already done is hunted again only for stars
		string CompleteTreasureHunt(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int index = Int(Field(form, "treasure_hunt_slot_idx")), star = Int(Field(form, "use_star"));
			TreasureSlot slot = account?.Treasure.FirstOrDefault(t => t.Index == index && t.Expire > DateTime.Now);
			int result = account == null ? 502 : slot == null ? 564 : slot.Complete && star == 0 ? 563 : account.Currencies[2] < star ? 511 : 0;
			if (result != 0) return Xml("CompleteTreasureHuntResponse", "result", result);
			account.Currencies[2] -= star;
			int stars = account.Currencies[2];
			Grant(account, 1, 1, Int(Field(form, "reward_money")));
			Grant(account, 1, 2, Int(Field(form, "reward_star")));
			Grant(account, 2, Int(Field(form, "reward_inventory_item_id")), Int(Field(form, "reward_inventory_item_count")));
			Grant(account, 6, Int(Field(form, "reward_material_item_id")), Int(Field(form, "reward_material_item_count")));
			slot.Complete = true;
			return Xml("CompleteTreasureHuntResponse", "result", 0, "use_star", stars, "reward_money", Field(form, "reward_money"), "reward_star", Field(form, "reward_star"),
				"reward_inventory_item_id", Field(form, "reward_inventory_item_id"), "reward_inventory_item_count", Field(form, "reward_inventory_item_count"),
				"reward_material_item_id", Field(form, "reward_material_item_id"), "reward_material_item_count", Field(form, "reward_material_item_count"));
		}
	}
}
