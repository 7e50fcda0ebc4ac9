// Stands in for the KISSmetrics analytics service: it records and logs the events it is sent; nothing leaves the machine.
using System.Collections.Generic;
using UnityEngine;

public static class KISSmetricsAPI
{
	public class Event
	{
		public string name;
		public string property;
		public string value;
	}

	public static string ApiKey;
	/// <summary>Events received, oldest first (tests read and clear this).</summary>
	public static readonly List<Event> Events = new List<Event>();

	internal static void Reset()
	{
		ApiKey = null;
		Events.Clear();
	}

	/// <summary>Starts the service with an API key; any non-empty key is accepted.</summary>
	public static bool Init(string apiKey)
	{
		ApiKey = apiKey;
		return !string.IsNullOrEmpty(apiKey);
	}

	public static void RecordEvent(string name, string property, string value)
	{
		Events.Add(new Event { name = name, property = property, value = value });
		Debug.Log("KISSmetrics: " + name + (property == null ? string.Empty : " {" + property + "=" + value + "}"));
	}
}
