/*
 * Adds a non-null bit column IsNew to EcSubscriptions with default 1, and skips this when the
 * column already exists.
 */
namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;

    [Migration(2050, "ALTER TABLE EcSubscriptions")]
    public class Migration2050 : Migration
    {
        public override void Up()
        {
            // Because of the default, existing rows get 1 when the column is added.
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
