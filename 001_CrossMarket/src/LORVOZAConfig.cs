/*
 * Offers a static typed key-value API whose setters discard their input and whose getters never
 * read any storage. The overloads that take a default return that default, and the others return
 * false, 0 or an empty string, whatever the key. AppleDemoBuild is fixed at false and isIpadMode
 * at true.
 */
using UnityEngine;

public static class LORVOZAConfig {
    public static void SetBool(string key, bool value) {
    }

    public static void SetInt(string key, int value) {
    }

    public static void SetString(string key, string value) {
    }

    public static bool GetBool(string key, bool defaultValue) {
        return defaultValue;
    }

    public static int GetInt(string key, int defaultValue) {
        return defaultValue;
    }

    public static string GetString(string key, string defaultValue) {
        return defaultValue;
    }

    public static bool GetBool(string key) {
        return false;
    }

    public static int GetInt(string key) {
        return 0;
    }

    public static string GetString(string key) {
        return string.Empty;
    }

    public static bool AppleDemoBuild {
        get { return false; }
    }

    public static bool isIpadMode {
        get { return true; }
    }
}
