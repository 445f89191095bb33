using UnityEngine;
using System.Collections;

/// <summary>
/// Abstract base class providing the core functionality for the Analytics service.
/// </summary>
public abstract class AnalyticsBase
{
	// Passes the APIKey string to the analytics service to identify the data source.
	public abstract void StartSession(string APIKey);

	// Terminates the analytics session.
	public abstract void EndSession();

	// Records events specific to each application.  Event names and parameters are defined and limited within the Flurry web portal ("Limits").
	// Each paramter key HashTable entry cannot be null, or an ArgumentException will be thrown.
	// Each parameter value HashTable entry cannot be null, or an ArgumentException will be thrown.
	public abstract void LogEvent(string eventID, Hashtable arguments);

	 // Logs  the name of any error that has occurred on the device.
	 // Both strings must not exceed 255 characters.
	public abstract void LogError(string errorID, string message, string errorClass);
	
	// Increments a page view counter for each screen, activity, or orientation change that occurs in the application.
	public abstract void LogPageView();
}
