/*
 * Reads typed values out of DataRow cells and builds filtered views of a DataTable. Every Field
 * method first checks that the column exists and returns the caller's default when it does not.
 * After that, each method has its own rule for database nulls, which arrive as DBNull.Value rather
 * than null, and for values of the wrong type. FieldInt relies on IsNumber to decide which boxed
 * types it will convert.
 */
using System;
using System.Data;

namespace TalleRex.Portal.Code.Helpers
{
    /// <summary>
    /// A few helper method to get data from data rows
    /// </summary>
    public static class DataRowExtension
    {
        /// <summary>
        /// An empty table gets a plain view with no filter, so the filter expression is parsed only
        /// when there are rows. Otherwise the view holds the current rows that match the filter,
        /// unsorted.
        /// </summary>
        public static DataView GetFilteredView(this DataTable table, string filter)
        {
            if (table.Rows.Count <= 0)
            {
                return new DataView(table);
            }

            return new DataView(table, filter, string.Empty, DataViewRowState.CurrentRows);
        }

        public static int FieldInt(this DataRow row, string column, int defaultValue = 0)
        {
            var result = defaultValue;

            if (row.Table.Columns[column] == null)
            {
                return result;
            }

            var value = row[column];

            // Only the integer types accepted by IsNumber are converted, so a DBNull, decimal or
            // double cell keeps the default. A long or uint above Int32.MaxValue makes
            // Convert.ToInt32 throw an OverflowException.
            if (value != null && IsNumber(value))
            {
                result = Convert.ToInt32(value);
            }

            return result;
        }

        public static string FieldString(this DataRow row, string column, string defaultValue = "")
        {
            var result = defaultValue;

            if (row.Table.Columns[column] == null)
            {
                return result;
            }

            var value = row[column];

            // A DBNull cell passes this check and yields an empty string, not the default.
            if (value != null)
            {
                result = value.ToString();
            }

            return result;
        }

        public static object FieldObject(this DataRow row, string column, object defaultValue = null)
        {
            object result = defaultValue;

            if (row.Table.Columns[column] == null)
            {
                return result;
            }

            // A null cell comes back as DBNull.Value, not as the default.
            result = row[column];

            return result;
        }

        public static bool FieldBool(this DataRow row, string column, bool defaultValue = false)
        {
            var result = defaultValue;

            if (row.Table.Columns[column] == null)
            {
                return result;
            }

            var value = row[column];

            if (value != null)
            {
                if (value is bool b)
                {
                    result = b;
                }
                else
                {
                    // Any text other than "true" or "false" in any letter case gives false here,
                    // not the default. That includes "1" and the empty string of a DBNull cell.
                    bool parsedValue = false;
                    bool.TryParse(value.ToString(), out parsedValue);
                    result = parsedValue;
                }
            }

            return result;
        }

        public static DateTime? FieldDateTime(this DataRow row, string column, DateTime? defaultValue = null)
        {
            DateTime? result = defaultValue;

            if (row.Table.Columns[column] == null)
            {
                return result;
            }

            var value = row[column];

            // Only a boxed DateTime is taken, so a date stored as text keeps the default.
            if (value != null && value is DateTime dateTime)
            {
                result = dateTime;
            }

            return result;
        }

        private static bool IsNumber(object value)
        {
            return value is sbyte
                    || value is byte
                    || value is short
                    || value is ushort
                    || value is int
                    || value is uint
                    || value is long;
        }
    }
}
