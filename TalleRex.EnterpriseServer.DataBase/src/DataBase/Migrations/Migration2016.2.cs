/*
 * Drops the FK_Notes_AccessItems foreign key from AccessItems only when sys.objects lists it, so
 * the step succeeds where the key is already gone; Down does nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2016, "Remove accessitems - notes fk")]
    public class Migration2016 : Migration
    {
        public override void Up()
        {
            this.Execute.Sql(
@"
IF EXISTS (SELECT 1 FROM SYS.OBJECTS WHERE NAME = 'FK_Notes_AccessItems' AND TYPE='F')
BEGIN
ALTER TABLE AccessItems DROP CONSTRAINT  FK_Notes_AccessItems
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
