using System.Collections.Generic;
using System;
using UnityEngine;
using System.IO;
using System.Text;
using System.Globalization;

public class ConfigManager
{
    private const string SectionColName = "(Section)";

    #region Public methods

    /// <summary>
    /// Data longer than six bytes that starts with "BINARY" is parsed as binary; exactly "BINARY"
    /// is parsed as text.
    /// </summary>
    public static List<Node> getConfig(TextAsset textAsset)
    {
        // Try to detect that this is a binary config being passed in as a string
        if (textAsset.bytes.Length > 6 &&
            Encoding.ASCII.GetString(textAsset.bytes, 0, 6) == "BINARY")
        {
            return getConfig(textAsset.bytes);
        }
        else
        {
            return getConfig(textAsset.text);
        }
    }

    /// <summary>
    /// Layout: a 7-byte header, an Int32 name count, length-prefixed names, then nodes of type
    /// char, Int32 name index and, for 'N', a value-type char and the value.
    /// </summary>
    public static List<Node> getConfig(byte[] configBytes)
    {
        List<Node> data = new List<Node>();

        MemoryStream ms = new MemoryStream(configBytes);
        BinaryReader reader = new BinaryReader(ms);

        // Skip "BINARY\xFF"
        reader.ReadBytes(7);

        int nameCount = reader.ReadInt32();
        List<string> nameMap = new List<string>(nameCount);
        for (int i = 0; i < nameCount; ++i)
        {
            nameMap.Add(reader.ReadString());
        }

        // Data that ends partway through a node throws EndOfStreamException.
        while (ms.Position < ms.Length)
        {
            char nodeType = reader.ReadChar();
            int nameIndex = reader.ReadInt32();
            // An index outside the name table throws ArgumentOutOfRangeException.
            string name = nameMap[nameIndex];

            switch (nodeType)
            {
                case 'S':
                    data.Add(new BeginSectionNode(name));
                    break;

                case 'E':
                    data.Add(new EndSectionNode(name));
                    break;

                case 'N':
                    char valueType = reader.ReadChar();
                    switch (valueType)
                    {
                        case 'i':
                            int iv = reader.ReadInt32();
                            data.Add(new IntNode(name, iv));
                            break;

                        case 'f':
                            float fv = reader.ReadSingle();
                            data.Add(new FloatNode(name, fv));
                            break;

                        case 'b':
                            bool bv = reader.ReadBoolean();
                            data.Add(new BoolNode(name, bv));
                            break;

                        case 's':
                            string sv = reader.ReadString();
                            data.Add(new StringNode(name, sv));
                            break;

                        default:
                            Debug.LogError("Unknown value node type: " + valueType);
                            break;
                    }
                    break;

                default:
                    Debug.LogError("Unknown node type: " + nodeType);
                    break;
            }
        }

        return data;
    }

    /// <summary>
    /// Lines are "NAME = value", "[SECTION]" or "[END_SECTION]"; a null or empty string gives an
    /// empty list.
    /// </summary>
    public static List<Node> getConfig(string configText)
    {
        List<Node> nodeList = new List<Node>();

        if (String.IsNullOrEmpty(configText))
        {
            return nodeList;
        }

        // A trailing '\r' from CRLF files is removed by the Trim below.
        string[] lines = configText.Split('\n');
        char[] delim = { '=' };
        foreach (string line in lines)
        {
            // The limit of 2 lets values contain '=': "a=b=c" gives name "a" and value "b=c".
            string[] lineSplit = line.Split(delim, 2);
            for (int i = 0; i < lineSplit.Length; i++)
                lineSplit[i] = lineSplit[i].Trim();

            if (String.IsNullOrEmpty(lineSplit[0])) //empty line
                continue;

            if (lineSplit[0][0] == '[') //start tag
            {
                // The first and last characters are dropped, so "[LEVEL]" gives "LEVEL"; a lone
                // "[" throws ArgumentOutOfRangeException.
                string tag = lineSplit[0].Substring(1, lineSplit[0].Length - 2);

                // "[END_LEVEL]" closes the section named "LEVEL".
                if (tag.Length >= 4 && tag.Substring(0, 4) == "END_")
                {
                    nodeList.Add(new EndSectionNode(tag.Substring(4)));
                }
                else
                {
                    nodeList.Add(new BeginSectionNode(tag));
                }
            }
            else if (lineSplit.Length < 2)
            {
                // A line without '=' becomes a string node with an empty value.
                nodeList.Add(new StringNode(lineSplit[0], String.Empty));
            }
            else
            {
                int? intVal;
                float? floatVal;
                bool? boolVal;
                string stringVal;

                ParseType(lineSplit[1], out intVal, out floatVal, out boolVal, out stringVal);

                // ParseType sets exactly one of these, so each line adds one node.
                if (intVal.HasValue)
                {
                    nodeList.Add(new IntNode(lineSplit[0], intVal.Value));
                }
                if (floatVal.HasValue)
                {
                    nodeList.Add(new FloatNode(lineSplit[0], floatVal.Value));
                }
                if (boolVal.HasValue)
                {
                    nodeList.Add(new BoolNode(lineSplit[0], boolVal.Value));
                }
                if (stringVal != null)
                {
                    nodeList.Add(new StringNode(lineSplit[0], stringVal));
                }
            }
        }
        return nodeList;
    }

