/*
 * Adds a nonclustered index on Applications.Name, and Down removes it. Both scripts first look the
 * index up by name on that table in sys.indexes, so running either step twice leaves the schema as
 * it is.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(5032, "#18353 Add IX_Applications_Name")]
    public class Migration5032 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = N'IX_Applications_Name' AND object_id = OBJECT_ID(N'[dbo].[Applications]'))
    CREATE NONCLUSTERED INDEX [IX_Applications_Name] ON [dbo].[Applications] ([Name] ASC)
GO
");
        }

        public override void Down()
        {
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.indexes WHERE name = N'IX_Applications_Name' AND object_id = OBJECT_ID(N'[dbo].[Applications]'))
    DROP INDEX [IX_Applications_Name] ON [dbo].[Applications]
GO
");
        }
    }
}
