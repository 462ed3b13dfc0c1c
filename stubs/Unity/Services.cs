// Stand-in for the Unity engine, which can't run here: time, touch input, logging, PlayerPrefs,
// web requests and the few rendering classes that src/ names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime;
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Ended
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		/// <summary>
		/// The touches of this frame, fed by the player.
		/// </summary>
		public static List<Touch> touches = new List<Touch>();

		public static int touchCount
		{
			get { return touches.Count; }
		}

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine("log: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("error: " + message);
		}
	}

	/// <summary>
	/// Values are kept in a JSON file so that they last across launches. The player sets the file's
	/// place through path, from its PLAYERPREFS setting.
	/// </summary>
	public static class PlayerPrefs
	{
		static string file = "playerprefs.json";
		static Dictionary<string, string> values;

		public static string path
		{
			get { return file; }
			set { file = value; values = null; }
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		public static string GetString(string key)
		{
			return GetString(key, string.Empty);
		}

		public static string GetString(string key, string defaultValue)
		{
			return Values.TryGetValue(key, out string value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			File.WriteAllText(file, JsonSerializer.Serialize(values));
		}
	}

	/// <summary>
	/// Fetches the address over HTTP in the background; a coroutine that yields it waits until done.
	/// </summary>
	public class WWW
	{
		static HttpClient client = new HttpClient();
		Task<string> request;

		public WWW(string url)
		{
			request = Fetch(url);
		}

		static async Task<string> Fetch(string url)
		{
			HttpResponseMessage response = await client.GetAsync(url);
			response.EnsureSuccessStatusCode();
			return await response.Content.ReadAsStringAsync();
		}

		public bool isDone
		{
			get { return request.IsCompleted; }
		}

		public string text
		{
			get { return request.IsCompletedSuccessfully ? request.Result : string.Empty; }
		}

		public string error
		{
			get { return request.IsFaulted ? request.Exception.InnerException.Message : null; }
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}
	}

	public class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases()
		{
			// Nothing is laid out here.
		}
	}

	public class Material : Object
	{
	}

	public class Font : Object
	{
		public Material material = new Material();
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
	}

	public enum TextAnchor
	{
		MiddleCenter
	}

	public class TextMesh : Component
	{
		public string text;
		public Font font;
		public TextAnchor anchor;
		public int fontSize;
		public Color color = new Color(1, 1, 1, 1);
	}
}
