using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Localised strings. Only the English table ships: Resources/Strings/English.txt, one "KEY=Text" a line
/// ("\n" in a text is a line break).
/// </summary>
public static class rcStringMgr
{
	static Dictionary<string, string> strings;

	/// <summary>
	/// Font to swap in for languages with CJK glyphs; English needs none.
	/// </summary>
	public static Font CJKFont { get { return null; } }

	public static void LazyInit()
	{
		if (strings != null)
			return;
		strings = new Dictionary<string, string>();
		TextAsset ta = Resources.Load("Strings/English", typeof(TextAsset)) as TextAsset;
		if (ta == null)
		{
			Debug.LogError("rcStringMgr: Strings/English not found");
			return;
		}
		foreach (string line in ta.text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq > 0)
				strings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
		}
	}

	public static string GetString(string key)
	{
		LazyInit();
		string text;
		return strings.TryGetValue(key, out text) ? text : "missing: " + key;
	}
}
