// Stand-in for Microsoft.ApplicationBlocks.Data.SqlHelper (not served by any registry).
// Only the forms the enterprise server calls; each runs the command for real over Microsoft.Data.SqlClient.
using System.Data;
using Microsoft.Data.SqlClient;

namespace Microsoft.ApplicationBlocks.Data
{
    public class SqlHelper
    {
        protected SqlHelper() { }

        // ExecuteNonQuery

        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
            => ExecuteNonQuery(connectionString, null, commandType, commandText, commandParameters);

        public static int ExecuteNonQuery(string connectionString, int? commandTimeout, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using var connection = new SqlConnection(connectionString);
            connection.Open();
            using var command = CreateCommand(connection, null, commandType, commandText, commandTimeout, commandParameters);
            return command.ExecuteNonQuery();
        }

        public static int ExecuteNonQuery(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using var command = CreateCommand(transaction.Connection, transaction, commandType, commandText, null, commandParameters);
            return command.ExecuteNonQuery();
        }

        // ExecuteScalar

        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using var connection = new SqlConnection(connectionString);
            connection.Open();
            using var command = CreateCommand(connection, null, commandType, commandText, null, commandParameters);
            return command.ExecuteScalar();
        }

        public static object ExecuteScalar(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using var command = CreateCommand(transaction.Connection, transaction, commandType, commandText, null, commandParameters);
            return command.ExecuteScalar();
        }

        // ExecuteReader: the connection closes with the reader.

        public static SqlDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            var connection = new SqlConnection(connectionString);
            try
            {
                connection.Open();
                using var command = CreateCommand(connection, null, commandType, commandText, null, commandParameters);
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        public static SqlDataReader ExecuteReader(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            using var command = CreateCommand(transaction.Connection, transaction, commandType, commandText, null, commandParameters);
            return command.ExecuteReader();
        }

        // The forms with a command timeout (seconds) after the command text, as WindowsAgentDataProvider calls them.

        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, int commandTimeout, params SqlParameter[] commandParameters)
            => ExecuteNonQuery(connectionString, (int?)commandTimeout, commandType, commandText, commandParameters);

        public static SqlDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText, int commandTimeout, params SqlParameter[] commandParameters)
        {
            var connection = new SqlConnection(connectionString);
            try
            {
                connection.Open();
                using var command = CreateCommand(connection, null, commandType, commandText, commandTimeout, commandParameters);
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        // ExecuteDataset

        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
            => ExecuteDataset(connectionString, null, commandType, commandText, null, commandParameters);

        public static DataSet ExecuteDataset(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
            => ExecuteDataset(null, transaction, commandType, commandText, null, commandParameters);

        /// <summary>Runs on the transaction when one is given, else on a connection of its own.</summary>
        public static DataSet ExecuteDataset(string connectionString, SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
            => ExecuteDataset(connectionString, transaction, commandType, commandText, null, commandParameters);

        public static DataSet ExecuteDataset(string connectionString, SqlTransaction transaction, CommandType commandType, string commandText, int? commandTimeout, params SqlParameter[] commandParameters)
        {
            if (transaction != null)
                return FillDataset(CreateCommand(transaction.Connection, transaction, commandType, commandText, commandTimeout, commandParameters));

            using var connection = new SqlConnection(connectionString);
            connection.Open();
            return FillDataset(CreateCommand(connection, null, commandType, commandText, commandTimeout, commandParameters));
        }

        private static DataSet FillDataset(SqlCommand command)
        {
            using (command)
            using (var adapter = new SqlDataAdapter(command))
            {
                var dataSet = new DataSet();
                adapter.Fill(dataSet);
                return dataSet;
            }
        }

        private static SqlCommand CreateCommand(SqlConnection connection, SqlTransaction transaction, CommandType commandType, string commandText,
            int? commandTimeout, SqlParameter[] commandParameters)
        {
            var command = new SqlCommand(commandText, connection, transaction) { CommandType = commandType };
            if (commandTimeout.HasValue)
                command.CommandTimeout = commandTimeout.Value;
            if (commandParameters != null)
            {
                foreach (var parameter in commandParameters)
                {
                    if (parameter == null)
                        continue;
                    // A null value means a database NULL, as the block did for input parameters.
                    if ((parameter.Direction == ParameterDirection.Input || parameter.Direction == ParameterDirection.InputOutput) && parameter.Value == null)
                        parameter.Value = System.DBNull.Value;
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }
    }
}
