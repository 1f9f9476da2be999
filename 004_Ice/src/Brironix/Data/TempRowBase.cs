using System.Runtime.Serialization;
using Ice;

namespace Brironix.Data
{
	/// <summary>
	/// The base class for all temporary rows created for methods of Business Objects, enabling you to work with temp tables in the Business Logic layer.
	/// </summary>
	[DataContract]
	public abstract class TempRowBase : IRow, IDynamicColumnValues
	{
		/// <summary>
		/// used to get and set values in the row.
		/// </summary>
		/// <param name="columnName">the name of the field to get or set.</param>
		/// <returns>The value that was either gotten or set.</returns>
		public virtual object this[string columnName]
		{
			// A dynamic value is looked up before the typed column of the same name.
			get { return DynamicColumnValues.GetDynamicValueOrIceColumnValue(this, columnName); }
			set { DynamicColumnValues.SetIceColumnValueOrDynamicValue(this, columnName, value); }
		}

		internal DynamicColumnValues GetDynamicColumnValues()
		{
			return ((IDynamicColumnValues) this).DynamicColumnValues;
		}

		#region IDynamicColumnValues Implementation

		/// <summary>
		/// Implemented explicitly so the storage stays off the row's public members and out of its
		/// data contract.
		/// </summary>
		DynamicColumnValues IDynamicColumnValues.DynamicColumnValues { get; set; }

		#endregion
	}
}
