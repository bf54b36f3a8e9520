// Stand-in for Unity assets: TextAsset, Texture/Texture2D/RenderTexture (size only; a PNG header gives it), Material,
// AudioClip, AssetBundle (a zip of named assets) and Resources (files under Engine.ResourcesPath).
// An asset that is absent (missing art) is a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityStub;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_bytes = new byte[0];
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return Utf8(m_bytes); } }
		internal static string Utf8(byte[] b) { return Encoding.UTF8.GetString(b).TrimStart('\uFEFF'); }
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		Texture2D() : this(8, 8) { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		// as Unity: the screen (no active RenderTexture) is read only in a drawn frame (a WaitForEndOfFrame coroutine)
		public void ReadPixels(Rect source, int destX, int destY)
		{
			if (RenderTexture.active == null && !Engine.drawn)
				Engine.Write("ERROR: ReadPixels was called to read pixels from system frame buffer, while not inside drawing frame.");
		}
		public void Apply() { }

		// a blank (black) RGB PNG of the texture's size
		public byte[] EncodeToPNG()
		{
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
			var header = new MemoryStream();
			header.Write(BigEndian(width)); header.Write(BigEndian(height)); header.Write(new byte[] { 8, 2, 0, 0, 0 });
			Chunk(png, "IHDR", header.ToArray());
			var pixels = new MemoryStream();
			using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
				for (int y = 0; y < height; y++) z.Write(new byte[1 + width * 3]);
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void Chunk(Stream s, string type, byte[] data)
		{
			var body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
			data.CopyTo(body, 4);
			uint crc = 0xFFFFFFFF;
			foreach (var b in body) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1)); }
			s.Write(BigEndian(data.Length)); s.Write(body); s.Write(BigEndian((int)~crc));
		}
		static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

		// a PNG's size from its header, else Unity's 8x8 stand-in
		internal static Texture2D FromBytes(byte[] b, string name)
		{
			bool png = b != null && b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
			return png ? new Texture2D(Int(b, 16), Int(b, 20)) { name = name } : new Texture2D(8, 8) { name = name };
		}
		static int Int(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
	}

	public class RenderTexture : Texture
	{
		RenderTexture() { }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public static RenderTexture active { get; set; }
	}

	public class Material : Object
	{
		public Texture mainTexture { get; set; }
	}

	public class AudioClip : Object { }

	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();

		internal static AssetBundle FromBytes(byte[] data, string name)
		{
			try
			{
				var bundle = new AssetBundle { name = name };
				using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
					foreach (var e in zip.Entries)
					{
						if (e.FullName.EndsWith("/")) continue;
						var ms = new MemoryStream();
						using (var s = e.Open()) s.CopyTo(ms);
						bundle.entries[e.FullName] = ms.ToArray();
						bundle.entries.TryAdd(Path.ChangeExtension(e.FullName, null), ms.ToArray());
					}
				return bundle;
			}
			catch (InvalidDataException)
			{
				Engine.Write("ERROR: The asset bundle '" + name + "' can't be loaded because it is not a valid asset bundle.");
				return null;
			}
		}

		public Object Load(string name) { return Load(name, null); }

		// the entry named so (with or without extension): a TextAsset, or a Texture2D when a texture is asked;
		// else a blank of the asked type (an untyped miss answers a blank AudioClip: every untyped Load the game casts is a voice)
		public Object Load(string name, Type type)
		{
			if (entries.TryGetValue(name, out var b))
			{
				if (type == null || type == typeof(Object) || type == typeof(TextAsset)) return new TextAsset { name = name, m_bytes = b };
				if (typeof(Texture).IsAssignableFrom(type)) return Texture2D.FromBytes(b, name);
			}
			// Unity answers null for a name the bundle lacks; here a blank comes back.
			return Serializer.Asset(type == null || type == typeof(Object) ? typeof(AudioClip) : type, name);
		}

		/// <summary>
		/// Only marks the bundle destroyed; loaded assets stay usable even when the argument is
		/// true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { m_destroyed = true; }
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, null); }

		// <path>.txt/.json/.bytes/.xml → TextAsset; a missing TextAsset (or untyped) → null; another type → a blank of it
		public static Object Load(string path, Type type)
		{
			bool text = type == null || type == typeof(Object) || type == typeof(TextAsset);
			foreach (var ext in new[] { ".txt", ".json", ".bytes", ".xml" })
			{
				var file = Path.Combine(Engine.ResourcesPath, path + ext);
				if (text && File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), m_bytes = File.ReadAllBytes(file) };
			}
			// Unity answers null for any missing asset; only text types do so here.
			return text ? null : Serializer.Asset(type, Path.GetFileName(path));
		}
	}
}
