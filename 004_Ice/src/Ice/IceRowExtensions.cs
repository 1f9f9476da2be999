/*
 * Maps the RowMod code of any IRowWithRowMod to an IceRowState and back, and offers one predicate
 * per state. Comparisons ignore case, so "a" reads as Added.
 */
using System;
namespace Ice
{
    public static class IceRowExtensions
    {
        public static IceRowState GetRowState(this IRowWithRowMod row)
        {
            string rowMod = row.RowMod;

            // Null, empty or unrecognised codes read as Unchanged. A null row throws here, because
            // RowMod is read without a null check.
            if (string.Equals(rowMod, IceRow.ROWSTATE_ADDED, StringComparison.OrdinalIgnoreCase))
            {
                return IceRowState.Added;
            }
            else if (string.Equals(rowMod, IceRow.ROWSTATE_DELETED, StringComparison.OrdinalIgnoreCase))
            {
                return IceRowState.Deleted;
            }
            else if (string.Equals(rowMod, IceRow.ROWSTATE_UPDATED, StringComparison.OrdinalIgnoreCase))
            {
                return IceRowState.Updated;
            }
            else
            {
                return IceRowState.Unchanged;
            }
        }

        public static void SetRowState(this IRowWithRowMod row, IceRowState rowState)
        {
            switch (rowState)
            {
                case IceRowState.Added:
                    row.RowMod = IceRow.ROWSTATE_ADDED;
                    break;
                case IceRowState.Deleted:
                    row.RowMod = IceRow.ROWSTATE_DELETED;
                    break;
                case IceRowState.Updated:
                    row.RowMod = IceRow.ROWSTATE_UPDATED;
                    break;
                // Unchanged and any other enum value write the empty code.
                default:
                    row.RowMod = IceRow.ROWSTATE_UNCHANGED;
                    break;
            }
        }

        public static bool Added(this IRowWithRowMod row)
        {
            // Unlike GetRowState, the predicates accept a null row and return false.
            if (row == null)
            {
                return false;
            }

            return string.Equals(row.RowMod, IceRow.ROWSTATE_ADDED, System.StringComparison.OrdinalIgnoreCase);
        }

        public static bool Deleted(this IRowWithRowMod row)
        {
            if (row == null)
            {
                return false;
            }

            return string.Equals(row.RowMod, IceRow.ROWSTATE_DELETED, System.StringComparison.OrdinalIgnoreCase);
        }

        public static bool Updated(this IRowWithRowMod row)
        {
            if (row == null)
            {
                return false;
            }

            return string.Equals(row.RowMod, IceRow.ROWSTATE_UPDATED, System.StringComparison.OrdinalIgnoreCase);
        }

        public static bool Unchanged(this IRowWithRowMod row)
        {
            if (row == null)
            {
                return false;
            }
            
            // Only a null or empty code counts here, so an unrecognised code such as "X" is
            // Unchanged to GetRowState but not to this check.
            return string.IsNullOrEmpty(row.RowMod);
        }
    }
}
