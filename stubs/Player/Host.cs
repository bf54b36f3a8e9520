// Stand-in for the Unity player (the host): does Unity's part and no more. It builds each scene from a compact table
// (the root objects the game finds by name, their components, prefab names, inspector arrays and values), runs frames
// on the simulated clock and reads typed commands, one a line, from standard input:
//   click <object> <method> [arg] | type <object> <text> | wait <seconds> | show | quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GameServerStub;
using UnityEngine;
using UnityStub;

public static class Host
{
	public const float FrameTime = 1f / 30;
	const int MaxFrames = 3000, QuietFrames = 3;		// cap of frames run to settle one command (100 simulated seconds)
	public static string Scene;		// the scene built last
	static TextWriter output = Console.Out;

	// Prefab placeholders named as the clones the code looks for, where the field name is not the prefab's name.
	static readonly Dictionary<string, string> prefabNames = new Dictionary<string, string> {
		{ "obj_FriendPanel", "Friend_List" }, { "obj_FriendFindPanel", "Friend_Find" }, { "obj_FriendRequestPanel", "Friend_Request" },
		{ "obj_HouseMain", "House_Panel" }, { "obj_HousePanelMix", "House_Panel_Mix" }, { "obj_HouseInfo", "House_Info" },
		{ "obj_GameHelp", "Menu_Help" }, { "obj_CollectionReward", "CollectionReward_Panel" },
		{ "panel_selectfriend", "Select_Friend" }, { "panel_notification", "Notification_Win" },
	};

