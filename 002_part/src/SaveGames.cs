/*
 * Rebuilds the whole save in memory at Init, and each record writes itself back through Write on
 * its own Save. Init makes fresh globals, reads Globals.txt into them, finds each profile by its
 * main file name, loads that profile's record, episode records and level in progress, then picks
 * the current profile by the stored index. Write and Read both walk a record's public instance
 * fields by reflection, so a new public field on a record class goes into its file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Loads and writes the save: one text file per record under persistentDataPath/Saves
/// (Globals.txt, Profile&lt;i&gt;.txt, Profile&lt;i&gt;.Gameplay.txt, Profile&lt;i&gt;.Episode.&lt;product&gt;.txt).
/// A record's public fields are written as "Name=value" lines, arrays of ints as "1,0,3", string
/// arrays and dictionaries as one "Name.key=value" line per entry.
/// </summary>
public static class SaveGames
{
    private static string Folder
    {
        get { return Path.Combine(Application.persistentDataPath, "Saves"); }
    }

    /// <summary>
    /// Reads the globals and every profile on disk; a fresh machine gets default globals and no
    /// profile.
    /// </summary>
    public static void Init()
    {
        SaveGameGlobals globals = new SaveGameGlobals();
        // Set before any reading: LoadProfile stores into SaveGameGlobals.Instance.Profiles, and
        // the Instance getter would call Init again while mInstance is still null.
        SaveGameGlobals.Instance = globals;
        globals.IsCorrupted = !Read(globals, "Globals.txt");
        if (Directory.Exists(Folder))
        {
            foreach (string path in Directory.GetFiles(Folder, "Profile*.txt"))
            {
                int index;
                // Strips the seven letters of "Profile"; NumberStyles.None accepts digits only, so
                // "Profile3.txt" gives 3 while "Profile3.Gameplay" leaves "3.Gameplay" and is
                // skipped, and each profile loads once, from its main file.
                if (int.TryParse(Path.GetFileNameWithoutExtension(path).Substring(7), NumberStyles.None, CultureInfo.InvariantCulture, out index))
                {
                    LoadProfile(index);
                }
            }
        }
        SaveGameProfile current;
        // TryGetValue leaves current null when no profile sits at the stored index, e.g. index 0
        // on a fresh machine.
        globals.Profiles.TryGetValue(globals.CurrentProfileIndex, out current);
        globals.CurrentProfile = current;
        GameAchievements.Init();
    }

    private static void LoadProfile(int index)
    {
        SaveGameProfile profile = new SaveGameProfile(string.Empty);
        profile.Index = index;
        profile.IsCorrupted = !Read(profile, profile.FileName(string.Empty));
        foreach (KeyValuePair<string, SaveGameProfileEpisode> episode in profile.Episodes)
        {
            // Only the product identifiers the profile constructor took from ProgressManager are
            // read; an episode file for any other product stays on disk unread.
            episode.Value.IsCorrupted = !Read(episode.Value, profile.FileName(".Episode." + episode.Key));
        }
        // An unreadable level in progress cannot be resumed.
        if (!Read(profile.Gameplay, profile.FileName(".Gameplay")))
        {
            // The gameplay record has no flag of its own, so its error marks the profile, and
            // GameSaved is reset so IsValidResume is false.
            profile.IsCorrupted = true;
            profile.Gameplay.Erase();
            profile.GameSaved = "None";
        }
        SaveGameGlobals.Instance.Profiles[index] = profile;
    }

    public static int GetCurrentProfile()
    {
        return SaveGameGlobals.Instance.CurrentProfileIndex;
    }

    /// <summary>
    /// An empty slot leaves no current profile until one is created there.
    /// </summary>
    public static void SetCurrentProfile(int index)
    {
        SaveGameProfile profile;
        SaveGameGlobals.Instance.Profiles.TryGetValue(index, out profile);
        // The index is stored even for an empty slot, and Save writes it to Globals.txt.
        SaveGameGlobals.Instance.CurrentProfileIndex = index;
        SaveGameGlobals.Instance.CurrentProfile = profile;
        SaveGameGlobals.Instance.Save();
        GameAchievements.Init();
    }

    public static void DeleteProfile(int index)
    {
        SaveGameGlobals.Instance.Profiles.Remove(index);
        if (SaveGameGlobals.Instance.CurrentProfileIndex == index)
        {
            SaveGameGlobals.Instance.CurrentProfile = null;
        }
        if (Directory.Exists(Folder))
        {
            // The dot after the index keeps other profiles out: for index 1 this matches
            // Profile1.txt and Profile1.Gameplay.txt but not Profile12.txt.
            foreach (string path in Directory.GetFiles(Folder, "Profile" + index + ".*"))
            {
                File.Delete(path);
            }
        }
    }

    internal static void Write(object record, string file)
    {
        StringBuilder sb = new StringBuilder();
        foreach (FieldInfo field in record.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object value = field.GetValue(record);
            // Only non-null entries are written, keyed by their array index
            // (GameStateBuildings.0=...), so the unused tail of a fixed-size array adds no lines.
            if (value is string[])
            {
                string[] entries = (string[])value;
                for (int i = 0; i < entries.Length; ++i)
                {
                    if (entries[i] != null)
                    {
                        AppendLine(sb, field.Name + "." + i, entries[i]);
                    }
                }
            }
            else if (value is Dictionary<string, string>)
            {
                foreach (KeyValuePair<string, string> entry in (Dictionary<string, string>)value)
                {
                    AppendLine(sb, field.Name + "." + entry.Key, entry.Value);
                }
            }
            else if (value is int[])
            {
                // An int array becomes one invariant-culture line, e.g. {1,0,3} gives "1,0,3".
                AppendLine(sb, field.Name, string.Join(",", Array.ConvertAll((int[])value, v => v.ToString(CultureInfo.InvariantCulture))));
            }
            else if (value is int || value is float || value is bool || value is string)
            {
                // Fields of any other type, such as Profiles, Episodes and Gameplay, are not
                // written here. A bool is written as "True" or "False", which Convert.ChangeType
                // reads back.
                AppendLine(sb, field.Name, Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }
        Directory.CreateDirectory(Folder);
        File.WriteAllText(Path.Combine(Folder, file), sb.ToString());
    }

    private static void AppendLine(StringBuilder sb, string key, string value)
    {
        // Backslash is escaped first so the backslashes added for line breaks are not doubled; a
        // value holding a line break stays on one line of the file.
        sb.Append(key).Append('=').Append(value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r")).Append('\n');
    }

    /// <summary>
    /// Fills the record's public fields from its file. A missing file keeps the defaults; returns
    /// false when a line names no field or holds a value that does not parse (that field keeps its
    /// value).
    /// </summary>
    private static bool Read(object record, string file)
    {
        string path = Path.Combine(Folder, file);
        if (!File.Exists(path))
        {
            return true;
        }
        bool valid = true;
        foreach (string line in File.ReadAllLines(path))
        {
            if (line.Length == 0)
            {
                continue;
            }
            try
            {
                // A line without '=' gives -1 here and Substring throws, which the catch counts as
                // an unreadable line.
                int equal = line.IndexOf('=');
                string key = line.Substring(0, equal);
                string value = Regex.Unescape(line.Substring(equal + 1));
                int dot = key.IndexOf('.');
                // A dotted key names its field by the part before the first dot; an unknown name
                // gives a null field, and GetValue then throws into the catch.
                FieldInfo field = record.GetType().GetField(dot < 0 ? key : key.Substring(0, dot));
                object current = field.GetValue(record);
                if (dot >= 0 && current is string[])
                {
                    ((string[])current)[int.Parse(key.Substring(dot + 1), CultureInfo.InvariantCulture)] = value;
                }
                else if (dot >= 0 && current is Dictionary<string, string>)
                {
                    ((Dictionary<string, string>)current)[key.Substring(dot + 1)] = value;
                }
                else if (current is int[])
                {
                    // A shorter list keeps the defaults past its end; a longer one is cut.
                    int[] values = (int[])current;
                    string[] parts = value.Split(',');
                    for (int i = 0; i < parts.Length && i < values.Length; ++i)
                    {
                        // A saved "1,x" sets values[0] to 1, then int.Parse throws on "x" and the
                        // later entries keep their values.
                        values[i] = int.Parse(parts[i], CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    // Invariant culture here means "0.5" parses as a float whatever the device
                    // locale.
                    field.SetValue(record, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Unreadable save line in " + file + ": " + line + " (" + e.Message + ")");
                // Reading goes on after a bad line, so one bad entry does not discard the rest of
                // the file.
                valid = false;
            }
        }
        return valid;
    }
}
