/*
 * Adds three hidden Account Management quotas and grants them to existing hosting plans, all in
 * one SQL script. The script creates a resource group with ShowGroup 0 and adds the quotas to it
 * with HideQuota 1. It then narrows GetQuotas to visible groups, which drops the new quotas from
 * general listings, and adds GetAccountManagementQuotas as the procedure that reads them. Quota
 * type IDs come from the QuotaType enum and are written into the SQL text as decimal digits.
 * Migrating down throws.
 */
using FluentMigrator;
using TalleRex.Providers.Base.OS;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Migration 4077 later rewrites the descriptions of the quotas added here.
    /// </summary>
    [Migration(4074, "#10984: Invisible Quotas")]
    public class Migration4074 : Migration
    {
        public override void Up()
        {
            // Add Account Management quotas and resource group
            Execute.Sql($@"
DECLARE @NextQuotaOrder INT = (SELECT ISNULL(MAX(QuotaOrder), 0) + 1 FROM [dbo].[Quotas])
DECLARE @NextResourceGroupId INT = (SELECT ISNULL(MAX(GroupID), 0) + 1 FROM [dbo].[ResourceGroups])
DECLARE @NextResourceGroupOrder INT = (SELECT ISNULL(MAX(GroupOrder), 0) + 1 FROM [dbo].[ResourceGroups])

IF NOT EXISTS (SELECT * FROM [dbo].[ResourceGroups] WHERE [GroupName] = {"'Account Management'"})
BEGIN
	INSERT [dbo].[ResourceGroups] ([GroupID], [GroupName], [GroupOrder], [GroupController], [ShowGroup])
	VALUES (@NextResourceGroupId, {"'Account Management'"}, @NextResourceGroupOrder, NULL, 0)
END
SET @NextResourceGroupId = (SELECT [GroupID] FROM [dbo].[ResourceGroups] WHERE [GroupName] = {"'Account Management'"})

IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = {"'AccountManagement.Technicians'"})
BEGIN
    INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [HideQuota]) 
    VALUES (({"SELECT MAX(QuotaID) + 1 FROM [dbo].[Quotas]"}), @NextResourceGroupId, @NextQuotaOrder, {"'AccountManagement.Technicians'"}, N'Serveradmin Peers', {((int)QuotaType.QUOTATYPE_ALLOCATED).ToString("D")}, 0, 1)
END

IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = {"'AccountManagement.Resellers'"})
BEGIN
    INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [HideQuota]) 
    VALUES (({"SELECT MAX(QuotaID) + 1 FROM [dbo].[Quotas]"}), @NextResourceGroupId, @NextQuotaOrder, {"'AccountManagement.Resellers'"}, N'Creation of Reseller Accounts', {((int)QuotaType.QUOTATYPE_ACCOUNT).ToString("D")}, 0, 1)
END

IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = {"'AccountManagement.Customers'"})
BEGIN
    INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [HideQuota]) 
    VALUES (({"SELECT MAX(QuotaID) + 1 FROM [dbo].[Quotas]"}), @NextResourceGroupId, @NextQuotaOrder, {"'AccountManagement.Customers'"}, N'Customers', {((int)QuotaType.QUOTATYPE_ALLOCATED).ToString("D")}, 0, 1)
END
GO

ALTER PROCEDURE [dbo].[GetQuotas]
AS
SELECT
	Q.GroupID,
	Q.QuotaID,
	Q.QuotaName,
	RG.GroupName,
	Q.QuotaDescription,
	Q.QuotaTypeID
FROM Quotas AS Q
INNER JOIN ResourceGroups AS RG ON Q.GroupID = RG.GroupID
WHERE RG.ShowGroup = 1
ORDER BY RG.GroupOrder, Q.QuotaOrder
RETURN
GO

CREATE PROCEDURE [dbo].[GetAccountManagementQuotas]
(
	@PackageID INT = NULL
)
AS
SELECT
	Q.GroupID,
	Q.QuotaID,
	Q.QuotaName,
	RG.GroupName,
	Q.QuotaDescription,
	Q.QuotaTypeID,
	CASE
		WHEN @PackageID IS NOT NULL 
		THEN dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID)
		ELSE NULL
	END AS QuotaValue,
	ISNULL(dbo.CalculateQuotaUsage(@PackageID, Q.QuotaID), 0) AS QuotaUsedValue
FROM Quotas AS Q
INNER JOIN ResourceGroups AS RG ON Q.GroupID = RG.GroupID
WHERE RG.GroupName = 'Account Management' AND RG.ShowGroup = 0
ORDER BY RG.GroupOrder, Q.QuotaOrder
RETURN
GO

DECLARE @NewQuotas TABLE
(
    QuotaID INT,
    QuotaValue INT
)

INSERT INTO @NewQuotas (QuotaID, QuotaValue)
SELECT QuotaID, (CASE WHEN QuotaName = {"'AccountManagement.Technicians'"} OR QuotaName = {"'AccountManagement.Customers'"} THEN -1 ELSE 1 END)
FROM [dbo].[Quotas] WHERE QuotaName IN ({"'AccountManagement.Technicians'"}, {"'AccountManagement.Resellers'"}, {"'AccountManagement.Customers'"})

DECLARE @PlanId INT

DECLARE PlanCursor CURSOR FOR
SELECT DISTINCT PlanID FROM [dbo].[HostingPlanQuotas]

OPEN PlanCursor
FETCH NEXT FROM PlanCursor INTO @PlanId
WHILE @@FETCH_STATUS = 0
BEGIN
    INSERT INTO [dbo].[HostingPlanQuotas] (PlanID, QuotaID, QuotaValue)
    SELECT @PlanId, QuotaID, QuotaValue FROM @NewQuotas

    FETCH NEXT FROM PlanCursor INTO @PlanId
END

CLOSE PlanCursor
DEALLOCATE PlanCursor
RETURN
GO
        ");
        }
        /// <summary>
        /// No rollback: migrating down throws NotImplementedException.
        /// </summary>
        public override void Down() => throw new NotImplementedException();
    }
}
