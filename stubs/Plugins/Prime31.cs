// Stand-in for the Prime31 Android plug-ins (AbstractManager, EtceteraAndroid, EtceteraAndroidManager):
// no device dialog; the open alert is remembered and the host or a test taps one of its buttons.
using System;
using UnityEngine;

namespace Prime31
{
	public class AbstractManager : MonoBehaviour { }
}

public static class EtceteraAndroid
{
	public static string alertTitle, alertMessage;
	/// <summary>The open alert's button labels; null when no alert is open.</summary>
	public static string[] alertButtons;

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		alertTitle = title;
		alertMessage = message;
		alertButtons = new[] { positiveButton, negativeButton };
	}

	internal static void Reset() { alertTitle = alertMessage = null; alertButtons = null; }
}

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;

	/// <summary>What the device reports when a button of the open alert is tapped.</summary>
	public static void alertButtonClicked(string positiveButton)
	{
		EtceteraAndroid.alertButtons = null;
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(positiveButton);
	}
}
