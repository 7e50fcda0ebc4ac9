// Stand-in for Prime31's Etcetera plugin (EtceteraAndroid): device dialogs; nobody presses a button unless a test calls pressButton.
using System;
using UnityEngine;

public static class EtceteraAndroid
{
	// buttons of the alert on screen, null when none is showing
	static string[] alertButtons;

	public static void showAlert(string title, string message, string positiveButton)
	{
		showAlert(title, message, new string[] { positiveButton });
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		showAlert(title, message, new string[] { positiveButton, negativeButton });
	}

	static void showAlert(string title, string message, string[] buttons)
	{
		alertButtons = buttons;
		Debug.Log("EtceteraAndroid alert: " + title + " - " + message + " [" + string.Join(" | ", buttons) + "]");
	}

	internal static void Reset() { alertButtons = null; }

	public static void showWebView(string url)
	{
		Debug.Log("EtceteraAndroid.showWebView: " + url);
	}

	public static void askForReviewNow(string title, string message, bool isAmazonAppStore)
	{
		Debug.Log("EtceteraAndroid.askForReviewNow: " + title + " - " + message);
	}

	/// <summary>Test hook: presses the button with this text on the alert that is showing; it closes and alertButtonClickedEvent answers.</summary>
	public static void pressButton(string text)
	{
		if (alertButtons == null || Array.IndexOf(alertButtons, text) < 0)
			throw new InvalidOperationException("No alert showing with a button \"" + text + "\"");
		alertButtons = null;
		EtceteraAndroidManager.onAlertButtonClicked(text);
	}
}
