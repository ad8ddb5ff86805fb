/*
 * Flag helpers for enum types. Each one rejects a non-enum T at run time, because the generic
 * constraints can't require an enum. Values are unboxed as int, combined bitwise and boxed back
 * with Enum.ToObject. The parse helpers fall back to the zero value when parsing fails.
 */
using System;
using System.Collections.Generic;

public static class EnumUtility
{
	public static bool HasValue<T>(this T source, T value) where T : struct, IComparable, IFormattable, IConvertible {
		if (!typeof(T).IsEnum) throw new ArgumentException("T must be an enumerated type");

		var source_value = (int)(object)source;
		var compared_value = (int)(object)value;
		// Returns true when any bit of value is also set in source, not only when all are set.
		// Example: source 0b0101 and value 0b0110 share 0b0100, so the result is true.
		return (source_value & compared_value) != 0;
	}

	public static T SwapValues<T>(this T source, T value1, T value2) where T : struct, IComparable, IFormattable, IConvertible {
		if (!typeof(T).IsEnum) throw new ArgumentException("T must be an enumerated type");

		var source_value = (uint)(int)(object)source;
		var value1_value = (uint)(int)(object)value1;
		var value2_value = (uint)(int)(object)value2;

		var value1_result = source_value & value1_value;
		var value2_result = source_value & value2_value;

		// Clears both flags first, then sets each flag whose partner was present. Example: source
		// 0b0001, value1 0b0001, value2 0b0010 gives 0b0010. If both were set, both stay set.
		var final_result = source_value & ~(value1_value | value2_value);

		if (value1_result != 0) {
			final_result |= value2_value;
		}

		if (value2_result != 0) {
			final_result |= value1_value;
		}

		return (T)Enum.ToObject(typeof(T), final_result);
	}

	public static T CombinedValues<T>(this IEnumerable<T> source) where T : struct, IComparable, IFormattable, IConvertible {
		if (!typeof(T).IsEnum) throw new ArgumentException("T must be an enumerated type");

		// Starts from zero, so an empty sequence yields the enum's zero value.
		var final_result = 0;
		foreach(var item in source) {
			var item_value = (int)(object)item;
			final_result |= item_value;
		}

		return (T)Enum.ToObject(typeof(T), final_result);
	}

	public static T TryParse<T>(string value) where T : struct, IComparable, IFormattable, IConvertible {
		if (!typeof(T).IsEnum) throw new ArgumentException("T must be an enumerated type");

		try {
			return (T)Enum.Parse(typeof(T), value);
		}
		catch (Exception) {}

		// Any parse failure, such as a null or unknown name, ends up here and yields default(T).
		return default(T);
	}

	public static object Parse(Type type, string value) {
		try {
			return Enum.Parse(type, value);
		}
		catch (Exception) {}

		return Enum.ToObject(type, 0);
	}
}
