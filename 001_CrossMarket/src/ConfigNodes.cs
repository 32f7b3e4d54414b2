/*
 * Defines the nodes of a flat config list: section begin and end markers and value nodes. Each
 * node can render itself as an indented text line or as a binary record. Binary records refer to
 * names by their index in a name list supplied by the writer.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Globalization;

public abstract class Node
{
    public Node(string n)
    {
        // Names are upper-cased invariantly, so "speed" and "SPEED" become the same name.
        name = n.ToUpper(CultureInfo.InvariantCulture);
    }

    public string name { get; private set; }

    public abstract string ToTextConfig ( ref int indent );
    public abstract void WriteBinary(BinaryWriter bw, IList<string> nameMap);
}

public class BeginSectionNode : Node
{
    public BeginSectionNode(string n)
        : base(n)
    {
    }

    public override string ToTextConfig(ref int indent)
    {
        string ret = String.Empty.PadLeft(indent) + "[" + name + "]";
        // Content after a begin tag is indented three more spaces until the matching end tag.
        indent += 3;
        return ret;
    }

    public override void WriteBinary(BinaryWriter bw, IList<string> nameMap)
    {
        bw.Write('S');
        // Writes the marker char and then the index; a name missing from the map gives -1.
        bw.Write(nameMap.IndexOf(name));
    }
}

public class EndSectionNode : Node
{
    public EndSectionNode(string n)
        : base(n)
    {
    }

    public override string ToTextConfig(ref int indent)
    {
        // Decrements before padding so the end tag lines up with its begin. A section opened at
        // indent 0 writes "[A]", its values pad 3, and "[END_A]" returns to 0 with an extra blank
        // line.
        indent -= 3;
        return (String.Empty.PadLeft(indent) + "[END_" + name + "]\n");
    }

    public override void WriteBinary(BinaryWriter bw, IList<string> nameMap)
    {
        bw.Write('E');
        bw.Write(nameMap.IndexOf(name));
    }
}

//Base implementation used by all value nodes (Strings, ints, floats, and bools)
public abstract class ValueNode : Node
{
    public ValueNode(string n)
        : base(n)
    {
    }

    public override string ToTextConfig(ref int indent)
    {
        return (String.Empty.PadLeft(indent) + name + " = " + value);
    }

    public override void WriteBinary(BinaryWriter bw, IList<string> nameMap)
    {
        // Only the marker and name index are written here; the value bytes are not.
        bw.Write('N');
        bw.Write(nameMap.IndexOf(name));
    }

    //this is the value converted to a string
    public abstract string value { get; }
}
