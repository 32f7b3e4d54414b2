/*
 * On click, toggles the SocialPanelScroller on the same GameObject, which must be present.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class SocialButton : MonoBehaviour
{
	[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	public void OnButtonClicked()
	{
		base.gameObject.GetComponent<SocialPanelScroller>().TogglePanel();
	}
}
