/*
 * Builds a copier for one client DataTable and then copies its user-defined columns into IceRows,
 * one row at a time. The constructor sorts each column that carries the user-defined attribute: a
 * column without a peer index is kept in _udColumns, and a column with one goes to a
 * PeerColumnCopyToExtensionRow. CopyColumns then sends each DataRow down both paths, filtered by
 * CopyColumnPredicate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ice;
using Ice.ExtendedData;
using Ice.Extensions;

namespace Brironix.Data
{
	internal class ExtendedDataCopier
	{
		private readonly List<DataColumn> _udColumns = new List<DataColumn>();
		private PeerColumnCopyToExtensionRow _peerColumnCopy;

		public ExtendedDataCopier(DataTable clientDataTable, string iceSystemCode, string iceTableName)
		{
			FillColumnInfo(clientDataTable);

			// _peerColumnCopy is created only when some column has a peer index; otherwise it
			// stays null and every peer method below does nothing.
			_peerColumnCopy?.CreatePeerTables(iceSystemCode, iceTableName);
		}

		private void FillColumnInfo(DataTable clientDataTable)
		{
			// Set the column indexes for non-standard DataColumns
			foreach (var dataColumn in clientDataTable.Columns.Cast<DataColumn>()
			                                          .Where(col => col.ExtendedProperties.Contains(ExtendedDataManager.UserDefinedColumnAttribute)))
			{
				var peerIndex = dataColumn.ExtendedProperties[ExtensionTableHelper.PeerColumnIndexAttribute];

				// Columns with no peer index attribute are copied as dynamic values instead of
				// into extension rows.
				if (peerIndex == null)
				{
					_udColumns.Add(dataColumn);
					continue;
				}

				if (_peerColumnCopy == null)
					_peerColumnCopy = new PeerColumnCopyToExtensionRow();

				_peerColumnCopy.StorePeerColumn(clientDataTable, dataColumn, (int) peerIndex);
			}
		}

		public void CopyColumns(DataRow dataRow, IceRow iceRow)
		{
			// The dynamic-value path is skipped when no user-defined column lacked a peer index.
			if (_udColumns.Any())
				DynamicColumnValues.CopyExtendedFromDataTableToTableSet(dataRow, iceRow, CopyColumnPredicate, _udColumns);

			_peerColumnCopy?.CopyColumns(dataRow, iceRow, CopyColumnPredicate);
		}

		public IEnumerable<ExtensionTable> PeerTables => _peerColumnCopy?.ExtensionTables ?? Enumerable.Empty<ExtensionTable>();

		public IEnumerable<int> PeerDataColumnIndices => _peerColumnCopy?.DataColumnIndices ?? Enumerable.Empty<int>();

		/// <summary>
		/// It is read on every CopyColumns call and handed unchanged to both copy paths.
		/// </summary>
		public Func<string, bool> CopyColumnPredicate { get; internal set; }

		internal bool[] GetValueFoundFlags()
		{
			// Returns null when the table has no peer columns.
			return _peerColumnCopy?.GetValueFoundFlagsInCurrentRows();
		}

		internal void SetPeerRowState(IceRowState rowState)
		{
			_peerColumnCopy?.SetPeerRowState(rowState, _peerColumnCopy.ShouldRemoveRow);
		}

		internal void SetPeerRowState(IceRowState rowState, bool[] valuesFoundInOriginalRow)
		{
			// The flags captured earlier by GetValueFoundFlags are closed over, so ShouldRemoveRow
			// judges each peer row against the values found in the original row.
			_peerColumnCopy?.SetPeerRowState(rowState, (ind, state) => _peerColumnCopy.ShouldRemoveRow(ind, state, valuesFoundInOriginalRow));
		}

		internal void SetPeerRowStateForUnchangedRow()
		{
			// For unchanged rows the removal callback always answers false, so no peer row is
			// marked for removal.
			_peerColumnCopy?.SetPeerRowState(IceRowState.Unchanged, (ind, state) => false);
		}

		internal void SetPeerRowStateForUpdateExt(string sourceRowState)
		{
			_peerColumnCopy?.SetPeerRowStateForUpdateExt(sourceRowState);
		}

		internal void ResetPeerRows()
		{
			_peerColumnCopy?.ResetPeerRows();
		}
	}
}
