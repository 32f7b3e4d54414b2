/*
 * Turns translation text into a dictionary from string ID to text plus font size. It reads two
 * formats: a multi-line one where each entry begins with a header line starting with ';', and a
 * one-entry-per-line one loaded from external data by file name. Both formats drop entries tagged
 * only for the other platform, keep the first of any duplicate keys and log the rest. They finally
 * point keys that carry a platform substitute at another key's entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System;
using System.Globalization;

public class LprojParser 
{
	private enum TranslationValues
	{
		Key = 0,
		FontSize = 1,
		Modifier = 2,
		ReferenceText = 3
	}
	
	/// <summary>
	/// Private constructor, so the class is used only through its static methods.
	/// </summary>
	private LprojParser () {}

    public static Dictionary<string, StringSizePair> ParseLORVOZAFormatWithFile(string fileContent)
    {
        Dictionary<string, StringSizePair> dict = new Dictionary<string,StringSizePair>();
        Dictionary<string, string> substitutes = new Dictionary<string, string>();

        dict.Clear();

        try
        {
            string[] entries;
            string[] tmp;
            // Entries start with ';' at the beginning of a line. Splitting on newline plus ';'
            // gives one chunk per entry with its ';' removed, except the first chunk, whose ';'
            // TrimStart removes.
            Regex regex = new Regex("\\n;");

            entries = regex.Split(fileContent);

            foreach (string entry in entries)
            {
                // The header is 'key|size|modifiers|…' and only its first three fields are read.
                // Splitting the whole chunk keeps body text out of these fields only while the
                // header has a field after the modifiers.
                tmp = entry.TrimStart(';').Split('|');
                string useStr;

                // The header line is skipped and the rest is the body; for example,
                // 'Hello\r\nworld\r\n' becomes 'Hello@@world' after the steps below, with the
                // outer '@' trim dropping leading and trailing breaks.
                StringReader textStream = new StringReader(entry);
                textStream.ReadLine();
                useStr = textStream.ReadToEnd();
                // replace line breaks with @@
                useStr = useStr.Replace("\n", "@@");
                // get rid of any returns
                useStr = useStr.Replace("\r", string.Empty);
                // and trim the at symbols
                useStr = useStr.Trim().Trim(new char[] { '@' });

                // A missing or non-numeric size throws. The outer catch then ends the whole parse,
                // returning only the entries added so far and applying no substitutions.
                int fontsize = int.Parse(tmp[1], (IFormatProvider)CultureInfo.InvariantCulture);
                string[] parameters = tmp[2].Split(' ');
                string substitute = null;

                bool requirement_IOS = false;
                bool requirement_PC = false;
                // On PC/Mac an 'IOS' tag marks the entry for the other platform and 'PC' marks it
                // for this one; elsewhere the roles swap, so requirement_IOS means the other
                // platform and requirement_PC this one. 'U' uppercases the body, and 'PC:KEY' or
                // 'IOS:KEY' names a substitute key for this platform.
                foreach (string modifier in parameters)
                {
                    if (modifier == "U")
                    {
                        useStr = useStr.ToUpper();
                    }
                    if (PlatformConfig.IsPCMac)
                    {
                        if (modifier == "IOS")
                        {
                            requirement_IOS = true;
                        }
                        if (modifier == "PC")
                        {
                            requirement_PC = true;
                        }
                        if (modifier.StartsWith("PC:"))
                        {
                            substitute = modifier.Split(new char[] { ':' }, 2)[1];
                        }
                    }
                    else
                    {
                        if (modifier == "PC")
                        {
                            requirement_IOS = true;
                        }
                        if (modifier == "IOS")
                        {
                            requirement_PC = true;
                        }
                        if (modifier.StartsWith("IOS:"))
                        {
                            substitute = modifier.Split(new char[] { ':' }, 2)[1];
                        }
                    }
                }
                // An entry is skipped only when tagged for the other platform alone; one with both
                // tags or with neither is kept. For example, on PC/Mac, 'IOS' drops it and 'IOS
                // PC' keeps it.
                if (requirement_IOS && !requirement_PC)
                {
                    continue;
                }

                // The substitute is recorded even when the key later turns out to be a duplicate.
                // If a key gets a second substitute, the first one is kept.
                if (substitute != null)
                {
                    try {
                        substitutes.Add(tmp[0], substitute);
                    } catch {
                        Debug.LogError("Duplicate Key with 'substitute' (" + tmp[0] + ")");
                    }
                }
                
                StringSizePair thisline = new StringSizePair(useStr, fontsize);

                // On a duplicate key the first entry stays, and the log says whether the two texts
                // match.
                try
                {
                    dict.Add(tmp[0], thisline);
                }
                catch
                {
                    if (dict[tmp[0]].str == thisline.str) {
                        Debug.LogError("Duplicate Key (" + tmp[0] + ") - SAME TEXT\n" + dict[tmp[0]].str);
                    } else {
                        Debug.LogError("Duplicate Key (" + tmp[0] + ") - DIFFERENT TEXT\n1st Text : " + dict[tmp[0]].str + "\n2nd Text : " + thisline.str);
                    }
                }
            }
            
            // All targets are read before any redirect is written, so the result does not depend
            // on enumeration order and chains are not followed: with A to B and B to C, A gets B's
            // own text. A target that does not exist leaves the key with its own text.
            Dictionary<string, StringSizePair> substitutes2 = new Dictionary<string, StringSizePair>();
            foreach (KeyValuePair<string, string> kvp in substitutes)
            {
                if (!dict.ContainsKey(kvp.Value))
                {
                    continue;
                }
                substitutes2[kvp.Key] = dict[kvp.Value];
            }
            foreach (KeyValuePair<string, StringSizePair> kvp in substitutes2)
            {
                dict[kvp.Key] = kvp.Value;
            }
        }
        catch (Exception e)
        {
            Debug.Log("Exception: " + e.ToString());
        }
        return dict;
    }
	
	/// <summary>
	/// One entry per line: "\"KEY\" = \"size|modifiers|text\";". Unlike the LORVOZA parser, a bad
	/// line is logged and skipped, and line breaks are not converted.
	/// </summary>
	public static Dictionary<string, StringSizePair> ParseLprojWithFile ( string filename )
	{
		Dictionary<string, StringSizePair> dict = new Dictionary<string, StringSizePair>();
		Dictionary<string, string> substitutes = new Dictionary<string, string>();

		dict.Clear();
		
		try
		{
			// The whole file is read through ExternalData; a failure there is caught by the outer
			// handler, and an empty table is returned.
			using (StringReader textStream = new StringReader(ExternalData.LoadTextFromExternalData(filename)))
			{
				string line;
				while ((line = textStream.ReadLine()) != null)
				{
					try
					{
						// Example: '"HELLO" = "24|U|Hi there";' yields key HELLO and value
						// '24|U|Hi there'. Splitting only at the first '=' lets the value itself
						// contain '='.
						string[] keyAndValue = line.Split(new char[] { '=' }, 2);
						keyAndValue[0] = keyAndValue[0].Trim().Trim(new char[] { '"' });
						keyAndValue[1] = keyAndValue[1].Replace("\\\"", "\"");
						keyAndValue[1] = keyAndValue[1].Trim().TrimEnd(new char[] { ';' });
						keyAndValue[1] = keyAndValue[1].Trim(new char[] { '"' });
						
						// The limit of 3 keeps any '|' inside the text: '24|U|a|b' gives size 24,
						// modifier 'U' and text 'a|b', which is then uppercased to 'A|B'.
						string[] translation = keyAndValue[1].Split(new char[] { '|' }, 3);
						
						int fontSize = int.Parse(translation[0], (IFormatProvider)CultureInfo.InvariantCulture);
						string[] parameters = translation[1].Split(' ');
						string useStr = translation[2];
						string substitute = null;
						
						bool requirement_IOS = false;
						bool requirement_PC = false;
						// Same platform tags as in the multi-line format: a tag for the other
						// platform alone removes the line, and 'PC:' or 'IOS:' names the
						// substitute key for this platform.
						foreach (string modifier in parameters) {
							if (modifier == "U") {
								useStr = useStr.ToUpper();
							}
							if (PlatformConfig.IsPCMac) {
								if (modifier == "IOS") {
									requirement_IOS = true;
								}
								if (modifier == "PC") {
									requirement_PC = true;
								}
								if (modifier.StartsWith("PC:")) {
									substitute = modifier.Split(new char[] { ':' }, 2)[1];
								}
							} else {
								if (modifier == "PC") {
									requirement_IOS = true;
								}
								if (modifier == "IOS") {
									requirement_PC = true;
								}
								if (modifier.StartsWith("IOS:")) {
									substitute = modifier.Split(new char[] { ':' }, 2)[1];
								}
							}
						}
						if (requirement_IOS && !requirement_PC) {
							continue;
						}
						
						
						if (substitute != null) {
							try {
								substitutes.Add(keyAndValue[0], substitute);
							} catch {
								Debug.LogError("Duplicate Key with 'substitute' (" + keyAndValue[0] + ")");
							}
						}
						
						StringSizePair p = new StringSizePair(useStr, fontSize);

						try
						{
							dict.Add(keyAndValue[0], p);
						}
						catch
						{
							if (dict[keyAndValue[0]].str == p.str) {
								Debug.LogError("Duplicate Key (" + keyAndValue[0] + ") - SAME TEXT\n" + dict[keyAndValue[0]].str);
							} else {
								Debug.LogError("Duplicate Key (" + keyAndValue[0] + ") - DIFFERENT TEXT\n1st Text : " + dict[keyAndValue[0]].str + "\n2nd Text : " + p.str);
							}
						}
					}
					catch ( Exception e )
					{
						// Blank lines also end up here, because a line without '=' makes
						// keyAndValue[1] throw.
						Debug.LogWarning("Exception: " + e.ToString());
					}
				}
				// Same two-pass substitution as the LORVOZA parser.
				Dictionary<string, StringSizePair> substitutes2 = new Dictionary<string, StringSizePair>();
				foreach (KeyValuePair<string, string> kvp in substitutes) {
					if (!dict.ContainsKey(kvp.Value)) {
						continue;
					}
					substitutes2[kvp.Key] = dict[kvp.Value];
				}
				foreach (KeyValuePair<string, StringSizePair> kvp in substitutes2) {
					dict[kvp.Key] = kvp.Value;
				}
			}
		}
		catch ( Exception e )
		{
			Debug.Log("Exception: " + e.ToString());
		}
		return dict;
	}
}
