// Stand-in for the Prime31 Etcetera plugin's dialogs (activity view, alerts, prompts, mail, web view): logs what it is asked.
using System;
using UnityEngine;

public static class EtceteraWrapper
{
	// Raised with the text a player types into a prompt; this build shows no prompt, so it never fires.
	public static event Action<string> promptFinishedWithTextEvent;

	public static void showActivityView(string label, bool disableUserInteraction)
	{
		Debug.Log("EtceteraWrapper.showActivityView: " + label + " (blocking: " + disableUserInteraction + ")");
	}

	public static void hideActivityView()
	{
		Debug.Log("EtceteraWrapper.hideActivityView");
	}

	public static void showAlertWithTitleMessageAndButton(string title, string message, string buttonTitle)
	{
		Debug.Log("EtceteraWrapper.showAlert: " + title + " | " + message + " | [" + buttonTitle + "]");
	}

	public static void showField(string title, string message, string placeholder, string text, string okButton, string cancelButton)
	{
		Debug.Log("EtceteraWrapper.showField: " + title + " | " + message + " | " + placeholder + " | " + text + " | [" + okButton + "] [" + cancelButton + "]");
	}

	// No mail client is reachable from this build.
	public static bool isEmailAvailable()
	{
		return false;
	}

	public static void showMailComposer(string toAddress, string subject, string body, bool isHTML)
	{
		Debug.Log("EtceteraWrapper.showMailComposer: to " + toAddress + " | " + subject + " | " + body + " (html: " + isHTML + ")");
	}

	public static void showWebView(string title, string url)
	{
		Debug.Log("EtceteraWrapper.showWebView: " + title + " " + url);
	}
}
