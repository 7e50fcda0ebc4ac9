// Stand-in for the Chartboost ads plugin (Chartboost.CBManager): the interstitial events, raised on a later frame.
using System;

namespace Chartboost
{
	public static class CBManager
	{
		public static event Action<string> didFailToLoadInterstitialEvent;
		public static event Action<string> didCloseInterstitialEvent;

		internal static void Reset() { didFailToLoadInterstitialEvent = null; didCloseInterstitialEvent = null; }
		internal static void onDidFailToLoadInterstitial(string location) { PluginCallbacks.Later(() => didFailToLoadInterstitialEvent?.Invoke(location)); }
	}
}
