using System.Data;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer
{
    public abstract partial class DataProviderBase
    {
        /// <summary>
        /// The plain text of an encrypted column of one row (table and column as the caller names them, row by ID),
        /// decrypted with the database key the way TalleRex.EnterpriseServer.DataBase's procedures read it; the given value when it is not encrypted.
        /// </summary>
        public static string GetDecryptedValue(string table, int id, string column, string value)
        {
            var result = SqlHelper.ExecuteScalar(DataProviderBase<DataProviderBase>.ConnectionString, CommandType.Text,
                "EXEC OpenCYNEDEXKey; " +
                $"SELECT ISNULL(dbo.CYNEDEXDecryptString({Quote(column)}), @Value) FROM dbo.{Quote(table)} WHERE ID = @Id; " +
                "EXEC CloseCYNEDEXKey;",
                new SqlParameter("@Id", id), new SqlParameter("@Value", (object)value ?? System.DBNull.Value));
            return result as string ?? value;
        }

        private static string Quote(string name) => "[" + name.Replace("]", "]]") + "]";
    }
}
