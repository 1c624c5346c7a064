/*
 * Adds a nullable INT SkillsetFallbackSubgroupId column to dbo.SchedulingGroups when sys.columns
 * shows it is missing; no foreign key is declared, so the database does not check its values.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4639, "[#13828] [Telrivan] Skillset Fallback Group + Skill-first selection")]
    public class Migration4639 : Migration
    {
        public override void Up()
        {
            Execute.Sql("IF NOT EXISTS (\r\n    SELECT * FROM sys.columns\r\n    WHERE object_id = OBJECT_ID(N'[dbo].[SchedulingGroups]')\r\n    AND name = 'SkillsetFallbackSubgroupId'\r\n)\r\nBEGIN\r\n    ALTER TABLE [dbo].[SchedulingGroups]\r\n    ADD [SkillsetFallbackSubgroupId] INT NULL;\r\nEND\r\nGO");
        }

        public override void Down()
        {
        }
    }
}
