// Stand-in for the game server's account store: one player's state, as the pages read and change it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStub
{
	public partial class Account
	{
		public string Uuid;
		public long UserKey;
		public long ServiceKey;		// the number the player sees (service_serial / service_key)
		public string Nick;			// as the client sends it (URL-escaped)
		public int AccountType;		// MainMenu.Login: 0 none (guest), 1 Facebook, 2 own ID
		public string AccountId;	// Facebook e-mail or own ID; null for a guest
		public string Password, Question, Answer;	// as the client sends them (hashed, escaped): compared as opaque strings
		public string Token;		// the Facebook token
		public bool Blocked;		// ajax_CheckValidate answers 201
		public string Comment = "", PushToken = "";
		public bool Push = true;	// push notices wanted (SetOption)
		public int Avata, AvataIllust, BadgeId, CntMandrake, CntIllust;
		public int[] Currencies = new int[9];		// udata: index 1 coin, 2 star, 8 heart
		// DataSlotLists by id: inventory (useed), books (ubookn, ubookr, ubook_c), tutorial, materials, explorations
		public SortedDictionary<int, Slot> Inventory = new SortedDictionary<int, Slot>(), BookNormal = new SortedDictionary<int, Slot>(),
			BookRare = new SortedDictionary<int, Slot>(), BookMix = new SortedDictionary<int, Slot>(), Tutorial = new SortedDictionary<int, Slot>(),
			Materials = new SortedDictionary<int, Slot>(), Explore = new SortedDictionary<int, Slot>();
		public SortedSet<int> Bought = new SortedSet<int>();		// uillust: bought seeds and skins
		public SortedDictionary<int, Cooltime> Cooltimes = new SortedDictionary<int, Cooltime>();
		public SortedDictionary<int, Flower> Flowers = new SortedDictionary<int, Flower>();	// by pod id (1 .. use_flower_count)
		public int LoginRewardDay;				// the last login-reward day received (1 ..), 0 = none yet
		public DateTime LoginRewardDate;		// the server's date it was received

		// "id:count:table_key,…"
		public static string SlotText(SortedDictionary<int, Slot> slots)
		{
			return string.Join(",", slots.Select(s => string.Format("{0}:{1}:{2}", s.Key, s.Value.Count, s.Value.TableKey)));
		}

		public void Add(SortedDictionary<int, Slot> slots, int id, int count, long tableKey)
		{
			Slot slot;
			if (!slots.TryGetValue(id, out slot)) slots[id] = slot = new Slot { TableKey = tableKey };
			slot.Count += count;
		}
	}

	public class Slot
	{
		public int Count;
		public long TableKey;
	}

	// a cooltime slot: ends at End, Total seconds long, for ItemId
	public class Cooltime
	{
		public int ItemId;
		public DateTime End;
		public long Total;

		public long Rest(DateTime now)
		{
			return Math.Max(0, (long)Math.Ceiling((End - now).TotalSeconds));
		}
	}

	// a pot's flower: blooms BloomSeconds after Planted; Origin = its whole grow time; MandrakeId 0 = weed
	public class Flower
	{
		public long PodKey;
		public int MandrakeId, Rare, SeedType, BloomSeconds;
		public long Origin;
		public DateTime Planted;
	}
}
