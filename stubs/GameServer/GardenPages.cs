// Stand-in for the game server's garden pages: the flowers and the cooltime slots (pots, sprinkler, ladybugs, combine).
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
			return Xml("FlowerDataList2", "flowerDatas", new Raw(string.Concat(account.Flowers.Select(f => FlowerXml("FlowerData", f.Key, f.Value, now)))));
		}

		// FlowerDataList2.FlowerData: resttime = seconds since planting, endtime_scalar = seconds from planting to bloom
		static string FlowerXml(string element, int pod, Flower flower, DateTime now)
		{
			return string.Format("<{0}>{1}</{0}>", element, Fields("pod_key", flower.PodKey, "podid", pod, "mandrakeid", flower.MandrakeId, "rare", flower.Rare,
				"seedtype", flower.SeedType, "endtime_scalar", flower.BloomSeconds, "endtime_scalar_origin", flower.Origin, "resttime", (int)(now - flower.Planted).TotalSeconds));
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
			account.Currencies[1] -= money;
			account.Currencies[2] -= star;
			account.Cooltimes[id] = new Cooltime { ItemId = item, End = DateTime.Now.AddSeconds(endtime), Total = endtime };
			return Xml("AddNewCoolTimeResult", "is_success", true, "id", id, "endtime", endtime, "item_id", item,
				"money", account.Currencies[1], "star", account.Currencies[2]);
		}
	}
}
