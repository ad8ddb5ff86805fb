using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Model
{
	/// <summary>
	/// The id of an entity in the model; new ids count up from 1, so they never meet Empty.
	/// </summary>
	public struct EntityId : IEquatable<EntityId>
	{
		/// <summary>
		/// Shared by all threads. Interlocked keeps ids unique when entities are made concurrently.
		/// </summary>
		private static long lastId;

		/// <summary>
		/// Equal to default(EntityId).
		/// </summary>
		public static readonly EntityId Empty = new EntityId();

		public static readonly IEqualityComparer<EntityId> Comparer = EqualityComparer<EntityId>.Default;

		private long value;

		public static EntityId NewEntityId()
		{
			return new EntityId { value = Interlocked.Increment(ref lastId) };
		}

		public static bool TryParse(string s, out EntityId id)
		{
			// Any long parses, including 0 and negatives, so a parsed id can equal Empty. On
			// failure, id is left as Empty.
			return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out id.value);
		}

		public bool Equals(EntityId other) => value == other.value;

		public override bool Equals(object obj) => obj is EntityId && Equals((EntityId)obj);

		public override int GetHashCode() => value.GetHashCode();

		public static bool operator ==(EntityId a, EntityId b) => a.value == b.value;

		public static bool operator !=(EntityId a, EntityId b) => a.value != b.value;

		public override string ToString() => value.ToString(CultureInfo.InvariantCulture);
	}
}
