/*
 * Parses a comma-separated list of id:count:table_key entries into a dictionary keyed by id.
 * Callers can then read counts or table keys, or add to counts, and an unknown id reads as 0.
 */
using System;
using System.Collections.Generic;

// 서버가 주는 슬롯 목록 "id:count:table_key,..." (재료, 인벤토리, 도감)
public class DataSlotList
{
	class Slot
	{
		public int count;
		public long table_key;
	}

	Dictionary<int, Slot> slots = new Dictionary<int, Slot>();

	public static DataSlotList Parse(string serialized)
	{
		DataSlotList list = new DataSlotList();
		foreach (string entry in serialized.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] values = entry.Split(':');
			Slot slot = new Slot();
			slot.count = values[1].ToInt();
			slot.table_key = values[2].ToInt64();
			// A repeated id overwrites the earlier entry, e.g. "5:2:9,5:3:9" leaves count 3 for id
			// 5.
			list.slots[values[0].ToInt()] = slot;
		}
		return list;
	}

	public int Get(int id)
	{
		Slot slot;
		return slots.TryGetValue(id, out slot) ? slot.count : 0;
	}

	public void Inc(int id, int delta)
	{
		if (!slots.ContainsKey(id))
		{
			// A new id starts at count 0 and table_key 0, so Inc(7, -1) on an unknown id gives -1.
			slots[id] = new Slot();
		}
		slots[id].count += delta;
	}

	public long GetTableKey(int id)
	{
		Slot slot;
		return slots.TryGetValue(id, out slot) ? slot.table_key : 0;
	}
}
