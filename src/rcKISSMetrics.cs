using System;
using UnityEngine;

/// <summary>
/// Analytics wrapper. Events reach the service only once it is initialised and while the player allows metrics.
/// </summary>
public static class rcKISSMetrics
{
	static bool canUse;
	static bool on;

	/// <summary>
	/// Hands the API key to the service; returns whether analytics can be used.
	/// </summary>
	public static bool Init(string apiKey)
	{
		canUse = KISSmetricsAPI.Init(apiKey);
		return canUse;
	}

	public static void TurnKissmetricsOn(bool enabled)
	{
		on = enabled;
	}

	public static void SendEvent(string eventName)
	{
		if (canUse && on)
			KISSmetricsAPI.RecordEvent(eventName, null, null);
	}

	public static void SendEventWithParams(string eventName, string propertyName, string value)
	{
		if (canUse && on)
			KISSmetricsAPI.RecordEvent(eventName, propertyName, value);
	}
}
