// Stand-in for Prime31's Etcetera Android plugin (EtceteraAndroid): native alerts are logged.
using UnityEngine;

public static class EtceteraAndroid
{
	public static void showAlert2(string title, string message, string buttonTitle)
	{
		Debug.Log("EtceteraAndroid alert: " + title + " | " + message + " [" + buttonTitle + "]");
	}
}
