using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Extensions
{
    /// <summary>
    /// Schema checks that migrations make before they decide what to run (Migration0001 and the
    /// early migrations), asked through the migration's own processor (FluentMigrator's Schema).
    /// </summary>
    public static class MigrationsExtension
    {
        public static bool TableExists(this Migration mig, string tableName, string schemaName)
        {
            return mig.Schema.Schema(schemaName).Table(tableName).Exists();
        }

        public static bool ColumnExists(this Migration mig, string tableName, string columnName, string schemaName)
        {
            return mig.Schema.Schema(schemaName).Table(tableName).Column(columnName).Exists();
        }

        /// <summary>
        /// A constraint of the table with that name (the callers ask for primary, unique and foreign keys).
        /// </summary>
        public static bool KeyExists(this Migration mig, string tableName, string keyName, string schemaName)
        {
            return mig.Schema.Schema(schemaName).Table(tableName).Constraint(keyName).Exists();
        }
    }
}
