/*
 * Widens Versions.DatabaseVersion to a nullable nvarchar(1024). Nothing happens when the Versions
 * table does not exist.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2033, "Versions. Extend DatabaseVersion field")]
    public class Migration2033 : Migration
    {
        public override void Up()
        {
            Execute.Sql("IF EXISTS (SELECT * FROM sys.tables WHERE name = 'Versions')\n" +
                "BEGIN\n" +
                "	ALTER TABLE Versions\n" +
                "	ALTER COLUMN [DatabaseVersion] [nvarchar](1024) NULL\n" +
                "END\n ");
        }

        public override void Down()
        {
            // Down is unsupported, so reverting this step throws NotSupportedException.
            throw new System.NotSupportedException();
        }
    }
}
