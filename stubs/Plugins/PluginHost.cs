// The host's hook for the plugin stand-ins (tests and the start): puts every stand-in back as in a new process; src/ calls none of it.
public static class PluginHost
{
	public static void Reset()
	{
		GoogleIABManager.Reset();
		GPGManager.Reset();
		TwitterManager.Reset();
		Chartboost.CBManager.Reset();
		EtceteraAndroidManager.Reset();
		GoogleIAB.Reset();
		EtceteraAndroid.Reset();
		PlayGameServices.Reset();
		TwitterAndroid.Reset();
		FacebookService.Reset();
		KISSmetricsAPI.Reset();
	}
}
