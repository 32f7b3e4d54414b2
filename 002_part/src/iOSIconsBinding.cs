/*
 * Each of the three queries returns false unconditionally.
 */
using UnityEngine;

public static class iOSIconsBinding
{
	public static bool MustShowRating()
	{
		return false;
	}

	public static bool MustShowTellAFriend()
	{
		return false;
	}

	public static bool MustShowNewsletterSubscriptionButton()
	{
		return false;
	}
}
