/*
 * Adds three display-limit columns to CloudAgreementAcceptances in one block, guarded by a check
 * on QuantityOfAgreementDisplay.
 */
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.SqlServer;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2008, "Limiting CloudAgreementShow")]
    public class Migration2008 : Migration
    {
        public override void Up()
        {
// NOT NULL with DEFAULT fills existing rows with 0, the current date and time, and 0. If the guard
// column already exists, none of the three columns is added.
this.Execute.Sql(@"
IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND 
	OBJS.name='CloudAgreementAcceptances' AND COLS.name='QuantityOfAgreementDisplay')
BEGIN
	ALTER TABLE CloudAgreementAcceptances ADD [QuantityOfAgreementDisplay] int NOT NULL DEFAULT 0;
	ALTER TABLE CloudAgreementAcceptances ADD [LastDispayTime] datetime NOT NULL DEFAULT getdate();
	ALTER TABLE CloudAgreementAcceptances ADD [PeriodOfDisplayingInSec] int NOT NULL DEFAULT 0;
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