	// What the absent prefabs give their clones: the components whose handlers the clicks reach, inspector values.
	static readonly Dictionary<string, Action<GameObject>> prefabSetup = new Dictionary<string, Action<GameObject>> {
		{ "nicknamePanel", o => o.AddComponent<titl_nickname>() },
		{ "CreateSyderexAccount", o => o.AddComponent<Account_CreateAccount>().New_Start = true },
		{ "DailyRewardPanel", o => o.AddComponent<daily_reward_main>().grid.transform.GetChild(DailyRewardDays - 1) },
		{ "Menu_Panel", o => { Menu_Panel menu = o.AddComponent<Menu_Panel>(); Nest(menu.label_mail_count, "mail_badge"); Nest(menu.label_help_count, "help_badge"); } },
		{ "inputwin", o => Nest(o.AddComponent<System_InputWindow>().Label_Btn, "Button") },
		{ "Menu_Help", o => o.AddComponent<Menu_Help>().Obj_List_Grid.transform.GetChild(HelpSlots - 1) },
		{ "StaffInfo", o => o.AddComponent<Menu_Staff>() },
		{ "Shop_PotList", o => o.AddComponent<Shop_PotList_Main>().Object_Detail_view.GetComponent<Shop_PotList_Detail>().Parent_panel = o },
		{ "Garden_PotInfo", o => {
			o.AddComponent<Garden_Pot_rare>().Object_Button_Group = new[] { Part(o, "Button_Rare"), Part(o, "Button_Rare_Off") };
			o.AddComponent<Garden_Pot_change>();
		} },
		{ "Garden_ItemInfo", o => o.AddComponent<Garden_item_skin>().m_grid.transform.GetChild(SkinSlots - 1) },
		{ "Garden_Pot_List", o => o.AddComponent<Garden_Pot_List>().m_grid.transform.GetChild(SkinSlots - 1) },
		{ "Tamhum_Main", o => {
			o.AddComponent<Tamhum_Main>().area_list.transform.GetChild(ListSlots - 1);
			o.AddComponent<Tamhum_goguma>();
		} },
		{ "Tamhum_Gogo", o => {
			Tamhum_Gogo gogo = o.AddComponent<Tamhum_Gogo>();
			gogo.CharaList = Enumerable.Range(1, 5).Select(i => Part(o, "Chara" + i)).ToArray();
			gogo.CharaFocus = Enumerable.Range(1, 5).Select(i => Part(o, "Focus" + i)).ToArray();
			gogo.FriendInfo_RequestButton.AddComponent<Tamhum_FriendYoChung>().main_panel = gogo;
		} },
		{ "Select_Friend", o => o.AddComponent<System_SelectFriend>().Object_Friend_Grid.transform.GetChild(ListSlots - 1) },
		{ "Tamhum_Goguma", o => o.AddComponent<Tamhum_goguma_main>().MandrakeGrid.transform.GetChild(TreasureSlots - 1) },
		{ "Tamhum_Goguma_result", o => {
			Tamhum_goguma_result result = o.AddComponent<Tamhum_goguma_result>();
			result.TileGroup.transform.GetChild(TreasureTiles - 1);
			result.ObjectGroup.transform.GetChild(TreasureBoxes - 1);
			result.ResultGrid.transform.GetChild(TreasureBoxes - 1);
		} },
		{ "Combine_Panel", o => o.AddComponent<combine_list>().ListController.ItemPrefab.transform.GetChild(ListSlots - 1) },
		{ "Combine_Info", o => o.AddComponent<combine_info>().Slot_Mate = Enumerable.Range(1, 3).Select(i => Part(o, "mate" + i)).ToArray() },
		{ "Combine_Inven", o => o.AddComponent<combine_inven>().Object_Grid.transform.GetChild(ListSlots - 1) },
		{ "Friend_List", o => {
			Transform grid = o.AddComponent<Friend_GetList>().Object_Friend_Grid.transform;
			grid.FindChild("0_user").gameObject.AddComponent<Friend_Slot>();		// the player's own row, first
			grid.GetChild(ListSlots);
		} },
		{ "Friend_Find", o => o.AddComponent<Friend_Find>().ListGrid.transform.GetChild(PageRows - 1) },
		{ "Friend_Request", o => o.AddComponent<Friend_Request>().ListGrid.transform.GetChild(PageRows - 1) },
		{ "FriendEditPanel", o => o.AddComponent<Syderex.Misc.BannedWordFilter>().ReferenceFilename = "ngwordlist" },
		{ "FriendInvitePanel", o => o.AddComponent<Friend_Invite>().Item = Enumerable.Range(1, InviteRewards).Select(i => Part(o, "Item" + i)).ToArray() },
		{ "MailPanel", o => o.AddComponent<mail_main>().listObj.transform.GetChild(PageRows - 1) },
		{ "CollectionBoolIllust", o => o.AddComponent<CollectionBook_Illust>().ListController.ItemPrefab.transform.GetChild(PageRows) },
		{ "Shop_Store", o => o.AddComponent<Shop_Store_Main>().ItemListGrid.transform.GetChild(PageRows - 1) },
		{ "House_Panel", o => {
			House_Panel town = o.AddComponent<House_Panel>();
			town.obj_build.transform.GetChild(Houses - 1);
			town.obj_build.transform.FindChild("EditMenu");		// after the houses
			town.obj_chara.transform.GetChild(Houses - 1);
		} },
		{ "House_Info", o => {
			House_Info info = o.AddComponent<House_Info>();
			info.Object_Mand_Grid.transform.GetChild(PageRows);
			info.Object_Illust_Grid.transform.GetChild(PageRows - 1);
			info.Object_Story_Grid.transform.GetChild(PageRows - 1);
			foreach (UIGrid grid in new[] { info.Object_Mand_Grid, info.Object_Illust_Grid, info.Object_Story_Grid })
				foreach (Transform icon in grid.transform) icon.gameObject.AddComponent<CollectionBook_Icon>().return_object = null;	// they open the book's detail
		} },
		{ "House_Panel_Mix", o => {
			House_Panel_Mix mix = o.AddComponent<House_Panel_Mix>();
			mix.obj_map.transform.GetChild(PageRows - 1);
			mix.obj_chara.transform.GetChild(PageRows - 1);
		} },
		{ "House_EditPanel", o => {
			House_EditPanel edit = o.AddComponent<House_EditPanel>();
			edit.ListController.ItemParent = edit.SeedListGrid;
			edit.GridSetHouse.transform.GetChild(Houses - 1);
		} },
		{ "GardenBG_List", o => {
			GardenBG_List list = o.AddComponent<GardenBG_List>();
			list.m_grid_bg.transform.GetChild(SkinSlots - 1);
			list.m_grid_table.transform.GetChild(SkinSlots - 1);
		} },
	};

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	// a part of the absent prefab that an inspector array names: a blank placeholder like those of its fields
	static GameObject Part(GameObject prefab, string name)
	{
		return prefab.transform.FindChild(name).gameObject;
	}

