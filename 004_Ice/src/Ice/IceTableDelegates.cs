namespace Ice
{
    using System.Collections.Generic;
    using System.Data;
    using Ice.Lib;
    using Brironix.ServiceModel.Utilities;
    
    using Ice.Tableset;
    
    
    /// <summary>
    /// Represents a method which returns a PK index using the passed-in IceTable instance and DataRow as a lookup.
    /// </summary>
    public delegate bool FindByPKDelegate(IIceTable xTable, System.Data.DataRow dataRow);

	/// <summary>
	/// Returns a list of PK Names
	/// </summary>
	public delegate string[] GetKeyNamesDelegate();

	/// <summary>
	/// Returns a list of PK Values
	/// </summary>
	public delegate object[] GetKeyValuesDelegate();	

	/// <summary>
	/// Returns a list of PK Names and their associated Values
	/// </summary>
	public delegate System.Collections.Generic.KeyValuePair<string, object>[] GetKeysNameValuePairsDelegate();	
}
