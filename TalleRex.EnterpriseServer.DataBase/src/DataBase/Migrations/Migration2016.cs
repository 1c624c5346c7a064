/*
 * Drops the FK_Notes_AccessItems foreign key from the AccessItems table.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2016, "Remove accessitems - notes fk")]
    public class Migration2016 : Migration
    {
        public override void Up()
        {
            // The sys.objects check with TYPE='F' skips the drop when the constraint is absent, so
            // a rerun does not fail.
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM SYS.OBJECTS WHERE NAME = 'FK_Notes_AccessItems' AND TYPE='F')
BEGIN
ALTER TABLE AccessItems DROP CONSTRAINT  FK_Notes_AccessItems
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