	private static byte[] StrToByteArray(string str)
	{
		System.Text.UTF8Encoding  encoding=new System.Text.UTF8Encoding();
		return encoding.GetBytes(str);
	}

	public static void saveConfig(IList<Node> data, string filename)
	{
		TextWriter tw = new StreamWriter(filename);
		saveConfigText(data, tw);
		tw.Close();
	}

    public static void saveConfigText(IList<Node> data, TextWriter tw)
    {
        // Always use the same line endings so it's consistent
        tw.NewLine = "\r\n";

        // Start indent at 0
        int indent = 0;
        foreach (var node in data)
        {
            // indent is passed by ref so begin and end nodes can nest the output by three spaces
            // per level.
            tw.WriteLine(node.ToTextConfig(ref indent));
        }
    }

    public static void saveConfigBinary(IList<Node> data, string filename)
    {
        BinaryWriter bw = new BinaryWriter(File.Create(filename));
        saveConfigBinary(data, bw);
        bw.Flush();
        bw.Close();
    }

    public static void saveConfigBinary(IList<Node> data, BinaryWriter bw)
    {
        // The six chars are written as single UTF-8 bytes; with 0xFF they form the 7-byte header
        // the reader skips.
        bw.Write("BINARY".ToCharArray());
        bw.Write((byte)0xFF);

        // Write out a map with each of the node names in it so they don't appear 
        // hundreds of times in the file.
        var nameMap = new List<string>();
        // The table keeps first-appearance order, and each node's index refers to a position in
        // it.
        foreach (var item in data)
        {
            if (nameMap.Contains(item.name))
                continue;
            nameMap.Add(item.name);
        }
        bw.Write(nameMap.Count);
        foreach (var item in nameMap)
        {
            bw.Write(item);
        }
        foreach (var node in data)
        {
            node.WriteBinary(bw, nameMap);
        }
    }

	/// <summary>
	/// Writes a header row of "(Section)" and every distinct value name, then one row per section,
	/// with each cell followed by the separator.
	/// </summary>
	public static void saveConfigCSV(IList<Node> data, TextWriter tw, string separator)
	{
		// Always use the same line endings so it's consistent
		tw.NewLine = "\r\n";

		// Start with the first column being for the section names
		tw.Write(string.Format("{0}{1}",SectionColName,separator));

		// Find the names of all the value nodes we have
		List<string> names = new List<string>();
		foreach (var node in data)
		{
			if (!(node is ValueNode))
				continue;
			if (names.Contains(node.name))
				continue;
			names.Add(node.name);

			// Write out the name of the value node as a heading
			tw.Write(string.Format("{0}{1}",node.name,separator));
		}

		// Keep track of the values that are in the current section the same order as the section names
		Dictionary<string, string> currentSection = new Dictionary<string, string>();
		foreach (var node in data)
		{
			if (node is BeginSectionNode)
			{
				// Check that the this is the first time the start node is hit since we're not doing a nested config
				if (currentSection.Count != 0)
					Debug.LogWarning("CSV does not support nested configs, data WILL be lost!");

				// Begin of section, just write out the name
				tw.WriteLine();
				// Values that come before the first section are carried into that section's row.
				tw.Write(string.Format("{0}{1}",node.name,separator));
			}
			else if (node is EndSectionNode)
			{
				// End of section, dump all the values we the in same order as the heading row
				foreach (var name in names)
				{
					// If the config section didn't contain the value node we use a blank string
					tw.Write(string.Format("{0}{1}",(currentSection.ContainsKey(name) ? currentSection[name] : ""), separator));
				}
				// A section's values are written only when its end node arrives.
				currentSection.Clear();
			}
			else
			{
				// Value node, keep track of it so that we output in the same order to each row
				ValueNode vnode = node as ValueNode;
				// A repeated name in one section keeps only its last value.
				currentSection[vnode.name] = vnode.value;
			}
		}
	}

    private static void ParseType(
        string val,
        out int? intVal,
        out float? floatVal,
        out bool? boolVal,
        out String stringVal
        )
    {
        bool isFloat = false;
        bool isInt = false;
        bool isBool = false;

        float floatResult;
        int intResult;
        bool boolResult = false;

        intVal = null;
        floatVal = null;
        boolVal = null;
        stringVal = null;

        // Float parsing runs first so that an int is chosen only when both readings agree.
        isFloat = Single.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out floatResult);
        isInt = Int32.TryParse(val, NumberStyles.Integer, CultureInfo.InvariantCulture, out intResult);

        // not officially a bool so check a bit harder:
        if (val.ToLower() == "true" || val.ToLower() == "yes")
        {
            isBool = true;
            boolResult = true;
        }
        if (val.ToLower() == "false" || val.ToLower() == "no")
        {
            isBool = true;
            boolResult = false;
        }

        // "3" gives int 3, "3.5" gives float 3.5, and "1e3" gives float 1000 because Integer style
        // rejects exponents.
        if (isInt && isFloat && floatResult == (float)intResult)
        {
            intVal = intResult;
        }
        else if (isFloat)
        {
            floatVal = floatResult;
        }
        else if (isBool)
        {
            boolVal = boolResult;
        }
        else
        {
            stringVal = val;
        }
    }
    #endregion
}
