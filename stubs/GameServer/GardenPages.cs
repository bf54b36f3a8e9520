// Stand-in for the game server's garden pages: the flowers (harvest, watering, rain) and the cooltime slots (pots and
// their seeds, sprinkler, ladybugs, combine), the currencies and inventory they spend.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStub
{
	public partial class GameServer
	{
		string GetFlowerList(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("error", "code", 502);
			DateTime now = DateTime.Now;
			return Xml("FlowerDataList2", "flowerDatas", FlowerList(account.Flowers, now));
		}

		// FlowerDataList2.FlowerData: resttime = seconds since planting, endtime_scalar = seconds from planting to bloom
		static string FlowerFields(int pod, Flower flower, DateTime now)
		{
			return Fields("pod_key", flower.PodKey, "podid", pod, "mandrakeid", flower.MandrakeId, "rare", flower.Rare, "seedtype", flower.SeedType,
				"endtime_scalar", flower.BloomSeconds, "endtime_scalar_origin", flower.Origin, "resttime", (int)(now - flower.Planted).TotalSeconds);
		}

		static Raw FlowerList(IEnumerable<KeyValuePair<int, Flower>> flowers, DateTime now)
		{
			return new Raw(string.Concat(flowers.Select(f => "<FlowerData>" + FlowerFields(f.Key, f.Value, now) + "</FlowerData>")));
		}

		// rows as SQL Server's FOR XML RAW writes them
		string GetCooltimeData_v2(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("error", "code", 502);
			DateTime now = DateTime.Now;
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><cooltimes>" + string.Concat(account.Cooltimes.Select(c => string.Format(
				"<row id=\"{0}\" endtime_scalar_origin=\"{1}\" resttime_scalar=\"{2}\" item_id=\"{3}\"/>", c.Key, c.Value.Total, c.Value.Rest(now), c.Value.ItemId))) + "</cooltimes>";
		}

		// a new cooltime slot (a pot, a ladybug, the combine system), paid with the money or stars sent; endtime = its length in seconds
		string AddNewCoolTime(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int id = Int(Field(form, "id"), -1), item = Int(Field(form, "item_id")), money = Int(Field(form, "money")), star = Int(Field(form, "star"));
			long endtime = Int(Field(form, "endtime"));
			if (account == null || id < 0 || account.Cooltimes.ContainsKey(id) || money < 0 || star < 0
				|| account.Currencies[1] < money || account.Currencies[2] < star) return Xml("AddNewCoolTimeResult", "is_success", false, "id", id);
			Pay(account, money, star);
			account.Cooltimes[id] = new Cooltime { ItemId = item, End = DateTime.Now.AddSeconds(endtime), Total = endtime };
			return Xml("AddNewCoolTimeResult", "is_success", true, "id", id, "endtime", endtime, "item_id", item,
				"money", account.Currencies[1], "star", account.Currencies[2]);
		}

		// the client's view of its currencies is the server's, and it can pay the price
		static int CurrencyCheck(Account account, Dictionary<string, string> form, int money, int star)
		{
			if (Int(Field(form, "current_money"), account.Currencies[1]) != account.Currencies[1] || Int(Field(form, "current_star"), account.Currencies[2]) != account.Currencies[2]) return 511;
			return money < 0 || star < 0 || account.Currencies[1] < money || account.Currencies[2] < star ? 511 : 0;
		}

		static void Pay(Account account, int money, int star)
		{
			account.Currencies[1] -= money;
			account.Currencies[2] -= star;
		}

		// a seed bought for a pot: next_cooltime_item_id replaces the pot's current one for cooltime_interval seconds
		string ChangeCoolTimeForPot(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int id = Int(Field(form, "cooltime_id")), money = Int(Field(form, "use_money")), star = Int(Field(form, "use_star")), interval = Int(Field(form, "cooltime_interval"));
			Cooltime cooltime;
			int result = account == null ? 502 : !account.Cooltimes.TryGetValue(id, out cooltime) ? 557
				: Int(Field(form, "current_cooltime_item_id")) != cooltime.ItemId ? 537 : CurrencyCheck(account, form, money, star);
			if (result != 0) return Xml("CoolTimeChangeForPotResult", "result", result);
			Pay(account, money, star);
			int item = Int(Field(form, "next_cooltime_item_id"));
			account.Cooltimes[id] = new Cooltime { ItemId = item, End = DateTime.Now.AddSeconds(interval), Total = interval };
			return Xml("CoolTimeChangeForPotResult", "result", 0, "cooltime_id", id, "cooltime_interval", interval, "cooltime_item_id", item,
				"use_money", account.Currencies[1], "use_star", account.Currencies[2]);
		}

		// a cooltime slot's item changed (a drawn seed, key_category 4; an upgraded garden item, key_category 1), paid with
		// money or star; its time starts again, endtime seconds long
		string ChangeCoolTimeInfo_v2(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int id = Int(Field(form, "id")), item = Int(Field(form, "item_id")), money = Int(Field(form, "money")), star = Int(Field(form, "star")), endtime = Int(Field(form, "endtime"));
			Cooltime cooltime = null;
			if (account == null || !account.Cooltimes.TryGetValue(id, out cooltime) || Int(Field(form, "current_item_id"), cooltime.ItemId) != cooltime.ItemId
				|| CurrencyCheck(account, form, money, star) != 0) return Xml("ChangeCoolTimeInfoResult", "is_success", false, "id", id, "item_id", cooltime?.ItemId ?? 0);
			Pay(account, money, star);
			cooltime.ItemId = item;
			cooltime.End = DateTime.Now.AddSeconds(endtime);
			cooltime.Total = endtime;
			return Xml("ChangeCoolTimeInfoResult", "is_success", true, "id", id, "item_id", item, "endtime", endtime, "money", account.Currencies[1], "star", account.Currencies[2]);
		}

		// a free seed of a running seed event, once an account unless the event repeats
		string ChangeCoolTimeForEvent(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int key = Int(Field(form, "event_key")), id = Int(Field(form, "cooltime_id")), item = Int(Field(form, "cooltime_item_id")), interval = Int(Field(form, "cooltime_interval"));
			int money = Int(Field(form, "use_money")), star = Int(Field(form, "use_star"));
			ServerEvent running = account == null ? null : RunningEvents(account, DateTime.Now).FirstOrDefault(e => e.Key == key && e.Type == 1);
			int result = account == null ? 502 : running == null ? 558 : item % 1000 != running.ExecuteId ? 559 : !account.Cooltimes.ContainsKey(id) ? 557 : CurrencyCheck(account, form, money, star);
			if (result != 0) return Xml("ChangeCoolTimeForEventResult", "result", result, "event_key", key);
			Pay(account, money, star);
			if (!running.Repeat) account.UsedEvents.Add(key);
			account.Cooltimes[id] = new Cooltime { ItemId = item, End = DateTime.Now.AddSeconds(interval), Total = interval };
			return Xml("ChangeCoolTimeForEventResult", "result", 0, "cooltime_id", id, "cooltime_item_id", item, "cooltime_interval", interval, "event_key", key,
				"use_money", account.Currencies[1], "use_star", account.Currencies[2], "current_money", account.Currencies[1], "current_star", account.Currencies[2]);
		}

		string GetCurrency(Dictionary<string, string> form)
		{
			Account account = Player(form);
			return account == null ? Xml("error", "code", 502) : Xml("GetCurrencyResult", "money", account.Currencies[1], "star", account.Currencies[2], "heart", account.Currencies[8]);
		}

		string GetInventoryValue(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int item = Int(Field(form, "item_id"));
			Slot slot = null;
			if (account == null) return Xml("error", "code", 502);
			account.Inventory.TryGetValue(item, out slot);
			return Xml("GetInventoryResult", "item_id", item, "item_count", slot?.Count ?? 0);
		}

		string GetFlowerValue(Dictionary<string, string> form)
		{
			Account account = Player(form);
			KeyValuePair<int, Flower> flower = account == null ? default : account.Flowers.FirstOrDefault(f => f.Value.PodKey.ToString() == Field(form, "pod_key"));
			return flower.Value == null ? Xml("error", "code", 502) : Xml("GetFlowersResult", "flower", new Raw(FlowerFields(flower.Key, flower.Value, DateTime.Now)));
		}

		// reduce_time seconds off growing flowers: type 1 the sprinkler's rain (its slot then waits next_sprinkler_time),
		// 3 watering cans on one flower (item_id, item_count taken from the inventory), 4 the new-mandrake rain
		string ReduceTime_v2(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int type = Int(Field(form, "type")), reduce = Int(Field(form, "reduce_time")), item = Int(Field(form, "item_id")), count = Int(Field(form, "item_count"));
			DateTime now = DateTime.Now;
			if (account == null) return Xml("ReduceTimeResult", "is_success", false);
			List<KeyValuePair<int, Flower>> flowers = account.Flowers.Where(f => type != 3 || f.Value.PodKey.ToString() == Field(form, "pod_key")).ToList();
			Cooltime sprinkler;
			Slot cans;
			bool ok = type == 1 ? account.Cooltimes.TryGetValue(Sprinkler, out sprinkler) && sprinkler.Rest(now) == 0
				: type == 3 ? flowers.Count == 1 && account.Inventory.TryGetValue(item, out cans) && cans.Count >= count && count > 0 && cans.TableKey.ToString() == Field(form, "item_table_key")
				: type == 4;
			if (ok) {
				foreach (Flower flower in flowers.Select(f => f.Value))
					flower.BloomSeconds = Math.Max((int)(now - flower.Planted).TotalSeconds, flower.BloomSeconds - reduce);
				if (type == 1) account.Cooltimes[Sprinkler].End = now.AddSeconds(account.Cooltimes[Sprinkler].Total = Int(Field(form, "next_sprinkler_time")));
				if (type == 3) account.Inventory[item].Count -= count;
			}
			return Xml("ReduceTimeResult", "is_success", ok, "type", type, "reduce_time", reduce, "flowerDatas", FlowerList(flowers, now));
		}

		// the client picks what it harvested, its coins and the next crop; the server checks the flower is grown and records them
		string Harvest_v3(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int pod = Int(Field(form, "pod_id")), harvest = Int(Field(form, "harvest_id")), rare = Int(Field(form, "harvest_rare")), money = Int(Field(form, "inc_money"));
			int next = Int(Field(form, "next_id")), nextRare = Int(Field(form, "next_rare")), nextTime = Int(Field(form, "next_endTime_scalar")), nextSeed = Int(Field(form, "next_seed_type"));
			DateTime now = DateTime.Now;
			Flower flower = null;
			if (account == null || !account.Flowers.TryGetValue(pod, out flower) || flower.PodKey.ToString() != Field(form, "pod_key")
				|| flower.Planted.AddSeconds(flower.BloomSeconds) > now || harvest != flower.MandrakeId || rare != flower.Rare)
				return Xml("HarvestResult_v2", "is_success", false, "pod_key", flower?.PodKey, "pod_id", pod, "next_endTime_scalar", flower == null ? 0 : Math.Max(0, (int)(flower.Planted.AddSeconds(flower.BloomSeconds) - now).TotalSeconds),
					"next_id", flower?.MandrakeId, "next_rare", flower?.Rare, "next_seed_type", flower?.SeedType);
			if (harvest > 0) {
				account.Currencies[1] += money;
				account.Add(rare == 1 ? account.BookRare : account.BookNormal, harvest, 1, NextKey());
			}
			account.Flowers[pod] = new Flower { PodKey = flower.PodKey, MandrakeId = next, Rare = nextRare, SeedType = nextSeed, BloomSeconds = nextTime, Origin = nextTime, Planted = now };
			return Xml("HarvestResult_v2", "is_success", true, "pod_key", flower.PodKey, "pod_id", pod, "next_endTime_scalar", nextTime, "next_id", next, "next_rare", nextRare,
				"next_seed_type", nextSeed, "harvest_id", harvest, "harvest_rare", rare, "inc_money", harvest > 0 ? money : 0);
		}

		// a rare mandrake drawn with stars (the client picks which)
		string IncMandrakeForCurrency(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int type = Int(Field(form, "mandrake_type")), id = Int(Field(form, "mandrake_id")), money = Int(Field(form, "use_money")), star = Int(Field(form, "use_star"));
			int result = account == null ? 502 : CurrencyCheck(account, form, money, star);
			if (result != 0) return Xml("IncMandrakeCurrencyResult", "result", result);
			Pay(account, money, star);
			account.Add(type == 1 ? account.BookRare : account.BookNormal, id, 1, NextKey());
			return Xml("IncMandrakeCurrencyResult", "result", 0, "mandrake_id", id, "use_star", account.Currencies[2]);
		}

		// a garden item's cooltime (the sprinkler's) ends now, paid with money or star
		string ReduceCoolTime(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int id = Int(Field(form, "id")), item = Int(Field(form, "item_id")), money = Int(Field(form, "money")), star = Int(Field(form, "star"));
			Cooltime cooltime = null;
			bool ok = account != null && account.Cooltimes.TryGetValue(id, out cooltime) && cooltime.ItemId == item && CurrencyCheck(account, form, money, star) == 0;
			if (ok) {
				Pay(account, money, star);
				cooltime.End = DateTime.Now;
			}
			return Xml("ReduceCoolTimeResult", "is_success", ok, "id", id, "item_id", item, "money", account?.Currencies[1] ?? 0, "star", account?.Currencies[2] ?? 0);
		}

		// a skin (or seed) bought: its illust_id flag is set in uillust
		string BuyIllust(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int id = Int(Field(form, "illust_id")), money = Int(Field(form, "money")), star = Int(Field(form, "star"));
			int result = account == null ? 502 : account.Bought.Contains(id) ? 517 : CurrencyCheck(account, form, money, star);
			if (result != 0) return Xml("BuyIllustResult", "result", result, "illust_id", id);
			Pay(account, money, star);
			account.Bought.Add(id);
			return Xml("BuyIllustResult", "result", 0, "illust_id", id, "money", account.Currencies[1], "star", account.Currencies[2]);
		}

		string GetIllust(Dictionary<string, string> form)
		{
			Account account = Player(form);
			return account == null ? Xml("error", "code", 502) : Xml("GetIllustResult", "illust", IllustFlags(account));
		}

		// a ladybug caught once its cooltime (10 small, 11 big) is over: its coins (and stars) as the client sends them,
		// and the next one after endtime seconds
		string GainMoneyForCoolTime(Dictionary<string, string> form)
		{
			return GainForCoolTime(form, "GainMoneyForCoolTimeResult");
		}

		string GainStarForCoolTime(Dictionary<string, string> form)
		{
			return GainForCoolTime(form, "GainStarForCoolTimeResult");
		}

		string GainForCoolTime(Dictionary<string, string> form, string root)
		{
			Account account = Player(form);
			int id = Int(Field(form, "id")), money = Int(Field(form, "gain_money")), star = Int(Field(form, "gain_star")), endtime = Int(Field(form, "endtime"));
			DateTime now = DateTime.Now;
			Cooltime cooltime = null;
			int result = account == null ? 502 : !account.Cooltimes.TryGetValue(id, out cooltime) ? 557 : cooltime.Rest(now) > 0 ? 537 : 0;
			if (result != 0) return Xml(root, "result", result, "id", id);
			account.Currencies[1] += money;
			account.Currencies[2] += star;
			cooltime.End = now.AddSeconds(endtime);
			cooltime.Total = endtime;
			return Xml(root, "result", 0, "id", id, "endtime", endtime, "item_id", cooltime.ItemId, "gain_money", money, "gain_star", star);
		}
	}
}
