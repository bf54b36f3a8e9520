// Stand-in for the game server's combine pages: materials drawn (free after the cooltime, for currency, for a ticket),
// combined into others, sold, and mixed into a mandrake. The client draws; the server checks what is used against the
// account's materials, tickets and currencies, and records the result.
using System;
using System.Collections.Generic;

namespace GameServerStub
{
	public partial class GameServer
	{
		const int CombineCooltime = 4;

		// the client's count of a material or item matches the server's and it has at least the count used
		static bool Holds(SortedDictionary<int, Slot> slots, int id, int used, string current)
		{
			Slot slot;
			int count = slots.TryGetValue(id, out slot) ? slot.Count : 0;
			return used >= 0 && count >= used && (current == null || Int(current, -1) == count);
		}

		static void Use(SortedDictionary<int, Slot> slots, int id, int count)
		{
			if (count > 0) slots[id].Count -= count;
		}

		// the free draw, once the combine cooltime is over; the next one after endtime seconds
		string GainMaterialForCooltime(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int id = Int(Field(form, "material_id")), count = Int(Field(form, "material_count")), endtime = Int(Field(form, "endtime"));
			Cooltime cooltime = null;
			int result = account == null ? 502 : !account.Cooltimes.TryGetValue(CombineCooltime, out cooltime) ? 557 : cooltime.Rest(DateTime.Now) > 0 ? 537 : 0;
			if (result != 0) return Xml("GainMaterialForCoolTimeResult", "result", result);
			Grant(account, 6, id, count);
			cooltime.End = DateTime.Now.AddSeconds(endtime);
			cooltime.Total = endtime;
			return Xml("GainMaterialForCoolTimeResult", "result", 0, "endtime", endtime, "material_id", id, "material_count", count);
		}

		string AcquireMaterialForCurrency(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int id = Int(Field(form, "material_id")), count = Int(Field(form, "material_count")), money = Int(Field(form, "money")), star = Int(Field(form, "star"));
			int result = account == null ? 502 : CurrencyCheck(account, form, money, star);
			if (result != 0) return Xml("AcquireMaterialForCurrencyResult", "result", result);
			Pay(account, money, star);
			Grant(account, 6, id, count);
			return Xml("AcquireMaterialForCurrencyResult", "result", 0, "material_id", id, "material_count", count, "money", account.Currencies[1], "star", account.Currencies[2]);
		}

		// a draw for a material ticket (item 141 or 142) from the inventory
		string AcquireMaterialForItem(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int id = Int(Field(form, "material_id")), count = Int(Field(form, "material_count")), item = Int(Field(form, "item_id")), used = Int(Field(form, "item_count"));
			int result = account == null ? 502 : !Holds(account.Inventory, item, Math.Max(used, 1), Field(form, "current_item_count")) ? 515 : 0;
			if (result != 0) return Xml("AcquireMaterialForItemResult", "result", result);
			Use(account.Inventory, item, used);
			Grant(account, 6, id, count);
			return Xml("AcquireMaterialForItemResult", "result", 0, "material_id", id, "material_count", count, "item_id", item, "item_count", used);
		}

		// materials (and currency) turned into another material
		string AcquireMaterialForMaterial(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int use = Int(Field(form, "use_material_id")), used = Int(Field(form, "use_material_count")), id = Int(Field(form, "material_id")), count = Int(Field(form, "material_count"));
			int money = Int(Field(form, "money")), star = Int(Field(form, "star"));
			int result = account == null ? 502 : !Holds(account.Materials, use, used, Field(form, "current_use_material_count")) ? 535 : CurrencyCheck(account, form, money, star);
			if (result != 0) return Xml("AcquireMaterialForMaterialResult", "result", result);
			Pay(account, money, star);
			Use(account.Materials, use, used);
			Grant(account, 6, id, count);
			return Xml("AcquireMaterialForMaterialResult", "result", 0, "use_material_id", use, "use_material_count", used, "material_id", id, "material_count", count,
				"money", account.Currencies[1], "star", account.Currencies[2]);
		}

		// materials sold for the coins the client computes
		string SellMaterial(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int use = Int(Field(form, "use_material_id")), used = Int(Field(form, "use_material_count")), money = Int(Field(form, "money"));
			int result = account == null ? 502 : used <= 0 || !Holds(account.Materials, use, used, Field(form, "current_use_material_count")) ? 535 : 0;
			if (result != 0) return Xml("SellMaterialResult", "result", result);
			Use(account.Materials, use, used);
			account.Currencies[1] += money;
			return Xml("SellMaterialResult", "result", 0, "material_id", use, "material_count", used, "money", money);
		}

		// a mix mandrake made of up to three materials (use1..3, id 0 = none) and currency
		string CompositeMandrake(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int money = Int(Field(form, "money")), star = Int(Field(form, "star")), mix = Int(Field(form, "mandrake_composite_id"));
			int result = account == null ? 502 : 0;
			for (int n = 1; n <= 3 && result == 0; n++) {
				int id = Int(Field(form, string.Format("use{0}_material_id", n)));
				if (id > 0 && !Holds(account.Materials, id, Int(Field(form, string.Format("use{0}_material_count", n))), Field(form, string.Format("current_use{0}_material_count", n)))) result = 535;
			}
			if (result == 0) result = CurrencyCheck(account, form, money, star);
			if (result != 0) return Xml("CompositeMandrakeResult", "result", result);
			Pay(account, money, star);
			List<object> fields = new List<object> { "result", 0, "mandrake_composite_id", mix, "money", account.Currencies[1], "star", account.Currencies[2] };
			for (int n = 1; n <= 3; n++) {
				int id = Int(Field(form, string.Format("use{0}_material_id", n))), count = Int(Field(form, string.Format("use{0}_material_count", n)));
				if (id > 0) Use(account.Materials, id, count);
				fields.AddRange(new object[] { string.Format("use{0}_material_id", n), id, string.Format("use{0}_material_count", n), count });
			}
			Grant(account, 5, mix, 1);
			return Xml("CompositeMandrakeResult", fields.ToArray());
		}
	}
}
