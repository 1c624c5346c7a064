/*
 * Adds a Billed flag to PartnerInvoices and removes its AllowBilling column. Each step sits behind
 * a schema check, so a rerun skips whatever is already done.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4420, "#12966, Create additional Azure consumption invoice lines that were not billed before.")]
    public class Migration4420 : Migration
    {
        public override void Up()
        {
            // The default on Billed gives existing rows 0. AllowBilling's default constraint has
            // no fixed name, so it is looked up in sys.default_constraints. It is dropped first
            // because SQL Server will not drop a column that a constraint still depends on.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'PartnerInvoices' and COLUMN_NAME = 'Billed')
BEGIN
	ALTER TABLE [dbo].[PartnerInvoices] ADD Billed bit NOT NULL DEFAULT 0;
END
GO

IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'PartnerInvoices' and COLUMN_NAME = 'AllowBilling')
BEGIN
	DECLARE @ConstraintName nvarchar(200)
	SELECT @ConstraintName = Name FROM SYS.DEFAULT_CONSTRAINTS
	WHERE PARENT_OBJECT_ID = OBJECT_ID('PartnerInvoices')
	AND PARENT_COLUMN_ID = (SELECT column_id FROM sys.columns
							WHERE NAME = N'AllowBilling'
							AND object_id = OBJECT_ID(N'PartnerInvoices'))
	IF @ConstraintName IS NOT NULL
		EXEC('ALTER TABLE PartnerInvoices DROP CONSTRAINT ' + @ConstraintName)

	ALTER TABLE [dbo].[PartnerInvoices] DROP COLUMN AllowBilling;
END
GO

");
        }

        public override void Down()
        {
        }
    }
}
