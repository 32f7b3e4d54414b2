/*
 * Opens the mail composer filled with the localized newsletter address, subject and body when the
 * button reports a click.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class NewlettersButton : MonoBehaviour
{
	[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	public void OnButtonClicked()
	{
		EtceteraWrapper.showMailComposer(LocalizationManager.GetLocalizedText("NEWSLETTER_EMAIL").str, LocalizationManager.GetLocalizedText("NEWSLETTER_SUBJECT").str, LocalizationManager.GetLocalizedText("NEWSLETTER_BODY").str, true);
	}
}
