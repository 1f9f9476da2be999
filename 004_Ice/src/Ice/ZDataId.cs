using System;
using Brironix;

namespace Ice
{
	/// <summary>
	/// A globally unique id that references another document (RecordHeader, CodeCompilationStatus, etc).
	/// </summary>
	public struct ZDataId : IEquatable<ZDataId>
	{
		/// <summary>
		/// Creates a new id.
		/// </summary>
		public ZDataId(string systemCode, string id)
		{
			ParamGuard.Specified(systemCode, nameof(systemCode));
			ParamGuard.Specified(id, nameof(id));

			// Uppercasing once here lets Equals compare system codes ordinally; for example "abc"
			// becomes "ABC".
			this.SystemCode = systemCode.ToUpperInvariant();
			this.Id = id;
		}

		/// <summary>
		/// The short code for the system the id points to.
		/// Always uppercase; null when the id is unspecified.
		/// </summary>
		public string SystemCode { get; }

		/// <summary>
		/// The id of the object within the system.
		/// </summary>
		public string Id { get; }

		/// <summary>
		/// A default(ZDataId) has a null SystemCode and counts as unspecified; the constructor
		/// always sets one.
		/// </summary>
		public bool Unspecified => SystemCode == null;

		public override string ToString()
		{
			if (!this.Unspecified)
			{
				return this.SystemCode + "." + this.Id;
			}
			else
			{
				return "Unspecified";
			}
		}

		public bool Equals(ZDataId other)
		{
			// Two unspecified ids are equal to each other, and never equal to a specified one.
			if (this.Unspecified)
				return other.Unspecified;
			if (other.Unspecified)
				return false;

			//SystemCode is always uppercase so we can do a case sensitive compare.
			return string.Equals(this.SystemCode, other.SystemCode, StringComparison.Ordinal)
				//Id is compared case-insensitively.
				&& string.Equals(this.Id, other.Id, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			return obj is ZDataId && Equals((ZDataId)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Id is uppercased before hashing so that ids differing only in case, which Equals
				// treats as equal, hash alike. Unchecked lets the multiply wrap instead of
				// throwing.
				return (this.SystemCode?.GetHashCode() ?? 0) * 397
					 ^ (this.Id?.ToUpperInvariant().GetHashCode() ?? 0);
			}
		}

		public static bool operator ==(ZDataId left, ZDataId right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(ZDataId left, ZDataId right)
		{
			return !left.Equals(right);
		}
	}
}
