/*
 * Sends analytics calls to an Android Java plugin class. Each method opens that class through
 * AndroidJavaClass, calls one static method with its arguments packed in an object array, and
 * disposes the handle at the end of the using block. The Analytics component creates this
 * implementation and forwards its session and logging calls here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Android implementation for analytics.
/// </summary>
public class FlurryAndroidAnalytics : AnalyticsBase
{
    public override void StartSession(string APIKey)
    {
        // The Java method receives the API key as its only argument.
        object[] args = new object[1];
        args[0] = APIKey;

        // Flurry.StartSession(context, key);  Called once in a Unity-controlled Activity.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.cysalix.flurry.FlurryPlugin"))
        {
            jc.CallStatic("StartFlurry", args);
        }
    }

    public override void EndSession()
    {
        // Flurry.EndSession(context);
        using (AndroidJavaClass jc = new AndroidJavaClass("com.cysalix.flurry.FlurryPlugin"))
        {
            // An empty argument array is passed because the static method takes no parameters.
            jc.CallStatic("EndFlurry", new object[0]);
        }
    }

    public override void LogEvent(string eventID, Hashtable arguments)
    {
        // The table is split into two parallel arrays, names and values, filled in one enumeration
        // pass so that index i of each array belongs to the same entry.
        List<string> eventNames = new List<string>(arguments.Count);
        List<string> eventValues = new List<string>(arguments.Count);
        foreach(DictionaryEntry entry in arguments)
        {
            // A key that is not a string becomes null through the as cast; each value is converted
            // with ToString.
            eventNames.Add(entry.Key as string);
            eventValues.Add(entry.Value.ToString());
        }

        // The Java side receives the event id, then the name array, then the value array.
        object[] args = new object[3];
        args[0] = eventID;
        args[1] = eventNames.ToArray();
        args[2] = eventValues.ToArray();

        // Flurry.logEvent(eventID, paramNames[], paramValues[])
        using (var jc = new AndroidJavaClass("com.cysalix.flurry.FlurryPlugin"))
        {
            jc.CallStatic("LogFlurryEvent", args);
        }
    }

    public override void LogError(string errorID, string message, string errorClass)
    {
        object[] args = new object[3];
        args[0] = errorID;
        args[1] = message;
        args[2] = errorClass;

        // Flurry.onError(errorID, message, errorClass);
        using (AndroidJavaClass jc = new AndroidJavaClass("com.cysalix.flurry.FlurryPlugin"))
        {
            jc.CallStatic("LogFlurryError", args);
        }
    }

    public override void LogPageView()
    {
        // Flurry.onPageView();
        using (AndroidJavaClass jc = new AndroidJavaClass("com.cysalix.flurry.FlurryPlugin"))
        {
            jc.CallStatic("LogFlurryError", (object[])null);
        }
    }
}
