/*
 * Recreates GetHostingPlanQuotas, which returns two result sets for a plan. The first lists the
 * shown resource groups with their enabled state, parent allocation and disk and bandwidth flags.
 * The second lists the quotas that are not hidden, with the plan's value, the parent package's
 * value and any matching O365 offer.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;
using FluentMigrator.SqlAnywhere;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(15, "Change in sorting Office 365 quotas")]
    public class Migration0015 : Migration
    {
        public override void Up()
        {
            // A ServerID of 0 is replaced by the package's own server. Quotas are ordered by the
            // first, unnamed column. For names starting with Mos.O., that column holds the
            // description, and non-addons get a '_' prefix that keeps them apart from addons.
            // Other quotas use str(QuotaOrder), a right-aligned 10-character string, so 6 and 12
            // compare as '         6' and '        12'. Offers match on QuotaName from character
            // 7, right-trimmed, so 'Mos.O.ABC' matches OfferId 'ABC'. Addon descriptions drop ',
            // seats'.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetHostingPlanQuotas')
DROP PROCEDURE GetHostingPlanQuotas
GO

CREATE PROCEDURE [dbo].[GetHostingPlanQuotas]
(
	@ActorID int,
	@PlanID int,
	@PackageID int,
	@ServerID int
)
AS

IF dbo.CheckActorParentPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

DECLARE @IsAddon bit

IF @ServerID = 0
SELECT @ServerID = ServerID FROM Packages
WHERE PackageID = @PackageID

SELECT
	RG.GroupID,
	RG.GroupName,
	CASE
		WHEN HPR.CalculateDiskSpace IS NULL THEN CAST(0 as bit)
		ELSE CAST(1 as bit)
	END AS Enabled,
	CASE
		WHEN RG.GroupName = 'Service Levels' THEN dbo.GetPackageServiceLevelResource(@PackageID, RG.GroupID, @ServerID)
		ELSE dbo.GetPackageAllocatedResource(@PackageID, RG.GroupID, @ServerID)
	END AS ParentEnabled,
	ISNULL(HPR.CalculateDiskSpace, 1) AS CalculateDiskSpace,
	ISNULL(HPR.CalculateBandwidth, 1) AS CalculateBandwidth
FROM ResourceGroups AS RG 
LEFT OUTER JOIN HostingPlanResources AS HPR ON RG.GroupID = HPR.GroupID AND HPR.PlanID = @PlanID
WHERE (RG.ShowGroup = 1)
ORDER BY RG.GroupOrder


SELECT
	CASE WHEN Q.QuotaName like 'Mos.O.%'
		THEN CASE WHEN O.IsAddon = 1 THEN Q.QuotaDescription ELSE '_' + Q.QuotaDescription END
		ELSE str(Q.QuotaOrder) 
	END,
	Q.QuotaID,
	Q.GroupID,
	Q.QuotaName,
	CASE WHEN isnull(O.IsAddon, 0)=1 THEN replace(Q.QuotaDescription, ', seats', '') ELSE Q.QuotaDescription END AS QuotaDescription,
	Q.QuotaTypeID,
	O.OfferId,
	O.DisplayName,
	isnull(O.IsAddon, 0) AS IsO365Addon,
	isnull(O.UnitType, '') AS O365UnitType,
	ISNULL(HPQ.QuotaValue, 0) AS QuotaValue,
	dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID) AS ParentQuotaValue,
	Q.Editor
FROM Quotas AS Q
LEFT OUTER JOIN HostingPlanQuotas AS HPQ ON Q.QuotaID = HPQ.QuotaID AND HPQ.PlanID = @PlanID
LEFT OUTER JOIN O365Offers AS O on (rtrim(substring(Q.QuotaName, 7, 50)) collate Latin1_General_CI_AS = O.OfferId)
WHERE Q.HideQuota IS NULL OR Q.HideQuota = 0
ORDER BY 1
RETURN
GO
");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
