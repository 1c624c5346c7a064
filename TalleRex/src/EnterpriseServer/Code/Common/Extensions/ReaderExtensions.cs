/*
 * Reads one named column from the current row of a SqlDataReader, converting it to T and giving
 * default(T) for DBNull. The reader is closed afterwards, so no further reads are possible.
 */
using System;
using System.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Common.Extensions
{
    public static class ReaderExtensions
    {
        public static T GetValue<T>(this SqlDataReader reader, string columnName)
        {
            var value = reader[columnName];
            var result = default(T);

            if (!value.Equals(DBNull.Value))
            {
                result = (T)Convert.ChangeType(value, typeof(T));
            }

            reader.Close();

            return result;
        }
    }
}
