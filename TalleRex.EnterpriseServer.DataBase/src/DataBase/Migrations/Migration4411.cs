/*
 * Adds a nullable integer column to invoice items, plus an index on it, unless the column already
 * exists.
 */
using System;
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4411, "#12966, Create additional Azure consumption invoice lines that were not billed before.")]
    public class Migration4411: Migration
    {
        public override void Up()
        {
            // The index is created inside the same guard, so it is created only when the column is
            // added; existing rows get NULL.
            Execute.Sql($@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'PartnerInvoiceItems' and COLUMN_NAME = 'AzureEcInvoiceId')
BEGIN
	ALTER TABLE [dbo].[PartnerInvoiceItems] ADD AzureEcInvoiceId int NULL;

	CREATE INDEX PartnerInvoiceItems_IX on dbo.PartnerInvoiceItems (AzureEcInvoiceId);
END
GO
");
        }

        public override void Down()
        {
            // This schema change cannot be rolled back.
            throw new NotSupportedException();
        }
    }
}
