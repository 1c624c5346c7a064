/*
 * Adds a nullable nvarchar(256) ResourceGroup column to the AlertsTemplates user table unless the
 * column already exists. Existing templates get NULL, and reruns do nothing.
 */
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.SqlServer;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2005, "AlertTemplates add ResourceGroup")]
    public class Migration2005 : Migration
    {
        public override void Up()
        {
            this.Execute.Sql(@"
IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND 
	OBJS.name='AlertsTemplates' AND COLS.name='ResourceGroup')
BEGIN
	ALTER TABLE AlertsTemplates ADD [ResourceGroup] nvarchar(256) NULL;
END
GO
");
        }

        /// <summary>
        /// Empty, so a rollback keeps the column.
        /// </summary>
        public override void Down()
        {
        }
    }
}
