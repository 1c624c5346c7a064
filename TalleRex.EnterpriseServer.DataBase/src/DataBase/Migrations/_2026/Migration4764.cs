/*
 * Adds a nonclustered index on EmailAddress in dbo.ExchangeAccountEmailAddresses when migrating
 * up, and drops it when migrating down. Both directions check sys.indexes first, so running either
 * one when the index is already present or already gone does nothing instead of raising an error.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    [Migration(4764, "#14298: Index EmailAddress for ExchangeAccountEmailAddresses cross-tenant lookup")]
    public class Migration4764 : Migration
    {
        public override void Up()
        {
            // The name check is tied to the table's object_id because SQL Server index names are
            // only unique per table. With ONLINE = OFF, the build locks the table until it
            // finishes.
            Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_ExchangeAccountEmailAddresses_EmailAddress'
                                           AND object_id = OBJECT_ID('dbo.ExchangeAccountEmailAddresses'))
BEGIN
    CREATE NONCLUSTERED INDEX [IX_ExchangeAccountEmailAddresses_EmailAddress]
        ON [dbo].[ExchangeAccountEmailAddresses] ([EmailAddress] ASC)
        WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF,
              ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END");
        }

        public override void Down()
        {
            // Uses the same guard as Up, so this step is safe to run even if Up never created the
            // index.
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_ExchangeAccountEmailAddresses_EmailAddress'
                                       AND object_id = OBJECT_ID('dbo.ExchangeAccountEmailAddresses'))
BEGIN
    DROP INDEX [IX_ExchangeAccountEmailAddresses_EmailAddress] ON [dbo].[ExchangeAccountEmailAddresses]
END");
        }
    }
}
