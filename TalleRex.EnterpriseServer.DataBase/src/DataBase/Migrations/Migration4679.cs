/*
 * Adds a nullable MigrationDestinationUpn text column of up to 300 characters to ExchangeAccounts,
 * but only when that column is not already there.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Add MigrationDestinationUpn column to ExchangeAccounts.
    /// </summary>
    [Migration(4679, "Add MigrationDestinationUpn column to ExchangeAccounts for tenant-to-tenant migration")]
    public class Migration4679 : Migration
    {
        public override void Up()
        {
            // The existence check lets Up run again on a database that already has the column
            // without failing.
            if (!Schema.Table("ExchangeAccounts").Column("MigrationDestinationUpn").Exists())
            {
                Alter.Table("ExchangeAccounts")
                    .AddColumn("MigrationDestinationUpn").AsString(300).Nullable();
            }
        }

        public override void Down()
        {
        }
    }
}
