// Stand-in for Prime31's Twitter plugin manager (TwitterManager): login and request events, raised on a later frame.
using System;

public class TwitterManager : Prime31.AbstractManager
{
	public static event Action<string> loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action<object> requestDidFinishEvent;
	public static event Action<string> requestDidFailEvent;
	/// <summary>
	/// Nothing here raises tweetSheetCompletedEvent, so its subscribers are never called, unlike
	/// the plugin.
	/// </summary>
	public static event Action<bool> tweetSheetCompletedEvent;

	internal static void Reset() { loginSucceededEvent = null; loginFailedEvent = null; requestDidFinishEvent = null; requestDidFailEvent = null; tweetSheetCompletedEvent = null; }
	internal static void onLoginSucceeded(string username) { PluginCallbacks.Later(() => loginSucceededEvent?.Invoke(username)); }
	internal static void onLoginFailed(string error) { PluginCallbacks.Later(() => loginFailedEvent?.Invoke(error)); }
	internal static void onRequestDidFinish(object result) { PluginCallbacks.Later(() => requestDidFinishEvent?.Invoke(result)); }
	internal static void onRequestDidFail(string error) { PluginCallbacks.Later(() => requestDidFailEvent?.Invoke(error)); }
}
