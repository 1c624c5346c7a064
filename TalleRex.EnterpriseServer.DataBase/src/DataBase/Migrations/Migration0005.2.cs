/*
 * Renumbers the Versions rows whose Version is 0, then rebuilds PK_Versions as a clustered primary
 * key on the Version column.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;
using FluentMigrator.SqlAnywhere;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(5, "Change Index for Migration table")]
    public class Migration0005 : Migration
    {
        public override void Up()
        {
            // Version-0 rows are walked newest BuildDate first and numbered -1, -2, -3 and so on.
            // For example, three such rows become -1 (newest), -2 and -3. This runs before the key
            // is created because repeated zeros could not sit under a primary key on Version.
            Execute.Sql(@"	DECLARE @CNT INT

            DECLARE @VAL VARCHAR(50)

            DECLARE @SQL VARCHAR(500)

            DECLARE @CURSOR CURSOR


            SET @CNT = -1

            SET @CURSOR = CURSOR SCROLL

                FOR

            SELECT [DatabaseVersion] FROM [Versions] WHERE [Version] = 0 ORDER BY [BuildDate] DESC

                OPEN @CURSOR

                FETCH NEXT FROM @CURSOR INTO @VAL

                WHILE @@FETCH_STATUS = 0

            BEGIN

            UPDATE [Versions] SET [Version] = @CNT WHERE [DatabaseVersion] = @VAL

            SET @CNT = @CNT - 1

            FETCH NEXT FROM @CURSOR INTO @VAL

            END

                CLOSE @CURSOR");
            // DROP IDX for Versions TABLE:
            if (this.KeyExists("Versions", "PK_Versions", "dbo"))
                Delete.PrimaryKey("PK_Versions").FromTable("Versions");

            // RECREATE IDX as CLUSTERED IDX for Versions TABLE WITH [Version] Column:
            Create.PrimaryKey("PK_Versions").OnTable("Versions").Column("Version").Clustered();
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
