// Stand-in for the Chartboost ads plugin (Chartboost.CBBinding): no ad ever loads (CBManager reports it), so the game goes on.
using UnityEngine;

namespace Chartboost
{
	public static class CBBinding
	{
		public static void init()
		{
			Debug.Log("CBBinding.init");
		}

		public static void cacheInterstitial(string location)
		{
			CBManager.onDidFailToLoadInterstitial(location);
		}

		public static void showInterstitial(string location)
		{
			CBManager.onDidFailToLoadInterstitial(location);
		}

		public static bool onBackPressed()
		{
			return false;
		}
	}
}
