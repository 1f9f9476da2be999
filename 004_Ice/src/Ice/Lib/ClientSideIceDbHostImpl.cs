/*
 * Supplies a host that reports it is not a server process. Every row and type check returns false,
 * no extended table is found, and both row initialization and exception logging do nothing.
 */
using System;

namespace Ice.Lib
{
    /// <summary>
    /// Placeholder that does nothing.
    /// </summary>
    internal class ClientSideIceDbHostImpl : IIceDbHost
	{
		#region IIceDbHost implementation

        public bool IsServerProcess
        {
            get { return false; }
        }

        public bool IsLinqRow(object row)
        {
            return false;
        }

        public bool IsLinqRowType(Type rowType)
        {
            return false;
        }

        public bool IsEntityRowType(Type declaringType)
        {
            return false;
        }

        /// <summary>
        /// Always returns null, so callers of this host must cope with an extended table that is
        /// not there.
        /// </summary>
        public Ice.ExtendedData.ExtendedTable GetExtendedTable(string schemaName, string tableName)
        {
            return null;
        }

        public void InitializeRow(IceRow iceRow)
        {
        }

        public void LogException(Exception ex)
        {
        }
        #endregion
    }	// ClientSideIceDbHostImpl
}
