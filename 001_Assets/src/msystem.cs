using UnityEngine;
using System.Collections.Generic;
using OwlDataAssetComponent;

// Game system: texts and settings, this device's account, the local mirror of the player.
//
// Player blobs from the server (GetUserData_v3, CreateAccount's user_data; title_gamestart stores them in Memory):
//   //udata    Memory.LoadUserData    currencies: ints joined by ',', index = currency id (1 coin, 2 star, 8 heart), >= 9 entries
//   //uillust  Memory.LoadIllustData  bought flags "0"/"1" joined by ',', index = seed item_id or skin value,
//                                     one flag for every id from 0 to the highest such id of the master data
//   //ubookn, //ubookr, //useed, //ututorial, //umaterial, //ubook_c (mix book), //explore (exploration id -> times done):
//              DataSlotList text "id:count:table_key" joined by ',' (empty string = none)
// Records msystem keeps in Memory, fields joined by '|':
//   Memory.LoadCoolTime[cooltime id]  id|start|end|item_id % 1000 (seed group)|timed "1"/"0"|item_id as sent
//   Memory.LoadFlowerData[pod_id]     pod_key|pod_id|bloom time|mandrake id (0 = weed)|rare|seed_type|total grow seconds
public static class msystem {

	public const int AREA_ID_EXPLORATION = 100;		// the event area (db_tamhum_map id 100, event 1): only explorations the EventManager enabled are listed

	static readonly string[] MandTables = { "db_mand_list_normal", "db_mand_list_rare", "db_mand_list_mix" };

	//	========================================	text, settings
	public static string TextLoad(int id){
		return OwlDataAssetManager.Instance.GetDataById("db_text", "text", id.ToString()).Replace("/n", System.Environment.NewLine);
	}

	public static string SettingLoad(string key){
		return OwlDataAssetManager.Instance.GetDataById("db_setting", "value", key);
	}

	public static string SettingDevLoad(string key){
		return OwlDataAssetManager.Instance.GetDataById("db_dev_setting", "value", key);
	}

	public static string GetUnidyAdsDB(string key){
		return OwlDataAssetManager.Instance.FindData("db_unityads", "key", key)[0]["value"];
	}

	//	========================================	account of this device
	public static bool CheckUUID(){
		return !string.IsNullOrEmpty(Load.LoadString(new SimpleAES().Encrypt("KEY-UUID")));
	}

	public static void SaveUUID(string uuid, string userkey, string svkey){
		SimpleAES aes = new SimpleAES();
		Save.SaveString(aes.Encrypt("KEY-UUID"), aes.Encrypt(uuid));
		Save.SaveString(aes.Encrypt("KEY-UserKey"), aes.Encrypt(userkey));
		Save.SaveString(aes.Encrypt("KEY-SvKey"), aes.Encrypt(svkey));
	}

	public static void LoadUUID(){
		SimpleAES aes = new SimpleAES();
		Memory.Instance.uuid = aes.Decrypt(Load.LoadString(aes.Encrypt("KEY-UUID")));
		Memory.Instance.userkey = aes.Decrypt(Load.LoadString(aes.Encrypt("KEY-UserKey")));
		Memory.Instance.svkey = aes.Decrypt(Load.LoadString(aes.Encrypt("KEY-SvKey")));
	}

	//	========================================	currencies
	public static int[] LoadUserData(){
		string[] values = Memory.Instance.LoadUserData.Split(',');
		int[] data = new int[values.Length];
		for(int i = 0; i < values.Length; i++){
			data[i] = values[i].ToInt();
		}
		return data;
	}

	public static void SaveUserData(int[] data){
		string[] values = new string[data.Length];
		for(int i = 0; i < data.Length; i++){
			values[i] = data[i].ToString();
		}
		Memory.Instance.LoadUserData = string.Join(",", values);
	}

	// rewards add (true); after a purchase the server's balance replaces it (false)
	public static void ChangeUserData(int kind, int value, bool addingStatpoint = true){
		int[] data = LoadUserData();
		data[kind] = addingStatpoint ? data[kind] + value : value;
		SaveUserData(data);
	}

