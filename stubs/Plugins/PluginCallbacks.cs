// Part of the plugin stand-ins: the plugins' answers arrive on a later frame, as their device callbacks do.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginCallbacks : MonoBehaviour
{
	static PluginCallbacks instance;
	readonly List<Action> answers = new List<Action>();

	// callers set their own state after asking (e.g. rcTwitterManager.StartLogin), so no answer comes within the call
	internal static void Later(Action answer)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("PluginCallbacks");
			DontDestroyOnLoad(go);
			instance = (PluginCallbacks)go.AddComponent(typeof(PluginCallbacks));
		}
		instance.answers.Add(answer);
	}

	void Update()
	{
		Action[] due = answers.ToArray();
		answers.Clear();
		foreach (Action answer in due)
			answer();
	}
}
