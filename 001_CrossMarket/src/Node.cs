/*
 * Defines named, typed values in a chain where an int node is also a float node and a float node
 * is also a bool node, so one object can be read at several types. Each node gives its value as
 * culture-invariant text. Each node writes itself as the char 'N', the index of its name in a
 * shared name list, a type letter, and then the raw value.
 */
using System.Globalization;
using System.IO;

public class IntNode : FloatNode
{
	public int intValue;
	/// <summary>
	/// For val 5, floatValue becomes 5 and boolValue true, because the float constructor sets
	/// boolValue to val != 0.
	/// </summary>
	public IntNode(string n, int val)
		: base(n, val)
	{
		intValue = val;
	}
	public override string value
	{
		get
		{
			return intValue.ToString(CultureInfo.InvariantCulture);
		}
	}
	public override void WriteBinary(BinaryWriter bw, System.Collections.Generic.IList<string> nameMap)
	{
		bw.Write('N');
		// IndexOf gives -1 when the name is not in nameMap, and that -1 is written as is.
		bw.Write(nameMap.IndexOf(name));
		bw.Write('i');
		bw.Write(intValue);
	}
}
public class FloatNode : BoolNode
{
	public float floatValue;
	/// <summary>
	/// A value of 0 or 0.0 makes boolValue false, and any other value makes it true.
	/// </summary>
	public FloatNode(string n, float val)
		: base(n, val != 0)
	{
		floatValue = val;
	}
	public override string value
	{
		get
		{
			return floatValue.ToString(CultureInfo.InvariantCulture);
		}
	}
	public override void WriteBinary(BinaryWriter bw, System.Collections.Generic.IList<string> nameMap)
	{
		bw.Write('N');
		bw.Write(nameMap.IndexOf(name));
		bw.Write('f');
		bw.Write(floatValue);
	}
}
public class BoolNode : ValueNode
{
	public bool boolValue;
	public BoolNode(string n, bool val)
		: base(n)
	{
		boolValue = val;
	}
	public override string value
	{
		get
		{
			return boolValue.ToString(CultureInfo.InvariantCulture);
		}
	}
	public override void WriteBinary(BinaryWriter bw, System.Collections.Generic.IList<string> nameMap)
	{
		bw.Write('N');
		bw.Write(nameMap.IndexOf(name));
		bw.Write('b');
		bw.Write(boolValue);
	}
}
public class StringNode : ValueNode
{
	public string stringValue;
	public StringNode(string n, string val)
		: base(n)
	{
		stringValue = val;
	}
	public override string value
	{
		get
		{
			return stringValue;
		}
	}
	public override void WriteBinary(BinaryWriter bw, System.Collections.Generic.IList<string> nameMap)
	{
		bw.Write('N');
		bw.Write(nameMap.IndexOf(name));
		bw.Write('s');
		// BinaryWriter writes the string with a length prefix ahead of its characters.
		bw.Write(stringValue);
	}
}