	//	========================================	inventory
	public static int GetItemHaveCount(int item_id){
		return Memory.Instance.LoadShopItem.Get(item_id);
	}

	public static void ChangeItemCount(int item_id, bool add, int count){
		Memory.Instance.LoadShopItem.Inc(item_id, add ? count : -count);
	}

	public static void SetInventory(int item_id, int item_count){
		Memory.Instance.LoadShopItem.Inc(item_id, item_count - GetItemHaveCount(item_id));
	}

	public static string GetItemKey(int item_id){
		return Memory.Instance.LoadShopItem.GetTableKey(item_id).ToString();
	}

	//	========================================	bought seeds and skins
	public static string[] LoadSeedShopData(){
		return Memory.Instance.LoadIllustData.Split(',');
	}

	public static void SaveSeedShopData(int id){
		string[] flags = LoadSeedShopData();
		flags[id] = "1";
		Memory.Instance.LoadIllustData = string.Join(",", flags);
	}

	// an illust is had once its check_tamhurm exploration is done (as CollectionBook_Illust shows it)
	public static int GetIllustHaveCount(){
		int count = 0;
		foreach(Dictionary<string, string> illust in OwlDataAssetManager.Instance.FindData("db_illust_list_v2", "show", "1").Values){
			if(LoadTamhumData(illust["check_tamhurm"].ToInt()) > 0) count++;
		}
		return count;
	}

	public static int GetFullIllustCount(){
		return OwlDataAssetManager.Instance.FindData("db_illust_list_v2", "show", "1").Count;
	}

	// had seeds, one row a group: bought ones and those of a group with a collected mandrake. The town (House_Panel, true) and its
	// edit list (false, opened once the town's list counts 20) both want these; what the flag told apart is not known.
	public static List<Dictionary<string, string>> CreateHaveSeedList(bool flag){
		List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
		string[] bought = LoadSeedShopData();
		foreach(string item_id in OwlDataAssetManager.Instance.GetStringDataAll("db_seed_list", "item_id")){
			if(item_id != "0" && !list.Exists(seed => seed["item_id"] == item_id) && (bought[item_id.ToInt()] != "0" || HaveMandCount(item_id) > 0)){
				list.Add(OwlDataAssetManager.Instance.FindData("db_seed_list", "item_id", item_id)[0]);
			}
		}
		return list;
	}

	//	========================================	mandrake books (0 normal, 1 rare, 2 mix)
	static DataSlotList Book(int mand_type){
		if(mand_type == 0) return Memory.Instance.LoadBookDataNormal;
		if(mand_type == 1) return Memory.Instance.LoadBookDataRare;
		return DataSlotList.Parse(Memory.Instance.LoadMandrake3);
	}

