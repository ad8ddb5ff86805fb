using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Protocol
{
	/// <summary>
	/// A long identifier of server-side records (garments, looks). Stored in xml as its long value.
	/// </summary>
	public struct Id : IEquatable<Id>, IComparable<Id>
	{
		private static long lastId = DateTime.UtcNow.Ticks;

		public static readonly Id Empty = new Id(0);

		[XmlText]
		public long Value;

		public Id(long value)
		{
			Value = value;
		}

		/// <summary>
		/// Ids made on this device count up from the start time, so they never meet an Empty id.
		/// </summary>
		public static Id NewId()
		{
			return new Id(System.Threading.Interlocked.Increment(ref lastId));
		}

		public static bool TryParse(string s, out Id id)
		{
			long value;
			var result = long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
			id = new Id(value);
			return result;
		}

		public long GetLong()
		{
			return Value;
		}

		public bool Equals(Id other) => Value == other.Value;

		public override bool Equals(object obj) => obj is Id && Equals((Id)obj);

		public override int GetHashCode() => Value.GetHashCode();

		public int CompareTo(Id other) => Value.CompareTo(other.Value);

		public static bool operator ==(Id a, Id b) => a.Value == b.Value;

		public static bool operator !=(Id a, Id b) => a.Value != b.Value;

		public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);

		public string ToString(IFormatProvider provider) => Value.ToString(provider);
	}
}
