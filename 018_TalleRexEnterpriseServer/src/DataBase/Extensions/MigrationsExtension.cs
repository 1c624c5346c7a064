using FluentMigrator;
using Microsoft.Data.SqlClient;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Extensions
{
    /// <summary>
    /// Schema checks that migrations make before they decide what to run (Migration0001 and the
    /// early migrations). Each one asks the database of the migration through the sys.* views,
    /// the same way MigrationHelper reads the server edition; names go in as parameters.
    /// </summary>
    public static class MigrationsExtension
    {
        public static bool TableExists(this Migration mig, string tableName, string schemaName)
        {
            return Exists(mig, @"SELECT COUNT(*) FROM sys.tables t
INNER JOIN sys.schemas s ON s.schema_id = t.schema_id
WHERE t.name = @TableName AND s.name = @SchemaName",
                tableName, schemaName, null);
        }

        public static bool ColumnExists(this Migration mig, string tableName, string columnName, string schemaName)
        {
            return Exists(mig, @"SELECT COUNT(*) FROM sys.columns c
INNER JOIN sys.tables t ON t.object_id = c.object_id
INNER JOIN sys.schemas s ON s.schema_id = t.schema_id
WHERE t.name = @TableName AND s.name = @SchemaName AND c.name = @Name",
                tableName, schemaName, columnName);
        }

        /// <summary>
        /// A primary key, unique key or foreign key of the table with that name.
        /// </summary>
        public static bool KeyExists(this Migration mig, string tableName, string keyName, string schemaName)
        {
            return Exists(mig, @"SELECT COUNT(*) FROM sys.objects k
INNER JOIN sys.tables t ON t.object_id = k.parent_object_id
INNER JOIN sys.schemas s ON s.schema_id = t.schema_id
WHERE t.name = @TableName AND s.name = @SchemaName AND k.name = @Name AND k.type IN ('PK', 'UQ', 'F')",
                tableName, schemaName, keyName);
        }

        static bool Exists(Migration mig, string sql, string tableName, string schemaName, string name)
        {
            using (var c = new SqlConnection(mig.ConnectionString))
            {
                c.Open();
                var com = c.CreateCommand();
                com.CommandText = sql;
                com.Parameters.AddWithValue("@TableName", tableName);
                com.Parameters.AddWithValue("@SchemaName", schemaName);
                if (name != null)
                    com.Parameters.AddWithValue("@Name", name);
                return Convert.ToInt32(com.ExecuteScalar()) > 0;
            }
        }
    }
}
