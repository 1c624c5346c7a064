/*
 * Adds an IsDefault flag to OrganizationServiceLevels and a unique index filtered to IsDefault =
 * 1. At most one row can have 1, while any number of rows can have 0.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4983, "#15631: Organization Service Level - IsDefault column")]
	public class Migration4983 : Migration
	{
        public override void Up()
        {
            // The GO between the steps lets the index batch compile after the column exists.
            // Existing rows all get 0, so the index builds without duplicates.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'IsDefault')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [IsDefault] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_IsDefault] DEFAULT (0);
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'UX_OrganizationServiceLevels_IsDefault')
BEGIN
    CREATE UNIQUE NONCLUSTERED INDEX [UX_OrganizationServiceLevels_IsDefault] ON [dbo].[OrganizationServiceLevels] ([IsDefault]) WHERE [IsDefault] = 1;
END
GO");
        }

        public override void Down()
		{
		}
	}
}
