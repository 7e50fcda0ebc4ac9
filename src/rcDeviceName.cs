using System;
using UnityEngine;

public static class rcDeviceName
{
	/// <summary>
	/// The hardware model, e.g. "iPad2,5" for the first iPad mini.
	/// </summary>
	public static string GetDeviceName()
	{
		return SystemInfo.deviceModel;
	}
}
