using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Marks a Vector2 member saved as "x|y" with the invariant culture.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class Vector2Attribute : Attribute
{
	public static string Serialize(Vector2 v)
	{
		return v.x.ToString("R", CultureInfo.InvariantCulture) + "|" + v.y.ToString("R", CultureInfo.InvariantCulture);
	}

	public static Vector2 Deserialize(string s)
	{
		string[] parts = s.Split('|');
		return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
	}
}