	// a label inside the badge or button that the game shows and hides by the label's parent
	static void Nest(Component label, string parent)
	{
		label.transform.parent = Child(label.transform.parent.gameObject, parent).transform;
	}

	// ---- the scene table ----

	static void Build(string scene)
	{
		Scene = scene;
		Engine.BeginScene();
		if (scene != "0_logo") {
			Obj("mainControl", typeof(Main_Control));
			System_Sound sound = Obj("soundControl", typeof(System_Sound)).GetComponent<System_Sound>();
			sound.SE = Clips(sound.SE.Length);		// the inspector's clips
			sound.BGM = Clips(sound.BGM.Length);
		}
		switch (scene) {
		case "0_logo":
			Obj("Logo", typeof(Logo_Scene));
			GameObject keep = Obj("UnDisposableObjectsManager", typeof(UnDisposableObjectsManager));
			Obj("HttpRequesterManager", typeof(HttpRequester_ForStructure), typeof(HttpRequesterManager)).transform.parent = keep.transform;
			Obj("EventManager", typeof(EventManager)).transform.parent = keep.transform;
			break;
		case "1_update":
			Obj("IgaworksUnityPluginAOS", typeof(IgaworksUnityAOS.IgaworksUnityPluginAOS));
			Update_GameStart update = Obj("Update", typeof(Update_GameStart), typeof(VersionChecker), typeof(AssetBundleLoader)).GetComponent<Update_GameStart>();
			update.voice_story_01_01 = Clips(StoryVoices);
			break;
		case "2_title":
			Obj("TitlePanel", typeof(title_main), typeof(title_gamestart), typeof(PlayMakerFSM), typeof(HttpRequester), typeof(WebImageDownLoader));
			Obj("GameStart_User", typeof(PlayMakerFSM));
			break;
		case "3_tutorial":
			Obj("effectControl", typeof(effectControl));
			Obj("Tutorial", typeof(Tutorial_Scene), typeof(AssetBundleLoader), typeof(HttpRequester));
			break;
		case "4_main":
			Obj("sceneControl", typeof(sceneControl), typeof(assetbundleControl), typeof(HttpRequester), typeof(ModuleIAP), typeof(AssetBundleLoader));
			Obj("effectControl", typeof(effectControl));
			Obj("main_top", typeof(Menu_Top));
			GameObject tabs = Obj("main_bottom", typeof(Menu_Bottom));
			for (int tab = 0; tab <= 4; tab++) Obj("menu" + tab, typeof(UIToggle)).transform.parent = tabs.transform;
			Obj("main_tip", typeof(tip_script), typeof(SysFontText), typeof(PlayMakerFSM)).GetComponent<tip_script>().Tip_Type = "2";
			Obj("Main Camera", typeof(Camera), typeof(PlayMakerFSM)).tag = "MainCamera";
			Obj("Garden_MainBg", typeof(Garden_Background));
			Obj("Sprite2", typeof(tk2dTiledSprite)).transform.parent = GameObject.Find("Garden_MainBg").transform;
			Obj("Garden_Dorongi", typeof(Garden_Dorong), typeof(PlayMakerFSM));
			Obj("Garden_Tamhum_Time", typeof(main_tamhum_check), typeof(PlayMakerFSM));
			Obj("0_Sprinkler", typeof(Garden_item_sprinker), typeof(tk2dSprite), typeof(PlayMakerFSM));
			Obj("GardenBG_EditBtn", typeof(GardenBG_EditBtn));
			Obj("Ladybug_Small", typeof(Garden_Ladybug), typeof(PlayMakerFSM));
			Obj("Ladybug_Big", typeof(Garden_Ladybug), typeof(PlayMakerFSM)).GetComponent<Garden_Ladybug>().BugType = 1;
			Garden_Pot_panel panel = Obj("Garden_Pot", typeof(Garden_Pot_panel), typeof(UIDraggablePanel)).GetComponent<Garden_Pot_panel>();
			for (int pot = 1; pot <= 5; pot++) {
				GameObject potObj = panel.Pot_System_List[pot - 1] = Obj("Pot" + pot, typeof(Garden_Pot), typeof(Garden_Harvest_All), typeof(PlayMakerFSM), typeof(tk2dSprite));
				potObj.tag = "Pot";
				potObj.GetComponent<Garden_Pot>().Pot_id = pot;
				for (int i = 1; i <= 4; i++) {
					GameObject flower = Obj("Flower" + i, typeof(Garden_Flower), typeof(Garden_Harvest), typeof(PlayMakerFSM), typeof(tk2dSprite));
					flower.transform.parent = potObj.transform;
					flower.GetComponent<Garden_Flower>().Flower_id = (pot - 1) * 4 + i;
					flower.GetComponent<Garden_Flower>().Flower_index = i - 1;
				}
				Obj("Harvest", typeof(tk2dSprite)).transform.parent = potObj.transform;
				GameObject buy = panel.Pot_System_List_Buy[pot - 1] = Obj(string.Format("Pot{0}_buy", pot));
				Obj("PotBuy_Text", typeof(SysFontText)).transform.parent = buy.transform;
			}
			break;
		}
		Engine.EndScene();
	}

