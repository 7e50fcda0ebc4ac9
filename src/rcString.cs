using System;
using UnityEngine;

/// <summary>
/// Shows the localised text of a key on the text component beside it (rcGradientText, rcHudText or TextMesh).
/// </summary>
public class rcString : MonoBehaviour
{
	/// <summary>
	/// Key set in the inspector, shown at Start. Empty or "ID_NONE" means no lookup.
	/// </summary>
	public string key = string.Empty;
	string[] parameters;

	public string Key
	{
		set { key = value; Refresh(); }
	}

	/// <summary>
	/// Format arguments for the text's {0}, {1}...
	/// </summary>
	public string[] Parameters
	{
		set { parameters = value; Refresh(); }
	}

	void Start()
	{
		Refresh();
	}

	void Refresh()
	{
		if (string.IsNullOrEmpty(key) || key == "ID_NONE")
			return;
		string text = rcStringMgr.GetString(key);
		// Callers also pass text that is already localised. As in rcBaseNotification, text that is not a
		// key is shown as it is.
		if (text.ToLower().Contains("missing"))
			text = key;
		if (parameters != null)
			text = string.Format(text, (object[])parameters);

		rcGradientText gradientText = GetComponent<rcGradientText>();
		rcHudText hudText = GetComponent<rcHudText>();
		TextMesh textMesh = GetComponent<TextMesh>();
		if (gradientText != null)
			gradientText.SetText(text);
		else if (hudText != null)
			hudText.SetText(text);
		else if (textMesh != null)
			textMesh.text = text;
	}
}
