/*
 * Drops the FK_Notes_TaggedItems foreign key from TaggedItems only when it exists, so the script
 * also succeeds where it is already gone.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2013, "Remove taggeditems - notes fk")]
    public class Migration2013 : Migration
    {
        public override void Up()
        {
            Execute.Sql($@"
IF EXISTS (SELECT 1 FROM SYS.OBJECTS WHERE NAME = 'FK_Notes_TaggedItems' AND TYPE='F')
BEGIN
ALTER TABLE TaggedItems DROP CONSTRAINT  FK_Notes_TaggedItems
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
