/*
 * Renames EcInvoices.InvoicesDate to InvoiceDate and adds a nullable InvoiceDate column to
 * EcTransactions. Both steps run only while InvoicesDate exists, so a rerun does neither.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4615, "#13706 Change ECommerce Invoices data model")]
	public class Migration4615 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'EcInvoices' AND COLUMN_NAME='InvoicesDate')
BEGIN
	EXEC sp_rename 'EcInvoices.InvoicesDate', 'InvoiceDate', 'COLUMN';
	ALTER TABLE [dbo].[EcTransactions] ADD InvoiceDate datetimeoffset NULL;
END
GO
            ");
		}

		public override void Down()
		{
		}
	}
}
