using System;
using UnityEngine;

/// <summary>
/// Activation that reads the same on Unity 3.5 and Unity 4.
/// </summary>
public static class rcUnityUtils
{
	public static void SetActive(GameObject gameObject, bool active)
	{
		gameObject.SetActive(active);
	}

	/// <summary>
	/// Sets the object and every descendant, as Unity 3.5's SetActiveRecursively did.
	/// </summary>
	public static void SetActiveRecursively(GameObject gameObject, bool active)
	{
		gameObject.SetActive(active);
		Transform t = gameObject.transform;
		for (int i = 0; i < t.childCount; i++)
			SetActiveRecursively(t.GetChild(i).gameObject, active);
	}
}
