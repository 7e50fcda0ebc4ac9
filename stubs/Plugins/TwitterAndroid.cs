// Stand-in for Prime31's Twitter plugin (TwitterAndroid): nobody is logged in unless a test signs a user in; nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

public static class TwitterAndroid
{
	static string signedInUser;

	/// <summary>Test hook: signs this user in on the device; null signs the user out.</summary>
	public static void signInTestUser(string name)
	{
		signedInUser = name;
	}

	internal static void Reset() { signedInUser = null; }

	public static void init(string consumerKey, string consumerSecret)
	{
		Debug.Log("TwitterAndroid.init");
	}

	public static bool isLoggedIn()
	{
		return signedInUser != null;
	}

	public static void showLoginDialog()
	{
		if (signedInUser != null)
			TwitterManager.onLoginSucceeded(signedInUser);
		else
			TwitterManager.onLoginFailed("no user signed in");
	}

	public static void postStatusUpdate(string status, byte[] image)
	{
		if (signedInUser == null)
		{
			TwitterManager.onRequestDidFail("not logged in");
			return;
		}
		Dictionary<string, object> user = new Dictionary<string, object> { { "screen_name", signedInUser } };
		TwitterManager.onRequestDidFinish(new Dictionary<string, object> { { "text", status }, { "user", user } });
	}
}