	// the DataSlotList text with id's count raised by count
	static string IncSlot(string serialized, int id, int count){
		DataSlotList slots = DataSlotList.Parse(serialized);
		List<string> entries = new List<string>(serialized.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
		entries.RemoveAll(entry => entry.Split(':')[0] == id.ToString());
		entries.Add(string.Format("{0}:{1}:{2}", id, slots.Get(id) + count, slots.GetTableKey(id)));
		return string.Join(",", entries.ToArray());
	}

	// a copy of the row plus "mandType"
	public static Dictionary<string, string> GetMandrakeData(string mand_type, string mand_id){
		Dictionary<string, string> row = OwlDataAssetManager.Instance.FindData(MandTables[mand_type.ToInt()], "id", mand_id)[0];
		row.Add("mandType", mand_type);
		return row;
	}

	public static int GetMandCount(int mand_type, int mand_id){
		return Book(mand_type).Get(mand_id);
	}

	public static void SaveMandrakeCount(int mand_type, int mand_id, int count){
		if(mand_type == 2) SaveMandrake3(mand_id, count);
		else Book(mand_type).Inc(mand_id, count);
	}

	public static void SaveMandrake3(int mix_id, int count){
		Memory.Instance.LoadMandrake3 = IncSlot(Memory.Instance.LoadMandrake3, mix_id, count);
	}

	public static string GetMandrakeTableKey(int mand_type, int mand_id){
		return Book(mand_type).GetTableKey(mand_id).ToString();
	}

	// mastered once master_count are collected (Garden_Harvest compares the same value)
	public static bool GetMandMasterCheck(int normal_mand_id){
		return GetMandCount(0, normal_mand_id) >= OwlDataAssetManager.Instance.GetDataById("db_mand_list_normal", "master_count", normal_mand_id.ToString()).ToInt();
	}

	// mandrakes in the book (get 1); with have only the collected ones
	static int CountMand(int mand_type, bool have){
		int count = 0;
		foreach(Dictionary<string, string> mand in OwlDataAssetManager.Instance.FindData(MandTables[mand_type], "get", "1").Values){
			if(!have || GetMandCount(mand_type, mand["id"].ToInt()) > 0) count++;
		}
		return count;
	}

	public static int GetAllMandrakeCount(){
		return CountMand(0, true) + CountMand(1, true) + CountMand(2, true);
	}

	public static int GetAllMandrakeTotalCount(){
		return CountMand(0, false) + CountMand(1, false) + CountMand(2, false);
	}

	public static int GetMixMandrakeHaveCount(){
		return CountMand(2, true);
	}

	public static int GetMixMandrakeTotalCount(){
		return CountMand(2, false);
	}

	// what a seed (item_id = group) yields: the group's normal, then rare mandrakes, rows with "type" and "id"
	public static Dictionary<int, Dictionary<string, string>> MandrakeListCreate(string seed_item_id){
		Dictionary<int, Dictionary<string, string>> list = new Dictionary<int, Dictionary<string, string>>();
		foreach(string kind in new string[] { "normal", "rare" }){
			foreach(Dictionary<string, string> mand in GetMandGroupList(seed_item_id, kind).Values){
				mand.Add("type", mand["m_type"]);
				list.Add(list.Count, mand);
			}
		}
		return list;
	}

	// the group's mandrakes (get 1) of db_mand_list_{kind}, plus "m_type"
	public static Dictionary<int, Dictionary<string, string>> GetMandGroupList(string group, string kind){
		Dictionary<int, Dictionary<string, string>> list = new Dictionary<int, Dictionary<string, string>>();
		string table = "db_mand_list_" + kind;
		foreach(Dictionary<string, string> mand in OwlDataAssetManager.Instance.FindData(table, "group", group).Values){
			if(mand["get"] == "1"){
				mand.Add("m_type", System.Array.IndexOf(MandTables, table).ToString());
				list.Add(list.Count, mand);
			}
		}
		return list;
	}

	static int HaveMandCount(string seed_item_id){
		int count = 0;
		foreach(Dictionary<string, string> mand in MandrakeListCreate(seed_item_id).Values){
			if(GetMandCount(mand["type"].ToInt(), mand["id"].ToInt()) > 0) count++;
		}
		return count;
	}

	public static string LoadMandrakeSpriteName(int mand_type, int mand_id){
		return OwlDataAssetManager.Instance.GetDataById(MandTables[mand_type], "sprite", mand_id.ToString());
	}

	// the avatar's normal mandrake; for a rare one its parent_id
	public static string GetNormalMandIDfromAvata(string avata_id){
		Dictionary<string, string> avata = OwlDataAssetManager.Instance.FindData("db_avata_icon_list", "id", avata_id)[0];
		if(avata["m_type"] == "1") return OwlDataAssetManager.Instance.GetDataById("db_mand_list_rare", "parent_id", avata["m_id"]);
		return avata["m_id"];
	}

	// house sprite house_{house}_{level}: 2 once every mandrake of the seed is collected (the seed info's "complete"), else 1
	public static string GetHouseLevel(string item_id){
		return HaveMandCount(item_id) == MandrakeListCreate(item_id).Count ? "2" : "1";
	}

	//	========================================	explorations, stories
	public static int LoadTamhumData(int tamhum_id){
		return DataSlotList.Parse(Memory.Instance.LoadTamhumData).Get(tamhum_id);
	}

	public static void SaveTamhumData(int tamhum_id){
		Memory.Instance.LoadTamhumData = IncSlot(Memory.Instance.LoadTamhumData, tamhum_id, 1);
	}

	// can it be started now: the mandrake and explorations it needs (check_*, "-" = none, as Tamhum_Slot lists them), and not a finished one-shot (limit 0)
	public static bool CheckJoGun(Dictionary<string, string> tamhum_row){
		if(tamhum_row["limit"] == "0" && LoadTamhumData(tamhum_row["id"].ToInt()) > 0) return false;
		if(tamhum_row["check_mand_type"] != "-" && tamhum_row["check_mand_id"] != "-"
		   && GetMandCount(tamhum_row["check_mand_type"].ToInt(), tamhum_row["check_mand_id"].ToInt()) <= 0) return false;
		for(int i = 1; i <= 3; i++){
			string check = tamhum_row["check_tam_" + i];
			if(check != "-" && LoadTamhumData(check.ToInt()) <= 0) return false;
		}
		return true;
	}

	// minutes the player's avatar takes off an exploration: db_avata_icon_list reduce_time
	public static int GetMyAvataTime(){
		return OwlDataAssetManager.Instance.GetDataById("db_avata_icon_list", "reduce_time", Memory.Instance.user_avataid).ToInt();
	}

	public static int GetStoryCount(){
		int count = 0;
		foreach(string check in OwlDataAssetManager.Instance.GetStringDataAll("db_story_list", "check_tamhurm")){
			if(LoadTamhumData(check.ToInt()) > 0) count++;
		}
		return count;
	}

	public static int GetFullStoryCount(){
		return OwlDataAssetManager.Instance.GetDBDataCount("db_story_list");
	}

	// treasure hunt: five different normal/rare mandrakes, then a mix
	public static List<Dictionary<string, string>> TreasureMandrakeList(){
		List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
		while(list.Count < 6){
			int mand_type = list.Count < 5 ? Random.Range(0, 2) : 2;
			Dictionary<int, Dictionary<string, string>> rows = OwlDataAssetManager.Instance.FindData(MandTables[mand_type], "get", "1");
			Dictionary<string, string> mand = GetMandrakeData(mand_type.ToString(), rows[Random.Range(0, rows.Count)]["id"]);
			if(list.Exists(m => m["mandType"] == mand["mandType"] && m["id"] == mand["id"])) continue;
			mand.Add("is_complete", "False");		// as the title's rows from the server (slot_idx from 1)
			mand.Add("slot_idx", (list.Count + 1).ToString());
			list.Add(mand);
		}
		return list;
	}

	//	========================================	cooltimes
	public static string[] LoadCoolTime(int cooltime_id){
		string cooltime = Memory.Instance.LoadCoolTime[cooltime_id];
		return cooltime == null ? null : cooltime.Split('|');
	}

	// from the server's rest and total seconds: end = now + rest, start = end - total; timed when total > 0
	public static void SaveCoolTimeFromServer(int cooltime_id, string rest_seconds, string total_seconds, string item_id){
		System.DateTime end = System.DateTime.Now.AddSeconds(rest_seconds.ToDouble());
		Memory.Instance.LoadCoolTime[cooltime_id] = string.Join("|", new string[] {
			cooltime_id.ToString(), end.AddSeconds(-total_seconds.ToDouble()).ToString(), end.ToString(),
			(item_id.ToInt() % 1000).ToString(), total_seconds.ToDouble() > 0 ? "1" : "0", item_id });
	}

	public static void SaveCoolTimeIdFromServer(int cooltime_id, string item_id){
		string[] cooltime = LoadCoolTime(cooltime_id);
		cooltime[3] = (item_id.ToInt() % 1000).ToString();
		cooltime[5] = item_id;
		Memory.Instance.LoadCoolTime[cooltime_id] = string.Join("|", cooltime);
	}

	// the cooltime was cut short: it ends now
	public static void SetCoolTime(int cooltime_id, string item_id){
		SaveCoolTimeFromServer(cooltime_id, "0", "0", item_id);
	}

	// the garden item was used: it regenerates regen_time minutes from now (the next_sprinkler_time sent)
	public static void ResetCoolTime(int cooltime_id, int item_id){
		string regen = (OwlDataAssetManager.Instance.GetDataById("db_garden_items", "regen_time", item_id.ToString()).ToInt() * 60).ToString();
		SaveCoolTimeFromServer(cooltime_id, regen, regen, item_id.ToString());
	}

	//	========================================	flowers
	public static string[] LoadFlowerTime(string flower_id){
		string flower = Memory.Instance.LoadFlowerData[flower_id.ToInt()];
		return flower == null ? null : flower.Split('|');
	}

	// blooms endtime_scalar seconds after plant_time
	public static void ChangeFlowerTime(string pod_key, string pod_id, string plant_time, int endtime_scalar, int mandrake_id, int rare, int seed_type, string endtime_scalar_origin){
		SaveFlowerTime(pod_key, pod_id, System.DateTime.Parse(plant_time).AddSeconds(endtime_scalar).ToString(), mandrake_id, rare, seed_type, endtime_scalar_origin);
	}

	public static void SaveFlowerTime(string pod_key, string pod_id, string bloom_time, int mandrake_id, int rare, int seed_type, string endtime){
		Memory.Instance.LoadFlowerData[pod_id.ToInt()] = string.Join("|", new string[] {
			pod_key, pod_id, bloom_time, mandrake_id.ToString(), rare.ToString(), seed_type.ToString(), endtime });
	}

	//	========================================	skin slots (db_item_skins condition, value)
	// 0 none, 1 normal mandrake value collected, 2 at least value illusts, 3 exploration value done, 5 bought (BuyIllust illust_id = value)
	public static bool CheckSlotUnLock(string condition, string value){
		switch(condition){
		case "0": return true;
		case "1": return GetMandCount(0, value.ToInt()) > 0;
		case "2": return GetIllustHaveCount() >= value.ToInt();
		case "3": return LoadTamhumData(value.ToInt()) > 0;
		case "5": return LoadSeedShopData()[value.ToInt()] != "0";
		}
		return false;
	}

	public static string SlotUnlockConditionString(string condition, string value){
		switch(condition){
		case "1":
			Dictionary<string, string> mand = GetMandrakeData("0", value);
			return string.Format(TextLoad(227), mand["character_title"], mand["character_name"], mand["no"]);
		case "2": return string.Format(TextLoad(275), value);
		case "3": return string.Format(TextLoad(228), 1);
		}
		return TextLoad((int)Txt.common_desert_lock_text);
	}

	//	========================================	ui helpers
	// the same badges as Shop_PotList_Main
	public static string Hot_icon_name(string state){
		switch(state){
		case "update": case "new": case "best": case "hot": case "event": case "sale":
			return "UI_shop_" + state;
		case "live":
			return "UI_shop_liveup";
		}
		return "-";
	}

	public static string GetIconFromPriceType(string price_type){
		return string.Format("icon_price_{0}", price_type);
	}

	public static Color SetColor(int r, int g, int b){
		return new Color(r / 255f, g / 255f, b / 255f);
	}

	// passwords: ASCII letters, digits and the allowed specials only
	public static bool IsEnableString(string s, string allowedSpecialChars){
		foreach(char c in s){
			if(!(c < 128 && char.IsLetterOrDigit(c)) && allowedSpecialChars.IndexOf(c) < 0) return false;
		}
		return true;
	}

	// unread help entries (HELPCHECKED[id - 1])
	public static int GetHelpCount(){
		bool[] checked_data = Load.LoadBoolArray("HELPCHECKED");
		int count = 0;
		foreach(Dictionary<string, string> help in OwlDataAssetManager.Instance.FindData("db_help", "show", "1").Values){
			if(!checked_data[help["id"].ToInt() - 1]) count++;
		}
		return count;
	}

	public static int StringArrayCount(string[] arr){
		int count = 0;
		foreach(string s in arr){
			if(!string.IsNullOrEmpty(s)) count++;
		}
		return count;
	}
}