	// the day slots of the daily reward panel's grid
	const int DailyRewardDays = 7;

	// the rows of a list window (areas, friends to take along); the treasure hunt's six mandrakes, its tiles and boxes
	const int ListSlots = 10, TreasureSlots = 6, TreasureTiles = 40, TreasureBoxes = 20;
	// the rows of a page of users, the invitation rewards (db_friend_invite)
	const int PageRows = 5, InviteRewards = 10;
	// the town's houses (one a seed group shown)
	const int Houses = 20;

	// the slots of a skin list
	const int SkinSlots = 4;

	// the entries of the help window's list
	const int HelpSlots = 5;

	// story 1's rows in db_story_detail (the clips of Update_GameStart.voice_story_01_01)
	const int StoryVoices = 3;

	static AudioClip[] Clips(int count)
	{
		return Enumerable.Range(0, count).Select(i => new AudioClip()).ToArray();
	}

	static GameObject Obj(string name, params Type[] components)
	{
		GameObject obj = new GameObject(name);
		foreach (Type component in components) obj.AddComponent(component);
		return obj;
	}

	// ---- running ----

	// Sets up the engine for a device whose data lives in persistentDataPath and loads the first scene.
	public static void Start(string persistentDataPath, Action<string> log)
	{
		Directory.CreateDirectory(persistentDataPath);
		Engine.PersistentDataPath = persistentDataPath;
		Engine.Log = log;
		Engine.LoadScene = Build;
		// the window FSMs (prefab data) destroy their window once closed
		Engine.FsmEvent = (fsm, name) => { if (name == "close_win" && fsm.name.EndsWith("(Clone)")) UnityEngine.Object.Destroy(fsm.gameObject); };
		foreach (KeyValuePair<string, string> name in prefabNames) Engine.PrefabNames[name.Key] = name.Value;
		foreach (KeyValuePair<string, Action<GameObject>> setup in prefabSetup) Engine.PrefabSetup[setup.Key] = setup.Value;
		Build("0_logo");
		Settle();
	}

	// Runs frames until nothing is pending (HTTP, coroutines, scene loads) for a few frames in a row, so that an Update
	// polling what a coroutine finished gets its frame too.
	public static void Settle()
	{
		// The Unity player runs frames without pause. Here frames run only until a command
		// settles, at most 3000 frames of 1/30 s each, so nothing moves between commands.
		for (int i = 0, quiet = 0; i < MaxFrames && quiet < QuietFrames && !Engine.QuitRequested; i++) {
			Engine.Frame(FrameTime);
			bool busy = Engine.Busy;
			quiet = busy ? 0 : quiet + 1;
			if (busy) Thread.Sleep(1);	// lets a request in flight answer before the clock runs on
		}
	}

