/*
 * A value key made of a reading-definition id and an optional index, with value equality so it can
 * serve as a dictionary or set key.
 */
using System;
using System.Linq;
using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.Models
{
	public class DataReadingValueKey
	{
		/// <summary>
		/// Private setters keep the key unchanged after construction, so its hash stays stable
		/// while it sits in a collection.
		/// </summary>
		public Guid ReadingDefUid { get; private set; }
		public int? Index { get; private set; }
		public DataReadingValueKey(Guid readingDefinitionUid, int? index)
		{
			ReadingDefUid = readingDefinitionUid;
			Index = index;
		}

		public override bool Equals(object? obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (obj is not DataReadingValueKey other)
			{
				return false;
			}
			// Nullable Equals treats two null indexes as equal, and a null index as different from
			// any number.
			var isEqual = ReadingDefUid == other.ReadingDefUid && Index.Equals(other.Index);
			return isEqual;
		}

		public override int GetHashCode()
		{
			unchecked // Overflow is fine, just wrap
			{
				int hash = 17;

				hash = hash * 23 + ReadingDefUid.GetHashCode();

				// A null index skips this step. The hash is then 17 * 23 + the Guid hash, which
				// usually differs from the hash for index 0.
				if (Index.HasValue)
					hash = hash * 23 + Index.GetHashCode();

				return hash;
			}
		}

		public override string ToString()
		{
			return $"{nameof(DataReadingValueKey)}| HashCode={this.GetHashCode()} | {nameof(ReadingDefUid)}={ReadingDefUid} {nameof(Index)}={Index}";
		}
	}
}
