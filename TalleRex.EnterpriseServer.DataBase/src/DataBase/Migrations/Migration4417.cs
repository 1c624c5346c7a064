/*
 * Adds a billing flag column to partner invoices, unless it already exists.
 */
using System;
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4417, "#12966, Create additional Azure consumption invoice lines that were not billed before.")]
    public class Migration4417: Migration
    {
        public override void Up()
        {
            // Because the column is NOT NULL with a default of 0, every existing invoice gets 0.
            Execute.Sql($@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'PartnerInvoices' and COLUMN_NAME = 'AllowBilling')
BEGIN
	ALTER TABLE [dbo].[PartnerInvoices] ADD AllowBilling bit NOT NULL DEFAULT 0;
END
GO
");
        }

        public override void Down()
        {
            // Rolling back is not supported.
            throw new NotSupportedException();
        }
    }
}
