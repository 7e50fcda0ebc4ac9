// Stand-in for Prime31's Etcetera plugin manager (EtceteraAndroidManager): the alert button event.
using System;

public class EtceteraAndroidManager : Prime31.AbstractManager
{
	public static event Action<string> alertButtonClickedEvent;

	internal static void Reset() { alertButtonClickedEvent = null; }
	internal static void onAlertButtonClicked(string button) { if (alertButtonClickedEvent != null) alertButtonClickedEvent(button); }
}
