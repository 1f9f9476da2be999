using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace Ice
{
    
    internal class NewRowHandler
    {
        /// <summary>
        /// When saving changes to the oltp, a DataTable returned by a BAQ can have
        /// new rows (DataRowState == DataRowState.Added) added by the client.
        /// The primary key values are specified by BAQ output parameters on the
        /// server side, and are inferred on the client side by correlating
        /// NEW rows added on the client side with new rows added on the server.
        ///
        /// If there is exactly 1 unmatched new row added on the client and exactly 1 unmatched
        /// row on the server, the primary key fields for that new row added on the client are set
        /// to the same values used for the row on the server.
        ///
        /// Otherwise the unmatched NEW rows on the client are rejected.  If the client table has
        /// no primary key, all NEW rows on the client are rejected.
        /// </summary>
        public static void InferKeyValuesForSingleAddedRow
            <TIceRow, TDataTable>(IceTable<TIceRow> serverTable, TDataTable clientTable)
            where TIceRow : IceRow, new()
            where TDataTable : DataTable, new()
        {

            // Select with a null filter and null sort, restricted to DataViewRowState.Added,
            // yields only rows the client added since the last AcceptChanges.
            var addedRowsOnClient = clientTable.Select(null, null, DataViewRowState.Added).ToArray();
            if (addedRowsOnClient.Length == 0)
                return;

            // Ends any pending edit so the proposed values become current before key values are
            // read and compared.
            foreach (var row in addedRowsOnClient)
                row.EndEdit();


            //can't match up client NEW rows with server ones unless the DataTable has primary keys
            if (clientTable.PrimaryKey.Length == 0)
            {
                // Without a primary key neither Rows.Find nor key copying can work, so every added
                // row is rolled back.
                RejectDataRows(addedRowsOnClient);
                return;
            }




            //there are new rows on the client but not on the server, negotiate
            var unmatchedClientRows = FindUnmatchedClientRows<TDataTable>
                (serverTable, addedRowsOnClient).ToList();

            // Key inference only works one to one; two or more unmatched client rows could not be
            // told apart, so they fall through to rejection.
            if (unmatchedClientRows.Count() == 1)
            {
                // check if there's exactly 1 unmatched new row on the server
                var unmatchedServerRow = FindUnmatchedServerRow(serverTable, clientTable);
                if (unmatchedServerRow != null)
                {
                    // The key copy runs with the inhibit flag set on the table, so column-change
                    // handlers that check it can ignore these edits.
                    SuppressColumnChangeEvents(clientTable, () =>
                        CopyPrimaryKeyValues<TIceRow>(unmatchedServerRow, unmatchedClientRows[0]));

                    return;
                }
            }

            // Also reached when one client row is unmatched but the server has zero or several
            // unmatched rows; matched client rows are left as they are.
            RejectDataRows(unmatchedClientRows);

        }

        #region private functions


        /// <summary>
        /// Keys are copied by position, so the server row's key values must follow the same order
        /// as clientTable.PrimaryKey; a longer server key array would index past the end of it.
        /// </summary>
        private static void CopyPrimaryKeyValues<TIceRow>
            (IceRow sourceRow, DataRow targetRow) where TIceRow : IceRow, new()
        {

            var kv = sourceRow.KeyValuesDelegate();
            for (int i = 0; i < kv.Length; i++)
                targetRow[targetRow.Table.PrimaryKey[i]] = kv[i];

        }

        private static IEnumerable<DataRow> FindUnmatchedClientRows<TDataTable>
            (IIceTable serverTable, IEnumerable<DataRow> addedClientRows)
        {
            // Rows the server table already reports as present count as matched and are kept.
            return addedClientRows.Where(row => !serverTable.DataRowExistsInTable(serverTable, row));
        }

        /// <summary>
        /// Checks if there is EXACTLY 1 unmatched row on the server.
        /// </summary>
        private static TIceRow FindUnmatchedServerRow<TIceRow>
            (IceTable<TIceRow> serverTable, DataTable clientTable) where TIceRow : IceRow, new()
        {
            // A server row counts as unmatched when it is Unchanged and its key values find no row
            // in the client table.
            var unmatchedServerRows = serverTable.Where(row => row.GetRowState() == IceRowState.Unchanged)
                .Where(row => clientTable.Rows.Find(row.KeyValuesDelegate()) == null);


            TIceRow singleResult = null;
            foreach (var row in unmatchedServerRows)
            {
                // Stops at the second candidate rather than counting them all, since only "exactly
                // one" matters.
                if (singleResult == null)
                    singleResult = row;
                else
                    // too many unmatched server rows, can't match key values to client added rows
                    return null;
            }

            // Null when there were no candidates as well as when there were too many.
            return singleResult;

        }




        /// <summary>
        /// Returns the key values in PrimaryKey column order, which is the order Rows.Find expects.
        /// </summary>
        private static object[] GetKeyValues(DataRow row)
        {

            var keyColumns = row.Table.PrimaryKey;
            var keyValues = new object[keyColumns.Length];
            for (var i = 0; i < keyValues.Length; i++)
                keyValues[i] = row[keyColumns[i]];

            return keyValues;
        }

        private static void RejectDataRows(IEnumerable<DataRow> rows)
        {
            foreach (var row in rows)
                row.RejectChanges();
        }

        // use when making column changes to a DataRow that are not needed to be sent back
        private const string InhibitChangeEventsTag = "InhibitChangeEvents";
        /// <summary>
        /// The flag is removed in finally, so it is cleared even when the action throws.
        /// </summary>
        private static void SuppressColumnChangeEvents(DataTable table, Action action)
        {
            try
            {
                table.ExtendedProperties[InhibitChangeEventsTag] = true;
                action();
            }
            finally
            {
                table.ExtendedProperties.Remove(InhibitChangeEventsTag);
            }
        }
        #endregion private functions
    }
}
