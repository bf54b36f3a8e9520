// Stand-in for Unity's runtime statics: Application (an Android build; scene loads through the host), Debug (to
// Engine.Log), Time (the simulated clock), PlayerPrefs (a file under persistentDataPath), Input and Screen (inert),
// plus the enums and attributes the game names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityStub;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum KeyCode { None = 0, Escape = 27 }
	public enum TextureFormat { RGB24 = 3 }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

	public static class Application
	{
		/// <summary>
		/// Always Android here. Unity reports the platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; }
		}
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get { return Engine.loadedLevel; } }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.QueueScene(levelName); }
		/// <summary>
		/// Only writes the address to the log. Unity asks the system to open it.
		/// </summary>
		public static void OpenURL(string url) { Engine.Write("[OpenURL] " + url); }
		public static void CaptureScreenshot(string filename) { Engine.Write("[CaptureScreenshot] " + filename); }
		public static void Quit() { Engine.QuitRequested = true; Engine.Write("[Quit]"); }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Write(message?.ToString() ?? "Null"); }
		public static void LogWarning(object message) { Engine.Write("WARNING: " + message); }
		public static void LogError(object message) { Engine.Write("ERROR: " + message); }
		public static void LogException(Exception exception) { Engine.LogException(exception); }
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.deltaTime; } }
		public static float time { get { return (float)Engine.now; } }
		public static float realtimeSinceStartup { get { return (float)Engine.realtime; } }
		public static int frameCount { get { return Engine.frameCount; } }
		public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
	}

	public static class Input
	{
		/// <summary>
		/// Always false, because no keys are read. Unity reports whether the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return false; }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 720 by 1280. Unity gives the real screen size in pixels.
		/// </summary>
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}

	// kept in PlayerPrefs.json under Engine.PersistentDataPath, written on each change; values tagged i:/f:/s:
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string> Prefs
		{
			get
			{
				var path = FilePath;
				if (prefs == null || loadedFrom != path)
				{
					prefs = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
					loadedFrom = path;
				}
				return prefs;
			}
		}
		internal static void Forget() { prefs = null; }

		static string Get(string key, char kind)
		{
			return Prefs.TryGetValue(key, out var v) && v.Length >= 2 && v[0] == kind ? v.Substring(2) : null;
		}
		static void Set(string key, char kind, string value) { Prefs[key] = kind + ":" + value; Save(); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { var v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { var v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
		public static void Save()
		{
			Directory.CreateDirectory(Engine.PersistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}
	}
}
