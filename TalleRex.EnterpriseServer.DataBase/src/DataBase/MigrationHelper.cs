using FluentMigrator;
using Microsoft.Data.SqlClient;
using System;

namespace TalleRex.EnterpriseServer.DataBase
{
    /// <summary>
    /// Edition is checked first so Express servers report false without querying the database
    /// property.
    /// </summary>
    public static class MigrationHelper
    {
        public static bool SupportsMemoryTables(this Migration mig)
        {
            using (var c = new SqlConnection(mig.ConnectionString))
            {
                c.Open();
                var com = c.CreateCommand();
                com.CommandText = "SELECT SERVERPROPERTY('Edition')";
                // A NULL edition leaves the check false and falls through to the database property
                // query.
                if (((string)com.ExecuteScalar())?.Contains("Express") == true)
                    return false;
                // The cast to bit lets ExecuteScalar be matched as bool; a NULL property reports no support.
                com.CommandText = "SELECT CAST(DatabasePropertyEx(DB_Name(), 'IsXTPSupported') as bit)";
                return com.ExecuteScalar() is true;
            }
        }
    }
}
