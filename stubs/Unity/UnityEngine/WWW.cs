// Stand-in for UnityEngine.WWW and WWWForm: real HTTP through HttpClient, completed on pool threads and read on the main
// thread through isDone (never blocks a frame); file:// URLs read the local file at once; EscapeURL/UnEscapeURL encode as
// Unity's WWWTranscoder does for forms (space → '+', other reserved or non-ASCII bytes → %xx of the encoding, lowercase).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityStub;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		readonly string m_url;
		volatile bool m_done;
		byte[] m_bytes;
		string m_error;
		Texture2D m_texture;
		AssetBundle m_bundle;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, "application/x-www-form-urlencoded") { }

		WWW(string url, byte[] post, string contentType)
		{
			m_url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				var path = url.Substring(7);
				try { m_bytes = File.ReadAllBytes(path); }
				catch (Exception) { m_error = "Couldn't open file " + path; }
				m_done = true;
				return;
			}
			Interlocked.Increment(ref Engine.httpInFlight);
			Task.Run(async () =>
			{
				try
				{
					var request = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (post != null)
					{
						request.Content = new ByteArrayContent(post);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
					}
					using (var response = await http.SendAsync(request))
					{
						m_bytes = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e) { m_error = e.Message; }
				finally
				{
					m_done = true;
					Interlocked.Decrement(ref Engine.httpInFlight);
				}
			});
		}

		public string url { get { return m_url; } }
		public bool isDone { get { return m_done; } }
		/// <summary>
		/// Jumps from 0 straight to 1 on completion, unlike Unity's WWW, which reports fractional
		/// download progress while a request runs.
		/// </summary>
		public float progress { get { return m_done ? 1f : 0f; } }
		public string error { get { return m_done ? m_error : null; } }
		public byte[] bytes { get { return m_done && m_bytes != null ? m_bytes : new byte[0]; } }
		public string text { get { return TextAsset.Utf8(bytes); } }
		public Texture2D texture { get { return m_done ? m_texture ??= Texture2D.FromBytes(bytes, Path.GetFileName(m_url)) : null; } }
		public AssetBundle assetBundle { get { return m_done ? m_bundle ??= AssetBundle.FromBytes(bytes, Path.GetFileName(m_url)) : null; } }
		public void Dispose() { }

		static readonly byte[] forbidden = Encoding.ASCII.GetBytes("@&;:<>=?\"'/\\!#%+$,{}|^[]`");

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			var sb = new StringBuilder();
			foreach (var b in e.GetBytes(s))
			{
				if (b == ' ') sb.Append('+');
				else if (b < 32 || b > 126 || Array.IndexOf(forbidden, b) >= 0) sb.Append('%').Append(b.ToString("x2"));
				else sb.Append((char)b);
			}
			return sb.ToString();
		}

		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			var input = Encoding.UTF8.GetBytes(s);
			var output = new List<byte>(input.Length);
			for (int i = 0; i < input.Length; i++)
			{
				if (input[i] == '+') output.Add((byte)' ');
				else if (input[i] == '%' && i + 2 < input.Length && Hex(input[i + 1]) >= 0 && Hex(input[i + 2]) >= 0)
				{
					output.Add((byte)(Hex(input[i + 1]) * 16 + Hex(input[i + 2])));
					i += 2;
				}
				else output.Add(input[i]);
			}
			return e.GetString(output.ToArray());
		}
		static int Hex(byte c) { return c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1; }
	}

	public class WWWForm
	{
		readonly StringBuilder body = new StringBuilder();

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
		public void AddField(string fieldName, string value, Encoding e)
		{
			if (body.Length > 0) body.Append('&');
			body.Append(WWW.EscapeURL(fieldName, Encoding.UTF8)).Append('=').Append(WWW.EscapeURL(value ?? "", e));
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data { get { return Encoding.ASCII.GetBytes(body.ToString()); } }
	}
}
