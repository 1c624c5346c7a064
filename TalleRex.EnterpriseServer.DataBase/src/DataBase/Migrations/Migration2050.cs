/*
 * Adds a non-null IsNew bit defaulting to 1 to EcSubscriptions, so existing rows read 1; the step
 * is skipped when the sys.columns/sys.objects join already finds that column.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2050, "ALTER TABLE EcSubscriptions")]
    public class Migration2050 : Migration
    {
        public override void Up()
        {
        Execute.Sql(@"
IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND 
	OBJS.name='EcSubscriptions' AND COLS.name='IsNew')
BEGIN
	ALTER TABLE EcSubscriptions ADD [IsNew] bit NOT NULL DEFAULT 1;
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
