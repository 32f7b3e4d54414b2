using System.Globalization;
using UnityEngine;

public static class GuiUtils
{
    /// <summary>
    /// Non-digits are stripped before parsing. An empty field, or a value too large for int, keeps
    /// the previous value.
    /// </summary>
    public static int BuildTextLabelPair(string key, int val)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(key + ": ");
        string temp = GUILayout.TextField(val.ToString());
        int parsed;
        if (int.TryParse(StringUtils.ClearNonNumericInString(temp), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
            val = parsed;
        GUILayout.EndHorizontal();
        return val;
    }

    /// <summary>
    /// Uses the invariant culture for both ToString and parsing. Text that does not parse keeps the
    /// previous value.
    /// </summary>
    public static float BuildTextLabelPair(string key, float val)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(key + ": ");
        string temp = GUILayout.TextField(val.ToString(CultureInfo.InvariantCulture));
        float parsed;
        if (float.TryParse(StringUtils.ClearNonNumericInString(temp), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
            val = parsed;
        GUILayout.EndHorizontal();
        return val;
    }

    /// <summary>
    /// The key argument is unused; only labelname is shown. Text that does not parse keeps the
    /// previous value.
    /// </summary>
    public static int BuildTextLabelPair(string labelname, string key, int val)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(labelname + ": ");
        string temp = GUILayout.TextField(val.ToString());
        int parsed;
        if (int.TryParse(StringUtils.ClearNonNumericInString(temp), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
            val = parsed;
        GUILayout.EndHorizontal();
        return val;
    }

    public static string BuildTextLabelPair(string key, string val)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(key + ": ");
        val = GUILayout.TextField(val);
        GUILayout.EndHorizontal();

        return val;
    }

    public static string BuildTextLabelPair(string key, string val, GUILayoutOption options)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(key + ": ");
        val = GUILayout.TextField(val, options);
        GUILayout.EndHorizontal();

        return val;
    }

    /// <summary>
    /// Scales positions laid out for a 768-high screen. Example: yRes 1080 gives a scale of about
    /// 1.406.
    /// </summary>
    public static Vector2 ConvertToToolPosition(Vector2 pos, float yRes)
    {
        float scale = yRes / 768.0f;
        pos *= scale;
        return pos;
    }
}
