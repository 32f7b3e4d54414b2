/*
 * On click, opens a web view with two localized strings that are looked up by key in
 * LocalizationManager.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class FacebookButton : MonoBehaviour
{
	[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	public void OnButtonClicked()
	{
		EtceteraWrapper.showWebView(LocalizationManager.GetLocalizedText("FACEBOOK_PAGE_VIEW").str, LocalizationManager.GetLocalizedText("FACEBOOK_ADRESS").str);
	}
}
