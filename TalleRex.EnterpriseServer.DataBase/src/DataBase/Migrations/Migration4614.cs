/*
 * Adds a nullable datetimeoffset column InvoicesDate to EcInvoices when information_schema shows
 * it is missing. Existing rows get NULL.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4614, "#13706 Change ECommerce Invoices data model")]
	public class Migration4614 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'EcInvoices' AND COLUMN_NAME='InvoicesDate')
BEGIN
	ALTER TABLE [dbo].[EcInvoices] ADD InvoicesDate datetimeoffset NULL;
END
GO
            ");
		}

		public override void Down()
		{
		}
	}
}
