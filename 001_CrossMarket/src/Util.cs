/*
 * Localisation, movie, view, browser and bundle-version bindings whose bodies do no platform work:
 * the localised string is an error marker built from the key, and the other calls return at once.
 */
using UnityEngine;

public static class WSLocaleBindings
{
	/// <summary>
	/// Discards the size output of the overload below.
	/// </summary>
	public static string GetLocalizedString(string key, string langCode)
	{
		int unused;
		return GetLocalizedString(key, out unused, langCode);
	}
    /// <summary>
    /// Always reports size 0 and ignores langCode; for example, key TITLE gives "%% ERROR TITLE
    /// %%".
    /// </summary>
    public static string GetLocalizedString(string key, out int size, string langCode)
    {
        size = 0;
        return "%% ERROR " + key + " %%";
    }
}

public static class WSMovieBindings
{
    public static void PlayMovie(string movieFile)
    {
    }
}

public static class WSUtils
{
    public static string GetBundleVersion()
    {
        return string.Empty;
    }
}

public static class WSViewBindings
{
    public static void ShowModalView(string controllerName)
    {
    }
	public static void OpenBrowser(string url)
	{
	}
}
