/*
 * Removes nine quotas, IDs 701 to 709 in group 50, together with the plan and package settings in
 * HostingPlanQuotas and PackageQuotas that refer to them. Each ID is checked and deleted in its
 * own block, so one ID being absent or renamed does not stop the others.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4500L, "[#13330] Delete SkypeOnlineService Quotas")]
    public class Migration4500 : Migration
    {

        public override void Up()
        {
            // The guard needs group, ID and name all to match, so an ID reused under another name
            // keeps its plan and package rows. Within a block, HostingPlanQuotas and PackageQuotas
            // rows go first and Quotas last, so no plan or package row is left holding a QuotaID
            // that is gone from Quotas. For example, if row 703 carries a different name, all of
            // 703's rows stay while 701, 702 and 704 to 709 are removed. A second run finds no
            // matching quota row and deletes nothing.
            Execute.Sql(@"  
IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [GroupID] = 50 and [QuotaID] = 701 and [QuotaName] = N'Mos.SkypeOnlineFederation')
BEGIN
	DELETE FROM [dbo].[HostingPlanQuotas] WHERE [QuotaID] = 701
	DELETE FROM [dbo].[PackageQuotas] WHERE [QuotaID] = 701
	DELETE FROM [dbo].[Quotas] WHERE [QuotaID] = 701
END
GO
IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [GroupID] = 50 and [QuotaID] = 702 and [QuotaName] = N'Mos.SkypeOnlineConferencing')
BEGIN
	DELETE FROM [dbo].[HostingPlanQuotas] WHERE [QuotaID] = 702
	DELETE FROM [dbo].[PackageQuotas] WHERE [QuotaID] = 702
	DELETE FROM [dbo].[Quotas] WHERE [QuotaID] = 702
END
GO
IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [GroupID] = 50 and [QuotaID] = 703 and [QuotaName] = N'Mos.SkypeOnlineAllowVideo')
BEGIN
	DELETE FROM [dbo].[HostingPlanQuotas] WHERE [QuotaID] = 703
	DELETE FROM [dbo].[PackageQuotas] WHERE [QuotaID] = 703
	DELETE FROM [dbo].[Quotas] WHERE [QuotaID] = 703
END
GO
IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [GroupID] = 50 and [QuotaID] = 704 and [QuotaName] = N'Mos.SkypeOnlineEnterpriseVoice')
BEGIN
	DELETE FROM [dbo].[HostingPlanQuotas] WHERE [QuotaID] = 704
	DELETE FROM [dbo].[PackageQuotas] WHERE [QuotaID] = 704
	DELETE FROM [dbo].[Quotas] WHERE [QuotaID] = 704
END
GO
IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [GroupID] = 50 and [QuotaID] = 705 and [QuotaName] = N'Mos.SkypeOnlineEVNational')
BEGIN
	DELETE FROM [dbo].[HostingPlanQuotas] WHERE [QuotaID] = 705
	DELETE FROM [dbo].[PackageQuotas] WHERE [QuotaID] = 705
	DELETE FROM [dbo].[Quotas] WHERE [QuotaID] = 705
END
GO
IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [GroupID] = 50 and [QuotaID] = 706 and [QuotaName] = N'Mos.SkypeOnlineEVMobile')
BEGIN
	DELETE FROM [dbo].[HostingPlanQuotas] WHERE [QuotaID] = 706
	DELETE FROM [dbo].[PackageQuotas] WHERE [QuotaID] = 706
	DELETE FROM [dbo].[Quotas] WHERE [QuotaID] = 706
END
GO
IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [GroupID] = 50 and [QuotaID] = 707 and [QuotaName] = N'Mos.SkypeOnlineEVInternational')
BEGIN
	DELETE FROM [dbo].[HostingPlanQuotas] WHERE [QuotaID] = 707
	DELETE FROM [dbo].[PackageQuotas] WHERE [QuotaID] = 707
	DELETE FROM [dbo].[Quotas] WHERE [QuotaID] = 707
END
GO
IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [GroupID] = 50 and [QuotaID] = 708 and [QuotaName] = N'Mos.SkypeOnlineEnablePlansEditing')
BEGIN
	DELETE FROM [dbo].[HostingPlanQuotas] WHERE [QuotaID] = 708
	DELETE FROM [dbo].[PackageQuotas] WHERE [QuotaID] = 708
	DELETE FROM [dbo].[Quotas] WHERE [QuotaID] = 708
END
GO
IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [GroupID] = 50 and [QuotaID] = 709 and [QuotaName] = N'Mos.SkypeOnlinePhoneNumbers')
BEGIN
	DELETE FROM [dbo].[HostingPlanQuotas] WHERE [QuotaID] = 709
	DELETE FROM [dbo].[PackageQuotas] WHERE [QuotaID] = 709
	DELETE FROM [dbo].[Quotas] WHERE [QuotaID] = 709
END
GO");

        }

        public override void Down()
        {
        }


    }
}
