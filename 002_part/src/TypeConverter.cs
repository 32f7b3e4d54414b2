using System;
using System.Globalization;

/// <summary>
/// Turns saved text back into a value of the given type, boxed as that type. Enums are read by
/// name or number, so "(int)ConvertType(s, typeof(SomeEnum))" unboxes to the enum's value.
/// Numbers use the invariant culture.
/// </summary>
public static class TypeConverter
{
	public static object ConvertType(object value, Type type)
	{
		string s = Convert.ToString(value, CultureInfo.InvariantCulture);

		if (type == typeof(string))
		{
			return s;
		}

		if (type.IsEnum)
		{
			return Enum.Parse(type, s.Trim(), true);
		}

		if (type == typeof(bool))
		{
			// Bools are saved with ToString ("True"/"False"); a number counts as true when nonzero.
			int number;
			if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
			{
				return number != 0;
			}
			return bool.Parse(s.Trim());
		}

		return Convert.ChangeType(s.Trim(), type, CultureInfo.InvariantCulture);
	}
}
