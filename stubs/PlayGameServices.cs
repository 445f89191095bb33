// Stand-in for the Google Play Game Services plug-in (PlayGameServices and its GPGManager events): a local
// player signs in (not without a network), achievements are unlocked and listed, and cloud state is kept per
// key, in a file beside PlayerPrefs. Results arrive on the next frame through GPGManager, as the plug-in's
// callbacks do; a key with no data fails with status 2002.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class PlayGameServices
{
	class Saved
	{
		public Dictionary<string, string> cloud { get; set; } = new Dictionary<string, string>();
		public List<string> achievements { get; set; } = new List<string>();
	}

	static bool s_SignedIn;
	static Saved s_Saved;
	static string s_SavedPath;

	static string SavePath
	{
		get { return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(PlayerPrefs.FilePath)), "PlayGameServices.json"); }
	}

	static Saved Store
	{
		get
		{
			if (s_Saved == null || s_SavedPath != SavePath)
			{
				s_SavedPath = SavePath;
				s_Saved = File.Exists(s_SavedPath) ? JsonSerializer.Deserialize<Saved>(File.ReadAllText(s_SavedPath)) : new Saved();
			}
			return s_Saved;
		}
	}

	static void Write()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
		File.WriteAllText(SavePath, JsonSerializer.Serialize(Store));
	}

	/// <summary>The achievements unlocked so far.</summary>
	public static IList<string> unlockedAchievements { get { return Store.achievements.AsReadOnly(); } }

	public static bool isSignedIn() { return s_SignedIn; }

	public static void authenticate()
	{
		Debug.Log("PlayGameServices: signing in");
		Scene.Later(() =>
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				GPGManager.Raise(GPGManager.Event.AuthenticationFailed, 0, "No network connection");
				return;
			}
			s_SignedIn = true;
			Debug.Log("PlayGameServices: signed in as the local player");
			GPGManager.Raise(GPGManager.Event.AuthenticationSucceeded, 0, "local player");
		});
	}

	public static void showAchievements()
	{
		Debug.Log("PlayGameServices: achievements unlocked: " + (Store.achievements.Count == 0 ? "none" : string.Join(", ", Store.achievements)));
	}

	/// <summary>
	/// showsCompletionNotification is ignored here and nothing is shown; the plug-in shows a
	/// notification when it is true.
	/// </summary>
	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		if (!s_SignedIn) return;
		if (!Store.achievements.Contains(achievementId))
		{
			Store.achievements.Add(achievementId);
			Write();
		}
		Debug.Log("PlayGameServices: achievement unlocked: " + achievementId);
	}

	/// <summary>
	/// useRemoteDataForConflictResolution is ignored: there is only the one local copy to answer
	/// with.
	/// </summary>
	public static void loadCloudDataForKey(int key, bool useRemoteDataForConflictResolution)
	{
		Scene.Later(() =>
		{
			string data;
			if (!s_SignedIn)
				GPGManager.Raise(GPGManager.Event.LoadCloudDataFailed, key, "Status code 2000: not signed in");
			else if (Store.cloud.TryGetValue(key.ToString(), out data))
				GPGManager.Raise(GPGManager.Event.LoadCloudDataSucceeded, key, data);
			else
				GPGManager.Raise(GPGManager.Event.LoadCloudDataFailed, key, "Status code 2002: no data for key " + key);
		});
	}

	public static void setStateData(string data, int key)
	{
		if (!s_SignedIn) return;
		Store.cloud[key.ToString()] = data;
		Write();
		Debug.Log("PlayGameServices: cloud state " + key + " = " + data);
	}
}

public static class GPGManager
{
	internal enum Event { AuthenticationSucceeded, AuthenticationFailed, LoadCloudDataSucceeded, LoadCloudDataFailed }

	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action<int, string> loadCloudDataForKeySucceededEvent;
	public static event Action<string> loadCloudDataForKeyFailedEvent;

	internal static void Raise(Event e, int key, string text)
	{
		switch (e)
		{
			case Event.AuthenticationSucceeded: if (authenticationSucceededEvent != null) authenticationSucceededEvent(text); break;
			case Event.AuthenticationFailed: if (authenticationFailedEvent != null) authenticationFailedEvent(text); break;
			case Event.LoadCloudDataSucceeded: if (loadCloudDataForKeySucceededEvent != null) loadCloudDataForKeySucceededEvent(key, text); break;
			case Event.LoadCloudDataFailed: if (loadCloudDataForKeyFailedEvent != null) loadCloudDataForKeyFailedEvent(text); break;
		}
	}
}
