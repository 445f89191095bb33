// Stand-in for Unity's Application, Debug, PlayerPrefs (kept in a file between runs), Resources, and the
// AndroidJavaClass through which plug-ins reach their Java side (each call is recorded and printed).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>
		/// Always Android here; Unity gives the platform the game runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>Set by the host for the level-editor scene.</summary>
		public static bool isEditor { get; set; }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>Ends the game: PlayerPrefs are saved and the host stops.</summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			PlayerPrefs.Save();
			PlayerLoop.quitRequested = true;
		}

		/// <summary>
		/// Only logged; Unity opens the address in the browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
	}

	/// <summary>The console: each message printed once, a run of the same message collapsed into a count.</summary>
	public static class Debug
	{
		static string s_Last;
		static int s_Repeats;

		static void Print(string message)
		{
			if (message == s_Last) { s_Repeats++; return; }
			if (s_Repeats > 0) Console.WriteLine("(the message above repeated " + s_Repeats + " more times)");
			s_Last = message;
			s_Repeats = 0;
			Console.WriteLine(message);
		}

		public static void Log(object message) { Print(message + string.Empty); }
		public static void LogWarning(object message) { Print("Warning: " + message); }
		public static void LogError(object message) { Print("Error: " + message); }
		public static void LogError(object message, Object context) { Print("Error: " + message); }
	}

	public static class Resources
	{
		/// <summary>
		/// Does nothing here; Unity frees the assets nothing refers to.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	/// <summary>Ints and strings by key, read from and saved to a JSON file so they last between runs.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> s_Values;
		static string s_Path = Environment.GetEnvironmentVariable("STRATA_PREFS")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Strata", "PlayerPrefs.json");

		/// <summary>The file the prefs are kept in; setting it reloads them from there.</summary>
		public static string FilePath
		{
			get { return s_Path; }
			set { s_Path = value; s_Values = null; }
		}

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (s_Values == null)
					s_Values = File.Exists(s_Path)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(s_Path))
						: new Dictionary<string, JsonElement>();
				return s_Values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			JsonElement v;
			return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			JsonElement v;
			return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(s_Path)));
			File.WriteAllText(s_Path, JsonSerializer.Serialize(Values));
		}
	}

	/// <summary>A Java class of a plug-in: static calls are recorded in <see cref="calls"/> and printed.</summary>
	public class AndroidJavaClass : IDisposable
	{
		/// <summary>Every static call made so far: class name, method name, arguments.</summary>
		public static readonly List<KeyValuePair<string, object[]>> calls = new List<KeyValuePair<string, object[]>>();

		readonly string m_ClassName;
		public AndroidJavaClass(string className) { m_ClassName = className; }

		public void CallStatic(string methodName, params object[] args)
		{
			calls.Add(new KeyValuePair<string, object[]>(m_ClassName + "." + methodName, args ?? new object[0]));
			List<string> shown = new List<string>();
			foreach (object a in args ?? new object[0])
				shown.Add(a is string[] ? "[" + string.Join(", ", (string[])a) + "]" : a == null ? "null" : a.ToString());
			Debug.Log("AndroidJavaClass " + m_ClassName + "." + methodName + "(" + string.Join(", ", shown) + ")");
		}

		public void Dispose() { }
	}
}
