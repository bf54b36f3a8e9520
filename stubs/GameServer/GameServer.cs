// Stand-in for the game's server (the ajax_*.aspx pages) and its resource server (version files, bundle update lists,
// bundles, images). It listens on 127.0.0.1 at the URLs db_dev_setting names for release_state 0 and keeps its state in
// memory. Runs as a program (Program.cs) or in-process: new GameServer(), Start(), Stop().
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace GameServerStub
{
	public partial class GameServer : IDisposable
	{
		static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
		static readonly string[] StartBundles = { "Database.unity3d", "icon_default.unity3d", "garden_bg_0.unity3d", "garden_table_100.unity3d" };

		public readonly string ProjectRoot;
		public readonly string GameUrl;
		public readonly string ResourceUrl;
		public string ContentVersion { get; set; } = "1";	// Con_Version.cfg
		public string Version { get; set; }				// {Version_folder}/Version.cfg; "0" / "1" = maintenance
		public Action<string> Log;				// one line per request
		public readonly HashSet<string> Failing = new HashSet<string>();	// pages (by name) and resource files (by file name) that answer 404
		public string StateFile;				// the file that keeps the accounts between runs; null: in memory only
		public static readonly string DefaultStateFile = Path.Combine(Path.GetTempPath(), "MandrakeKingdom-server.json");

		readonly Dictionary<string, string> settings;
		readonly Dictionary<string, Func<Dictionary<string, string>, string>> pages;
		readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
		readonly Random random = new Random();
		long lastServiceKey = 100000, lastKey;	// the last service number and table key given
		HttpListener listener;
		Thread loop;

		public GameServer()
		{
			ProjectRoot = FindProjectRoot();
			settings = ReadSettings(ProjectRoot);
			GameUrl = settings["GameServerUrl_t"].TrimEnd('/');
			ResourceUrl = settings["ResourceServerUrl_t"].TrimEnd('/');
			Version = settings["Version_check"];
			// page name (ajax_<name>.aspx) -> reply from the form fields: every method string Name(Dictionary<string, string>)
			pages = new Dictionary<string, Func<Dictionary<string, string>, string>>();
			foreach (MethodInfo method in typeof(GameServer).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (method.ReturnType == typeof(string) && method.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(Dictionary<string, string>) }))
					pages[method.Name] = method.CreateDelegate<Func<Dictionary<string, string>, string>>(this);
		}

		public void Start()
		{
			LoadState();
			listener = new HttpListener();
			listener.Prefixes.Add(GameUrl + "/");
			listener.Prefixes.Add(ResourceUrl + "/");
			listener.Start();
			loop = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
			loop.Start();
		}

		public void Stop()
		{
			if (listener == null) return;
			listener.Close();
			loop.Join();
			listener = null;
		}

		public void Dispose()
		{
			Stop();
		}

		// Whether something already answers at the game server's address.
		public static bool IsAnswering()
		{
			Uri game = new Uri(ReadSettings(FindProjectRoot())["GameServerUrl_t"]);
			try {
				using (TcpClient client = new TcpClient()) return client.ConnectAsync(game.Host, game.Port).Wait(500);
			} catch (AggregateException) {
				return false;
			}
		}

		public Account AddAccount(string nick, int accountType = 0, string accountId = null)
		{
			lock (accounts) {
				Account account = new Account { Uuid = Guid.NewGuid().ToString(), UserKey = random.NextInt64(1, long.MaxValue), ServiceKey = ++lastServiceKey,
					Nick = nick, AccountType = accountType, AccountId = accountId };
				SetUpAccount(account);
				accounts.Add(account.Uuid, account);
				return account;
			}
		}

		// blocks or unblocks the account with that service number; false when there is none
		public bool Block(string serviceKey, bool blocked)
		{
			lock (accounts) {
				Account account = accounts.Values.FirstOrDefault(a => a.ServiceKey.ToString(CultureInfo.InvariantCulture) == serviceKey);
				if (account == null) return false;
				account.Blocked = blocked;
				SaveState();
				return true;
			}
		}

		public Account FindAccount(string uuid)
		{
			lock (accounts) {
				Account account;
				accounts.TryGetValue(uuid ?? "", out account);
				return account;
			}
		}

		// ---- pages ----

		string GetServerTime(Dictionary<string, string> form)
		{
			return Xml("GetServerTimeResult", "server_datetime", DateTime.Now);
		}

		string GetAccountInfo_v2(Dictionary<string, string> form)
		{
			Account account = FindAccount(Field(form, "uuid"));
			if (account == null) return Xml("AccountInfo_v2", "result", 502);
			if (account.UserKey.ToString(CultureInfo.InvariantCulture) != Field(form, "user_key")) return Xml("AccountInfo_v2", "result", 202);
			return Xml("AccountInfo_v2", "result", 0, "accountType", account.AccountType, "accountID", account.AccountId);
		}

		// ---- HTTP ----

		void Serve()
		{
			while (true) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				} catch (Exception) {
					return;		// stopped
				}
				try {
					Answer(context);
				} catch (Exception e) {
					Log?.Invoke("error: " + e.Message);
					try { context.Response.StatusCode = 500; context.Response.Close(); } catch (Exception) { }
				}
			}
		}

		void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
			Dictionary<string, string> form = new Dictionary<string, string>();
			AddFields(form, request.Url.Query.TrimStart('?'));
			if (request.HasEntityBody)
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) AddFields(form, reader.ReadToEnd());

			string type;
			byte[] body;
			lock (accounts) body = Reply(path, form, out type);

			HttpListenerResponse response = context.Response;
			response.StatusCode = body == null ? 404 : 200;
			if (body != null) {
				response.ContentType = type;
				response.ContentLength64 = body.Length;
				response.OutputStream.Write(body, 0, body.Length);
			}
			response.Close();
			Log?.Invoke(string.Format("{0} {1} [{2}] {3}", request.HttpMethod, path, string.Join(",", form.Keys), response.StatusCode));
		}

		byte[] Reply(string path, Dictionary<string, string> form, out string type)
		{
			type = "text/xml; charset=utf-8";
			string game = new Uri(GameUrl).AbsolutePath.TrimEnd('/') + "/ajax_";
			if (path.StartsWith(game) && path.EndsWith(".aspx")) {
				Func<Dictionary<string, string>, string> page;
				string name = path.Substring(game.Length, path.Length - game.Length - ".aspx".Length);
				if (!pages.TryGetValue(name, out page) || Failing.Contains(name)) return null;
				byte[] reply = Encoding.UTF8.GetBytes(page(form));
				SaveState();
				return reply;
			}
			string android = new Uri(ResourceUrl).AbsolutePath.TrimEnd('/') + "/" + settings["AssetBundlesFolder"] + "/Android/";
			if (Failing.Contains(Path.GetFileName(path))) return null;
			if (path == android + "Con_Version.cfg") return Encoding.UTF8.GetBytes(VersionXml(ContentVersion));
			if (path == android + settings["Version_folder"] + "/Version.cfg") return Encoding.UTF8.GetBytes(VersionXml(Version));
			if (path.StartsWith(new Uri(ResourceUrl).AbsolutePath) && path.EndsWith(".png")) {
				type = "image/png";
				return BlankPng;
			}
			if (!path.StartsWith(android) || path.IndexOf('/', android.Length) >= 0) return null;
			string file = path.Substring(android.Length);
			if (file.EndsWith(".unity3d")) {
				type = "application/octet-stream";
				return file == "Database.unity3d" ? PackDatabase() : PackBundle(new string[0]);
			}
			if (file.EndsWith(".cfg")) {
				type = "text/plain; charset=utf-8";
				return Encoding.UTF8.GetBytes(UpdateList(file));
			}
			return null;
		}

		// ---- resource files ----

		static string VersionXml(string version)
		{
			return string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><version value=\"{0}\"/>", SecurityElement.Escape(version));
		}

		// One line per bundle: <bundleName> TAB <version>.
		string UpdateList(string listFile)
		{
			IEnumerable<string> bundles;
			if (listFile == settings["AssetBundlesUpdateList"] || listFile == settings["AssetBundlesUpdateList_v2"]) bundles = StartBundles;
			else if (listFile == settings["AssetBundlesVoiceList"]) bundles = VoiceBundles();
			else bundles = new[] { Path.GetFileNameWithoutExtension(listFile) + ".unity3d" };
			StringBuilder list = new StringBuilder();
			foreach (string bundle in bundles)
				list.Append(bundle).Append('\t').Append(bundle == "Database.unity3d" ? DatabaseVersion() : 1).Append('\n');
			return list.ToString();
		}

		// The bundles named in the tables' voice_asset / voice_dot_asset columns ("-" = none).
		List<string> VoiceBundles()
		{
			List<string> bundles = new List<string>();
			foreach (string file in TableFiles()) {
				string[] lines = File.ReadAllLines(file);
				if (lines.Length == 0) continue;
				string[] columns = lines[0].Split('\t').Select(c => c.Trim()).ToArray();
				foreach (string line in lines.Skip(1)) {
					string[] cells = line.Split('\t');
					for (int i = 0; i < columns.Length && i < cells.Length; i++) {
						string name = cells[i].Trim();
						if ((columns[i] == "voice_asset" || columns[i] == "voice_dot_asset") && name != "-" && name != "" && !bundles.Contains(name + ".unity3d"))
							bundles.Add(name + ".unity3d");
					}
				}
			}
			return bundles;
		}

		string[] TableFiles()
		{
			string folder = Path.Combine(ProjectRoot, "001_Assets", "Database");
			return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.txt").OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
		}

		byte[] PackDatabase()
		{
			return PackBundle(TableFiles());
		}

		int DatabaseVersion()
		{
			byte[] hash = SHA256.HashData(PackDatabase());
			return (hash[0] & 0x7f) << 24 | hash[1] << 16 | hash[2] << 8 | hash[3];
		}

		// A bundle: a zip with one entry per file, named as the file.
		static byte[] PackBundle(string[] files)
		{
			MemoryStream stream = new MemoryStream();
			using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true)) {
				foreach (string file in files) {
					ZipArchiveEntry entry = zip.CreateEntry(Path.GetFileName(file));
					entry.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
					using (Stream content = entry.Open()) content.Write(File.ReadAllBytes(file));
				}
			}
			return stream.ToArray();
		}

		// ---- helpers ----

		// <root><name>value</name>…</root> as XmlSerializer reads it; a null value leaves its element out.
		static string Xml(string root, params object[] fields)
		{
			return string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><{0}>{1}</{0}>", root, Fields(fields));
		}

		// <name>value</name>… (a Raw value is written as it is: a list's items)
		static string Fields(params object[] fields)
		{
			StringBuilder xml = new StringBuilder();
			for (int i = 0; i < fields.Length; i += 2) {
				object value = fields[i + 1];
				if (value == null) continue;
				string text = value is Raw ? ((Raw)value).Xml : SecurityElement.Escape(value is DateTime ? ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)
					: value is bool ? ((bool)value ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture));
				xml.AppendFormat("<{0}>{1}</{0}>", fields[i], text);
			}
			return xml.ToString();
		}

		class Raw
		{
			public readonly string Xml;
			public Raw(string xml) { Xml = xml; }
		}

		static int Int(string text, int fallback = 0)
		{
			int value;
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
		}

		long NextKey()
		{
			return ++lastKey;
		}

		// ---- master data (the tables of 001_Assets/Database) ----

		List<Dictionary<string, string>> Table(string name)
		{
			string[] lines = File.ReadAllLines(Path.Combine(ProjectRoot, "001_Assets", "Database", name + ".txt"));
			string[] columns = lines[0].Split('\t').Select(c => c.Trim()).ToArray();
			return lines.Skip(1).Where(l => l.Trim() != "").Select(l => {
				string[] cells = l.Split('\t');
				Dictionary<string, string> row = new Dictionary<string, string>();
				for (int i = 0; i < columns.Length; i++) row[columns[i]] = i < cells.Length ? cells[i].Trim() : "";
				return row;
			}).ToList();
		}

		Dictionary<string, string> Row(string table, string column, object value)
		{
			return Table(table).First(r => r[column] == Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		IEnumerable<int> Column(string table, string column)
		{
			return Table(table).Select(r => Int(r[column], -1));
		}

		string Setting(string key)
		{
			return Row("db_setting", "id", key)["value"];
		}

		// ---- the accounts kept between runs ----

		class State
		{
			public List<Account> Accounts;
			public long LastServiceKey, LastKey;
		}

		static readonly JsonSerializerOptions StateJson = new JsonSerializerOptions { IncludeFields = true };

		void LoadState()
		{
			if (StateFile == null || !File.Exists(StateFile)) return;
			State state = JsonSerializer.Deserialize<State>(File.ReadAllText(StateFile), StateJson);
			foreach (Account account in state.Accounts) accounts[account.Uuid] = account;
			lastServiceKey = state.LastServiceKey;
			lastKey = state.LastKey;
		}

		void SaveState()
		{
			if (StateFile == null) return;
			File.WriteAllText(StateFile, JsonSerializer.Serialize(new State { Accounts = accounts.Values.ToList(), LastServiceKey = lastServiceKey, LastKey = lastKey }, StateJson));
		}

		static string Field(Dictionary<string, string> form, string name)
		{
			string value;
			return form.TryGetValue(name, out value) ? value : null;
		}

		static void AddFields(Dictionary<string, string> form, string urlEncoded)
		{
			NameValueCollection fields = HttpUtility.ParseQueryString(urlEncoded);
			foreach (string key in fields.AllKeys)
				if (key != null) form[key] = fields[key];
		}

		static string FindProjectRoot()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo folder = new DirectoryInfo(start); folder != null; folder = folder.Parent)
					if (File.Exists(Path.Combine(folder.FullName, "Assembly-CSharp.csproj"))) return folder.FullName;
			throw new DirectoryNotFoundException("no folder holding Assembly-CSharp.csproj above " + Directory.GetCurrentDirectory());
		}

		// db_dev_setting: columns id, value.
		static Dictionary<string, string> ReadSettings(string root)
		{
			Dictionary<string, string> settings = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(Path.Combine(root, "001_Assets", "Resources", "db_dev_setting.txt")).Skip(1)) {
				string[] cells = line.Split('\t');
				if (cells.Length >= 2) settings[cells[0].Trim()] = cells[1].Trim();
			}
			return settings;
		}
	}
}
