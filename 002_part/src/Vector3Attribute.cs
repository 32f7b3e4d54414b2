/*
 * Serialize joins the three components with '|' and Deserialize splits on '|' and parses them back
 * in the same x, y, z order, so a saved vector reads back unchanged.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Marks a Vector3 member saved as "x|y|z" with the invariant culture.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class Vector3Attribute : Attribute
{
	public static string Serialize(Vector3 v)
	{
		// The "R" format keeps enough digits for each float to parse back to the same value.
		return v.x.ToString("R", CultureInfo.InvariantCulture) + "|" + v.y.ToString("R", CultureInfo.InvariantCulture) + "|" + v.z.ToString("R", CultureInfo.InvariantCulture);
	}

	public static Vector3 Deserialize(string s)
	{
		string[] parts = s.Split('|');
		// Any parts after the third are ignored. Fewer than three parts throws
		// IndexOutOfRangeException, and an empty part throws FormatException.
		return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
	}
}
