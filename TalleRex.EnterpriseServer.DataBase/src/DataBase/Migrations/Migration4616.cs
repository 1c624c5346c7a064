/*
 * Gives the IntuneApps and IntuneAppsOrgs tables a LastUpdated timestamp, removes IsUpdated from
 * IntuneApps, and adds three unique constraints. Everything runs as one script of GO-separated
 * batches inside Up, and each batch is guarded by a catalog lookup.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4616, "#13707 Add IsCertificateOverrided flag to track manually edited certification skills")]
	public class Migration4616 : Migration
	{
		/// <summary>
		/// Each UNIQUE constraint is looked up by name across all of sys.objects, not per table.
		/// Adding one fails if its columns already hold duplicate values, for example two
		/// IntuneApps rows with the same Name or two IntuneAppsOrgs rows with the same AppId.
		/// </summary>
		public override void Up()
		{
			// Each step is checked separately, so a rerun only applies what is still missing. The
			// default timestamp fills LastUpdated in existing rows.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns
               WHERE object_id = OBJECT_ID(N'[dbo].[IntuneApps]')
               AND name = 'LastUpdated')
BEGIN
    ALTER TABLE [dbo].IntuneApps
    ADD LastUpdated DateTimeOffset NOT NULL DEFAULT SYSDATETIMEOFFSET();
END
GO

IF EXISTS (SELECT * FROM sys.columns
               WHERE object_id = OBJECT_ID(N'[dbo].[IntuneApps]')
               AND name = 'IsUpdated')
BEGIN
	ALTER TABLE [dbo].IntuneApps
    DROP COLUMN IsUpdated
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns
               WHERE object_id = OBJECT_ID(N'[dbo].[IntuneAppsOrgs]')
               AND name = 'LastUpdated')
BEGIN
    ALTER TABLE [dbo].IntuneAppsOrgs
    ADD LastUpdated DateTimeOffset NOT NULL DEFAULT SYSDATETIMEOFFSET();
END
GO

IF NOT EXISTS (SELECT * FROM sys.objects WHERE name = 'IX_IntuneApps_Name' AND type = 'UQ')
BEGIN
    ALTER TABLE IntuneApps
    ADD CONSTRAINT IX_IntuneApps_Name UNIQUE ([Name]);
END
GO

IF NOT EXISTS (SELECT * FROM sys.objects WHERE name = 'UQ_IntuneAppsOrgs_AppId' AND type = 'UQ')
BEGIN
    ALTER TABLE IntuneAppsOrgs
    ADD CONSTRAINT UQ_IntuneAppsOrgs_AppId UNIQUE (AppId);
END
GO

IF NOT EXISTS (SELECT * FROM sys.objects WHERE name = 'UQ_IntuneAppsOrgs_OrgItemId_IntuneAppId' AND type = 'UQ')
BEGIN
    ALTER TABLE IntuneAppsOrgs
    ADD CONSTRAINT UQ_IntuneAppsOrgs_OrgItemId_IntuneAppId UNIQUE (OrgItemId, IntuneAppId);
END
GO
");
		}

		/// <summary>
		/// Makes no changes, so rolling back leaves both tables as Up left them.
		/// </summary>
		public override void Down()
		{
		}
	}
}