	public static void Wait(float seconds)
	{
		// Each frame counts a fixed 1/30 s of simulated time, whatever the wall clock does. In the
		// Unity player, frame time follows real time instead. A wait of 1 second runs about 30
		// frames, then settles.
		for (float t = 0; t < seconds && !Engine.QuitRequested; t += FrameTime) Engine.Frame(FrameTime);
		Settle();
	}

	// What an NGUI button message or an FSM action sends: the method by name on the object found by name.
	public static void Click(string name, string method, string arg = null)
	{
		GameObject obj = Find(name) ?? throw new ArgumentException("no active object " + name);
		ParameterInfo parameter = Components(obj).SelectMany(c => c.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			.Where(m => m.Name == method && m.GetParameters().Length == 1).Select(m => m.GetParameters()[0]).FirstOrDefault();	// overloads: the one-argument one
		if (arg == null) obj.SendMessage(method);
		else if (parameter != null && parameter.ParameterType == typeof(GameObject))	// a button of the window, or of a placeholder's absent prefab
			obj.SendMessage(method, Find(arg, obj) ?? Find(arg) ?? obj.transform.FindChild(arg)?.gameObject ?? throw new ArgumentException("no active object " + arg));
		else obj.SendMessage(method, parameter == null ? arg : Convert.ChangeType(arg, parameter.ParameterType));
		Settle();
	}

	public static void TypeText(string name, string text)
	{
		GameObject obj = Find(name) ?? throw new ArgumentException("no active object " + name);
		UIToggle toggle = Components(obj).OfType<UIToggle>().FirstOrDefault();	// a checkbox: "on" or "off"
		UISlider slider = Components(obj).OfType<UISlider>().FirstOrDefault();	// a slider: its value, 0 to 1
		if (toggle != null) toggle.value = text == "on";
		else if (slider != null) slider.value = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
		else obj.GetComponent<UIInput>().value = text;
		Settle();
	}

	// The active object of that name (clones included), depth first, under root or in the whole scene; a path
	// "a/b/c" names b under a and c under b; "a[n]" the n-th such object (from 0), where list items share a name.
	public static GameObject Find(string name, GameObject root = null)
	{
		int slash = name.IndexOf('/');
		if (slash > 0) {
			GameObject parent = Find(name.Substring(0, slash), root);
			return parent == null ? null : Find(name.Substring(slash + 1), parent);
		}
		// The "[n]" index belongs to this host only. Unity's GameObject.Find also takes "a/b"
		// paths and sees only active objects, but it has no index.
		int bracket = name.EndsWith("]") ? name.LastIndexOf('[') : -1;
		int index = bracket > 0 && int.TryParse(name.Substring(bracket + 1, name.Length - bracket - 2), out index) ? index : 0;
		return Matches(bracket > 0 ? name.Substring(0, bracket) : name, root).Skip(index).FirstOrDefault();
	}

	static IEnumerable<GameObject> Matches(string name, GameObject root)
	{
		foreach (GameObject obj in root == null ? Engine.Roots : Children(root)) {
			if (!obj.activeSelf) continue;
			if (obj.name == name) yield return obj;
			foreach (GameObject found in Matches(name, obj)) yield return found;
		}
	}

	static IEnumerable<GameObject> Children(GameObject obj)
	{
		for (int i = 0; i < obj.transform.childCount; i++) yield return obj.transform.GetChild(i).gameObject;
	}

	// The active objects with their game components, texts, inputs, toggles, slider values, sprites and last FSM event, indented by hierarchy
	// (blank objects without shown children are left out, and so are those the game hides by scaling them to nothing).
	public static void Show()
	{
		List<string> blocks = new List<string>();
		foreach (GameObject root in Engine.Roots) {
			List<string> lines = new List<string>();
			Show(root, "", lines);
			if (lines.Count > 0) blocks.Add(string.Join("\n", lines));
		}
		foreach (IGrouping<string, string> same in blocks.GroupBy(b => b)) {	// alike roots (pooled clones) once, with their count
			string[] lines = same.Key.Split('\n');
			if (same.Count() > 1) lines[0] += " ×" + same.Count();
			foreach (string line in lines) output.WriteLine(line);
		}
	}

	static void Show(GameObject obj, string indent, List<string> lines)
	{
		if (!obj.activeSelf || obj.transform.localScale.x == 0 || obj.transform.localScale.y == 0) return;
		List<string> parts = new List<string>();
		foreach (Component c in Components(obj)) {
			if (c is SysFontText) parts.Add(Quote(((SysFontText)c).Text));
			else if (c is UILabel) parts.Add(Quote(((UILabel)c).text));
			else if (c is tk2dTextMesh) parts.Add(Quote(((tk2dTextMesh)c).text));
			else if (c is UIInput) parts.Add("input " + Quote(((UIInput)c).value));
			else if (c is UIToggle) parts.Add("toggle " + (((UIToggle)c).value ? "on" : "off"));
			else if (c is UIProgressBar) parts.Add("value " + ((UIProgressBar)c).value.ToString(System.Globalization.CultureInfo.InvariantCulture));
			else if (c is UISprite && ((UISprite)c).spriteName != "") parts.Add("sprite " + ((UISprite)c).spriteName);
			else if (c is tk2dBaseSprite && ((tk2dBaseSprite)c).spriteName != "") parts.Add("sprite " + ((tk2dBaseSprite)c).spriteName);
			else if (c is PlayMakerFSM && ((PlayMakerFSM)c).Fsm.LastEvent != null) parts.Add("fsm " + ((PlayMakerFSM)c).Fsm.LastEvent);
			else if (c.GetType().Assembly.GetName().Name == "Assembly-CSharp") parts.Add("<" + c.GetType().Name + ">");
		}
		int at = lines.Count;
		foreach (GameObject child in Children(obj)) Show(child, indent + "  ", lines);
		if (parts.Count > 0 || lines.Count > at || obj.name.EndsWith("(Clone)")) lines.Insert(at, indent + obj.name + (parts.Count > 0 ? " " + string.Join(" ", parts) : ""));
	}

	// the object's components, without the lenient lookup that would add the asked one to a placeholder
	static IEnumerable<Component> Components(GameObject obj)
	{
		return ((List<Component>)typeof(GameObject).GetField("comps", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj)).ToArray();
	}

	static string Quote(string text)
	{
		return "\"" + (text ?? "").Replace("\n", "/n") + "\"";
	}

	// One typed command; false on quit.
	public static bool Command(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		try {
			switch (words[0]) {
			case "click":
				string[] rest = words.Length > 2 ? words[2].Split(new[] { ' ' }, 2) : new string[0];
				Click(words[1], rest[0], rest.Length > 1 ? rest[1] : null);
				break;
			case "type": TypeText(words[1], words.Length > 2 ? words[2] : ""); break;
			case "wait": Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
			case "show": Show(); break;
			case "quit": return false;
			default: output.WriteLine("commands: click <object> <method> [arg] | type <object> <text> | wait <seconds> | show | quit"); break;
			}
		} catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException) {
			output.WriteLine(e is ArgumentException ? e.Message : "usage: " + words[0] + " …");
		}
		return !Engine.QuitRequested;
	}

	// dotnet run --project stubs/Player [--reset] [--app <package>]…
	static void Main(string[] args)
	{
		// Unity's Application.persistentDataPath is a per-app folder that the platform picks. Here
		// the device data sits beside the built host, and --reset deletes it before the start.
		string device = Path.Combine(AppContext.BaseDirectory, "device");
		if (args.Contains("--reset") && Directory.Exists(device)) Directory.Delete(device, true);
		for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--app") Engine.InstalledApps.Add(args[i + 1]);	// an app the device has
		GameServer server = GameServer.IsAnswering() ? null : new GameServer { StateFile = GameServer.DefaultStateFile };
		server?.Start();
		Start(device, output.WriteLine);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && Command(line)) { }
		server?.Stop();
	}
}
