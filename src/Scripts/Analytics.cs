using UnityEngine;
using System.Collections;

public class Analytics : MonoBehaviour
{
	// All set via the editor/project.
	public string APIKey = "YourAPIKey";

	/// <summary>
	/// Static so the static Log methods work from anywhere. It is null until Awake, and every use
	/// checks for that.
	/// </summary>
	static AnalyticsBase implementation = null;
		
	void Awake()
	{
		implementation = new FlurryAndroidAnalytics();  // This needs to be different based on the platform.
	}

	// Use this for initialization
	void Start ()
	{
		// I think Events are not allowed until a session has been started...
		if(implementation != null)
			implementation.StartSession(APIKey);
	}

	/// <summary>
	/// Pauses/minimizes.  
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(implementation == null)
			return;

		// Pausing ends the session. Resuming starts a new one with the same key.
		if(pause)
		{
			implementation.EndSession();
		}
		else
		{
			implementation.StartSession(APIKey);
		}
	}

	/// <summary>
	/// Logs a custom event.
	/// </summary>
	static public void LogEvent(string eventID, Hashtable arguments)
	{
		if(implementation != null)
			implementation.LogEvent(eventID, arguments);
	}

	/// <summary>
	/// Logs an error.
	/// </summary>
	static public void LogError(string errorID, string message, string errorClass)
	{
		if(implementation != null)
			implementation.LogError(errorID, message, errorClass);
	}

	/// <summary>
	/// Logs a page/activity/orientation change.
	/// </summary>
	static public void LogPageView()
	{
		if(implementation != null)
			implementation.LogPageView();
	}
}
