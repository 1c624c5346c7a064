/*
 * Migration 2001 runs one SQL script that moves the SharePoint Online site and storage quotas from
 * their Mos.O names to unprefixed names, and registers service item type 300 in group 50. Each
 * quota goes through three steps. Rows under ID 60064 or 60065 are removed, a row at 710 or 711
 * that still has the old name is renamed, and the new name is inserted only if no row has it yet.
 * Every step checks first, so a second run changes nothing.
 */
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.SqlServer;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2001, "Sometimes this code is suddenly missing")]
    public class Migration2001 : Migration
    {

        /// <summary>
        /// Example: 'Mos.O.SharePointOnline.Sites' is stored under 60064 and nothing is at 710. The
        /// HostingPlanQuotas and PackageQuotas rows for 60064 are deleted before the Quotas row, so
        /// no plan or package keeps that ID. The name check then finds nothing, and row 710 is
        /// inserted with QuotaOrder 1074. If 710 had held the old name, it would have been renamed
        /// and the insert skipped.
        /// </summary>
        public override void Up()
        {

// Old Mos.O quota rows are renamed or removed, then recreated under fixed IDs 710 and 711, so each
// quota name ends up existing once.
this.Execute.Sql(@"
-- SharePoint Online Quotas
IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaID] = 60064 AND [QuotaName] = 'Mos.O.SharePointOnline.Sites')
BEGIN

	DELETE [dbo].[HostingPlanQuotas]
	WHERE [QuotaID] = 60064

	DELETE  [dbo].[PackageQuotas]
	WHERE QuotaId = 60064

	DELETE [dbo].[Quotas] 
	WHERE [QuotaID] = 60064 AND [QuotaName] = 'Mos.O.SharePointOnline.Sites'
END

IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaID] = 710 AND [QuotaName] = 'Mos.O.SharePointOnline.Sites')
BEGIN
	UPDATE [dbo].[Quotas] 
	SET [QuotaName] = 'SharePointOnline.Sites'
	WHERE [QuotaID] = 710 AND [QuotaName] = 'Mos.O.SharePointOnline.Sites'
END

GO

IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'SharePointOnline.Sites')
BEGIN
	INSERT [dbo].[Quotas] 
	([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (710, 50, 1074, N'SharePointOnline.Sites', N'SharePointOnline Site Collections', 2, 0, NULL, NULL)   
END
GO

IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaID] = 60065 AND [QuotaName] = 'Mos.O.SharePointOnline.MaxStorage')
BEGIN
	DELETE [dbo].[HostingPlanQuotas]
	WHERE [QuotaID] = 60065

	DELETE  [dbo].[PackageQuotas]
	WHERE QuotaId = 60065

	DELETE [dbo].[Quotas] 
	WHERE [QuotaID] = 60065 AND [QuotaName] = 'Mos.O.SharePointOnline.MaxStorage'
END
GO

IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaID] = 711 AND [QuotaName] = 'Mos.O.SharePointOnline.MaxStorage')
BEGIN
	UPDATE [dbo].[Quotas] 
	SET [QuotaName] = 'SharePointOnline.MaxStorage'
	WHERE [QuotaID] = 711 AND [QuotaName] = 'Mos.O.SharePointOnline.MaxStorage'
END

IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'SharePointOnline.MaxStorage')
BEGIN
	INSERT [dbo].[Quotas] 
	([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (711, 50, 1075, N'SharePointOnline.MaxStorage', N'SharePointOnline Max site storage, MB', 3, 0, NULL, NULL)   
END
GO


IF NOT EXISTS (SELECT * FROM [dbo].[ServiceItemTypes] WHERE [DisplayName] = 'SharePointOnlineSiteCollection' AND [ItemTypeID] = 300)
BEGIN
	INSERT [dbo].[ServiceItemTypes] ([ItemTypeID], [GroupID], [DisplayName], [TypeName], [TypeOrder], [CalculateDiskSpace], [CalculateBandwidth], [Suspendable], [Disposable], [Searchable], [Importable], [Backupable]) 
	VALUES (300, 50, N'SharePointOnlineSiteCollection', N'TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection, TalleRex.Providers.Base', 26, 1, 0, 0, 1, 1, 1, 1)
END
");
        }

        /// <summary>
        /// Down is empty, so rolling back leaves the renamed quotas and item type 300 in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
