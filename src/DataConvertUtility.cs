/*
 * Converts values of a fixed set of types to and from invariant-culture strings through a registry
 * of Convertor entries keyed by exact Type. The static constructor fills the registry with
 * primitives, Unity vector and Rect types, two id types, DateTime, TimeSpan and Color?. Callers
 * fetch an entry with TryGetConvertor and use its From and To delegates. The built-in parsing
 * delegates return the type's zero or default value when TryParse fails rather than reporting an
 * error. DateTime values travel as whole Unix seconds through the two timestamp helpers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class DataConvertUtility
{
	/// <summary>
	/// One registry entry: From takes a boxed value of the registered type and returns its string
	/// form, and To parses such a string back into a boxed value. InnerType is set only on the id,
	/// DateTime, TimeSpan and Color? entries and names the type their string form holds, e.g. long
	/// for DateTime's Unix seconds.
	/// </summary>
	public class Convertor
	{
		public Type InnerType;
		public Func<object, string> From;
		public Func<string, object> To;
	}

	/// <summary>
	/// Keyed by exact Type, so Color and Color? are separate keys and a subclass finds no entry
	/// registered for its base.
	/// </summary>
	private static readonly Dictionary<Type, Convertor> convertors = new Dictionary<Type, Convertor>();
	/// <summary>
	/// Only the space character separates vector and Rect components; a tab or comma stays inside a
	/// token and makes that token's parse fail.
	/// </summary>
	private static char[] splitChars = new char[] { ' ' };
	/// <summary>
	/// Kind Utc matters: DateTimeToUnixTimestamp subtracts this from a UTC time, and
	/// UnixTimeStampToDateTime builds its results from it.
	/// </summary>
	public static readonly DateTime UnixStartTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	static DataConvertUtility()
	{
		var type = typeof(string);
		RegisterConvertor(type, new Convertor
		{
			From = (o) => { return (string)o; },
			To = (o) => { return o; },
		});

		type = typeof(bool);
		// Writes lowercase "true"/"false"; bool.TryParse reads either case, and any other text
		// becomes false.
		RegisterConvertor(type, new Convertor
		{
			From = (o) => { return ((bool)o).ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture); },
			To = (o) => { bool result; bool.TryParse(o, out result); return result; },
		});

		type = typeof(int);
		// A non-numeric or out-of-range string such as "3000000000" leaves the parsed result at 0.
		RegisterConvertor(type, new Convertor
		{
			From = (o) => { return ((int)o).ToString(CultureInfo.InvariantCulture); },
			To = (o) => { int result; int.TryParse(o, out result); return result; },
		});

		type = typeof(long);
		RegisterConvertor(type, new Convertor
		{
			From = (o) => { return ((long)o).ToString(CultureInfo.InvariantCulture); },
			To = (o) => { long result; long.TryParse(o, out result); return result; },
		});

		type = typeof(float);
		// NumberStyles.Float with the invariant culture accepts a sign, a '.' decimal point and an
		// exponent, e.g. "-1.5e2" gives -150, but rejects thousands separators.
		RegisterConvertor(type, new Convertor
		{
			From = (o) => { return ((float)o).ToString(CultureInfo.InvariantCulture); },
			To = (o) => { float result; float.TryParse(o, System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out result); return result; },
		});

		type = typeof(double);
		RegisterConvertor(type, new Convertor
		{
			From = (o) => { return ((double)o).ToString(CultureInfo.InvariantCulture); },
			To = (o) => { double result; double.TryParse(o, System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out result); return result; },
		});

		type = typeof(Vector2);
		RegisterConvertor(type, new Convertor
		{
			From = (o) => { return ((Vector2)o).x.ToString(CultureInfo.InvariantCulture) + " " + ((Vector2)o).y.ToString(CultureInfo.InvariantCulture); },
			To = (o) =>
			{
				// RemoveEmptyEntries lets repeated or edge spaces through: " 1.5   -2 " splits
				// into ["1.5", "-2"] and gives (1.5, -2).
				var splits = o.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
				// A wrong component count, or any component failing to parse below, returns the
				// zero vector, which cannot be told apart from a real "0 0".
				if (splits.Length != 2)
				{
					return Vector2.zero;
				}
				float x;
				if (!float.TryParse(splits[0], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out x))
				{
					return Vector2.zero;
				}
				float y;
				if (!float.TryParse(splits[1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out y))
				{
					return Vector2.zero;
				}
				return new Vector2(x, y);
			},
		});

		type = typeof(Vector3);
		RegisterConvertor(type, new Convertor
		{
			From = (o) => { return ((Vector3)o).x.ToString(CultureInfo.InvariantCulture) + " " + ((Vector3)o).y.ToString(CultureInfo.InvariantCulture) + " " + ((Vector3)o).z.ToString(CultureInfo.InvariantCulture); },
			To = (o) =>
			{
				var splits = o.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
				// Same scheme as Vector2 with exactly three parts; "1 2" and "1 2 3 4" both give
				// Vector3.zero.
				if (splits.Length != 3)
				{
					return Vector3.zero;
				}
				float x;
				if (!float.TryParse(splits[0], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out x))
				{
					return Vector3.zero;
				}
				float y;
				if (!float.TryParse(splits[1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out y))
				{
					return Vector3.zero;
				}
				float z;
				if (!float.TryParse(splits[2], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out z))
				{
					return Vector3.zero;
				}
				return new Vector3(x, y, z);
			},
		});

		type = typeof(Vector4);
		RegisterConvertor(type, new Convertor
		{
			From = (o) => { return ((Vector4)o).x.ToString(CultureInfo.InvariantCulture) + " " + ((Vector4)o).y.ToString(CultureInfo.InvariantCulture) + " " + ((Vector4)o).z.ToString(CultureInfo.InvariantCulture) + " " + ((Vector4)o).w.ToString(CultureInfo.InvariantCulture); },
			To = (o) =>
			{
				var splits = o.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
				// Components are read in x, y, z, w order, matching From.
				if (splits.Length != 4)
				{
					return Vector4.zero;
				}
				float v1;
				if (!float.TryParse(splits[0], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out v1))
				{
					return Vector4.zero;
				}
				float v2;
				if (!float.TryParse(splits[1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out v2))
				{
					return Vector4.zero;
				}
				float v3;
				if (!float.TryParse(splits[2], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out v3))
				{
					return Vector4.zero;
				}
				float v4;
				if (!float.TryParse(splits[3], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out v4))
				{
					return Vector4.zero;
				}
				return new Vector4(v1, v2, v3, v4);
			},
		});

		type = typeof(Rect);
		// Four components in x, y, width, height order; every failure path returns an all-zero
		// Rect.
		RegisterConvertor(type, new Convertor
		{
			From = (o) => { return ((Rect)o).x.ToString(CultureInfo.InvariantCulture) + " " + ((Rect)o).y.ToString(CultureInfo.InvariantCulture) + " " + ((Rect)o).width.ToString(CultureInfo.InvariantCulture) + " " + ((Rect)o).height.ToString(CultureInfo.InvariantCulture); },
			To = (o) =>
			{
				var splits = o.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
				if (splits.Length != 4)
				{
					return new Rect();
				}
				float v1;
				if (!float.TryParse(splits[0], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out v1))
				{
					return default(Rect);
				}
				float v2;
				if (!float.TryParse(splits[1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out v2))
				{
					return default(Rect);
				}
				float v3;
				if (!float.TryParse(splits[2], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out v3))
				{
					return default(Rect);
				}
				float v4;
				if (!float.TryParse(splits[3], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out v4))
				{
					return default(Rect);
				}
				return new Rect(v1, v2, v3, v4);
			},
		});

		type = typeof(Model.EntityId);
		// Formatting and parsing go through the id type's own ToString and TryParse; whatever
		// TryParse leaves in result is returned even when it fails.
		RegisterConvertor(type, new Convertor
		{
			From = (o) => { return ((Model.EntityId)o).ToString(); },
			To = (o) => { Model.EntityId result; Model.EntityId.TryParse(o, out result); return result; },
			InnerType = typeof(long),
		});

		type = typeof(Protocol.Id);
		RegisterConvertor(type, new Convertor
		{
			From = (o) => { return ((Protocol.Id)o).ToString(); },
			To = (o) => { Protocol.Id result; Protocol.Id.TryParse(o, out result); return result; },
			InnerType = typeof(long),
		});

		type = typeof(DateTime);
		// Stored as whole Unix seconds, so fractions are dropped: 1970-01-01 00:01:30.9 UTC
		// becomes "90", which reads back as 00:01:30 UTC. Text that is not a long reads back as
		// the epoch itself.
		RegisterConvertor(type, new Convertor
		{
			From = (o) => { return DateTimeToUnixTimestamp((DateTime)o).ToString(CultureInfo.InvariantCulture); },
			To = (o) => { long result; long.TryParse(o, out result);  return UnixTimeStampToDateTime(result);  },
			InnerType = typeof(long),
		});

		type = typeof(TimeSpan);
		// Stored as fractional seconds: 90 minutes becomes "5400" and 250 ms becomes "0.25".
		RegisterConvertor(type, new Convertor
		{
			From = (o) => { return ((TimeSpan)o).TotalSeconds.ToString(CultureInfo.InvariantCulture); },
			To = (o) => { double result; double.TryParse(o, System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out result);  return TimeSpan.FromSeconds(result);  },
			InnerType = typeof(double),
		});

		// Registered under the nullable type; From unboxes to Color, which works for a Color? that
		// has a value because it boxes as a plain Color.
		type = typeof(Color?);
		RegisterConvertor(type, new Convertor
		{
			From = (o) => { return Util.SerializeColor((Color)o); },
			To = (o) => { return Util.DeserializeColor(o); },
			InnerType = typeof(string),
		});
	}

	public static void RegisterConvertor(Type type, Convertor convertor)
	{
		// Indexer assignment replaces an existing entry, so registering the same type again
		// overrides a built-in convertor.
		convertors[type] = convertor;
	}

	public static Convertor TryGetConvertor(Type type)
	{
		Convertor convertor;
		// Leaves convertor null when the exact type is not registered, so callers must check the
		// result for null.
		convertors.TryGetValue(type, out convertor);
		return convertor;
	}

	public static DateTime UnixTimeStampToDateTime(long unixTimeStamp)
	{
		try
		{
			// AddSeconds throws when the result falls outside DateTime's range, e.g. for
			// long.MaxValue; that case is logged and mapped to the epoch.
			return UnixStartTime.AddSeconds(unixTimeStamp);
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
			return UnixStartTime;
		}
	}

	public static long DateTimeToUnixTimestamp(System.DateTime dateTime)
	{
		// An Unspecified kind cannot be placed on the UTC timeline, so it is reported and stored
		// as 0, which reads back as the epoch.
		if (dateTime.Kind == DateTimeKind.Unspecified)
		{
			Debug.LogWarning("Time is Unspecified");
			return 0;
		}
		// Local times are shifted to UTC first; the cast to long truncates toward zero, dropping
		// fractions of a second, so a time 2.5 s before the epoch gives -2.
		return (long)(dateTime.ToUniversalTime() - UnixStartTime).TotalSeconds;
	}
}
