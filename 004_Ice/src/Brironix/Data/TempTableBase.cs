using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brironix.Data
{
	/// <summary>
	/// The base class for all temporary tables created for Business Object methods, enabling you to work with temp tables in the Business Logic layer.
	/// </summary>
	[CollectionDataContract]
	public abstract class TempTableBase<TRow> : List<TRow>
	{
	}
}
