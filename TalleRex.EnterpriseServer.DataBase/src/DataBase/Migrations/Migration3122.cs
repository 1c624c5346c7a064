/*
 * Runs a single SQL Server script as a FluentMigrator migration. The script first repoints
 * existing service items and services from old item type and provider IDs to newer ones. It then
 * strips out several resource groups (numbered 5, 10, 22, 6, 42, 31, 32, 21 and 24, plus some
 * named quotas), along with their tables and stored procedures. Finally it rebuilds the
 * ExchangeAccountsDecryptedFull view and the two account procedures that read from it. Down does
 * nothing, so the changes are one-way once version 3122 is recorded as applied.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// FluentMigrator applies migrations in ascending version order and records each applied version,
/// so this script runs once per database, after every migration with a lower number.
/// </summary>
[Migration(3122, "#3243: Remove obsolete provider classes and tables")]
public class Migration3122 : Migration
{
	/// <summary>
	/// Each group is removed child-first. Plan and package quotas go before Quotas, and
	/// Quotas.ItemTypeID is nulled before ServiceItemTypes rows go. ServiceDefaultProperties,
	/// VirtualServices and Services go before Providers. ResourceGroups rows go last, so no
	/// remaining row points at one that was just deleted. Table and procedure drops sit behind IF
	/// EXISTS checks, and a DELETE that matches nothing affects zero rows, so those steps do not
	/// fail when the objects are already gone.
	/// </summary>
	public override void Up()
	{
        // CREATE VIEW and CREATE PROCEDURE must each start a batch, which is why the GO lines must
        // stay around them. The view uses DISTINCT subqueries in its left joins so that each
        // account appears once: an account listed twice in LyncUsers still yields one row, with
        // IsLyncUser = 1. In GetExchangeAccountsPaged, account types, filter column and sort
        // column are pattern-checked before the key is opened, so that early RETURN has nothing to
        // close. Those three values are then concatenated into the SQL text, while @FilterValue
        // and the paging values are passed to sp_executesql as parameters. The procedure returns
        // two result sets: the total count, then one page. For example, StartRow 20 with
        // MaximumRows 10 returns rows 21 to 30. An OrganizationLocationId of 0 selects accounts
        // with no location, and a negative value adds no location filter. In GetExchangeAccount,
        // an @ItemID of 0 matches an account in any item.
        Execute.Sql(@"
-- force upgrade MsSQL2005-2008 to MsSQL2012
UPDATE [dbo].[ServiceItems]
   SET [ItemTypeID] = 37
 WHERE [ItemTypeID] in (31,21)
GO
UPDATE [dbo].[ServiceItems]
   SET [ItemTypeID] = 38
 WHERE [ItemTypeID] in (32, 22)
GO

UPDATE [dbo].[Services]
   SET [ProviderID] = 209
 WHERE [ProviderID] in (16, 202)
GO

DELETE HPQ
FROM 
Quotas Q INNER JOIN HostingPlanQuotas HPQ ON
Q.QuotaId = HPQ.QuotaID
WHERE Q.QuotaName = 'Web.AspNet11' or Q.QuotaName = 'Web.Htaccess' or Q.QuotaName = 'Web.CpuThrottleLimit' or Q.QuotaName = 'Web.CpuThrottleUnderLoadLimit';

DELETE PQ
FROM 
Quotas Q INNER JOIN PackageQuotas PQ ON
Q.QuotaId = PQ.QuotaID
WHERE Q.QuotaName = 'Web.AspNet11' or Q.QuotaName = 'Web.Htaccess' or Q.QuotaName = 'Web.CpuThrottleLimit' or Q.QuotaName = 'Web.CpuThrottleUnderLoadLimit';

DELETE from Quotas
WHERE QuotaName = 'Web.AspNet11' or QuotaName = 'Web.Htaccess' or QuotaName = 'Web.CpuThrottleLimit' or QuotaName = 'Web.CpuThrottleUnderLoadLimit';

--return ASP
UPDATE Quotas  
SET HideQuota = 0
WHERE QuotaName = 'Web.Asp';

--return Statistics
UPDATE ResourceGroups
SET ShowGroup = 1
WHERE GroupName = 'Statistics';


------------------------MsSQL2000 MsSQL2005 MsSQL2008 MySQL4---------------------------
DELETE HPQ
FROM 
Quotas Q INNER JOIN HostingPlanQuotas HPQ ON
Q.QuotaId = HPQ.QuotaID
WHERE Q.GroupID = 5 or Q.GroupID = 10 or Q.GroupId = 22 or Q.GroupID = 6;

DELETE from PackageResources
WHERE GroupID = 5 or GroupID = 10 or GroupId = 22 or GroupID = 6;

DELETE PQ
FROM 
Quotas Q INNER JOIN PackageQuotas PQ ON
Q.QuotaId = PQ.QuotaID
WHERE Q.GroupID = 5 or Q.GroupID = 10 or Q.GroupId = 22 or Q.GroupID = 6;

UPDATE Q
SET ItemTypeID = NULL
FROM
ServiceItemTypes SIT INNER JOIN Quotas Q ON
SIT.ItemTypeID = Q.ItemTypeID
WHERE SIT.GroupID = 5 or SIT.GroupID = 10 or SIT.GroupId = 22 or SIT.GroupID = 6;

DELETE from Quotas
WHERE GroupID = 5 or GroupID = 10 or GroupId = 22 or GroupID = 6;

DELETE from ServiceItemTypes
WHERE GroupID = 5 or GroupID = 10 or GroupId = 22 or GroupID = 6;

DELETE SDP
FROM 
Providers P INNER JOIN ServiceDefaultProperties SDP ON
P.ProviderID = SDP.ProviderID
WHERE P.GroupID = 5 or P.GroupID = 10 or P.GroupId = 22 or P.GroupID = 6;

DELETE from Providers
WHERE GroupID = 5 or GroupID = 10 or GroupId = 22 or GroupID = 6;

DELETE from VirtualGroups
WHERE GroupID = 5 or GroupID = 10 or GroupId = 22 or GroupID = 6;

DELETE from HostingPlanResources
WHERE GroupID = 5 or GroupID = 10 or GroupId = 22 or GroupID = 6;

DELETE from PackagesDiskspace
WHERE GroupID = 5 or GroupID = 10 or GroupId = 22 or GroupID = 6;

DELETE from ResourceGroups
WHERE GroupName = 'MsSQL2000' or GroupName = 'MsSQL2005' or GroupName = 'MsSQL2008' or GroupName = 'MySQL4';

-----------------------------------------------HeliconZoo--------------------------------------------------------------

DELETE HPQ
FROM 
Quotas Q INNER JOIN HostingPlanQuotas HPQ ON
Q.QuotaId = HPQ.QuotaID
WHERE Q.GroupID = 42 ;

DELETE from PackageResources
WHERE GroupID = 42;

DELETE PQ
FROM 
Quotas Q INNER JOIN PackageQuotas PQ ON
Q.QuotaId = PQ.QuotaID
WHERE Q.GroupID = 42;

UPDATE Q
SET ItemTypeID = NULL
FROM
ServiceItemTypes SIT INNER JOIN Quotas Q ON
SIT.ItemTypeID = Q.ItemTypeID
WHERE SIT.GroupID = 42;

DELETE from Quotas
WHERE GroupID = 42;

DELETE from ServiceItemTypes
WHERE GroupID = 42;

DELETE SDP
FROM 
Providers P INNER JOIN ServiceDefaultProperties SDP ON
P.ProviderID = SDP.ProviderID
WHERE P.GroupID = 42;

DELETE VS
FROM [VirtualServices] VS
Join [Services] S on S.ServiceID = VS.ServiceID
join Providers P on P.ProviderID = s.ProviderID
where p.GroupID = 42

DELETE S
FROM [Services] S
join Providers P on P.ProviderID = s.ProviderID
where p.GroupID = 42

DELETE from Providers
WHERE GroupID = 42;

DELETE from VirtualGroups
WHERE GroupID = 42;

DELETE from HostingPlanResources
WHERE GroupID = 42;

DELETE from PackagesDiskspace
WHERE GroupID = 42;

DELETE from ResourceGroups
WHERE GroupName = 'HeliconZoo';


----------------------------------------------BlackBerry---------------------------------------------------------------

--delete BlackBerry tables and stored procedures
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'BlackBerryUsers')
	DROP TABLE dbo.BlackBerryUsers;
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddBlackBerryUser')
DROP PROCEDURE AddBlackBerryUser
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'CheckBlackBerryUserExists')
DROP PROCEDURE CheckBlackBerryUserExists
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetBlackBerryUsers')
DROP PROCEDURE GetBlackBerryUsers
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetBlackBerryUsersCount')
DROP PROCEDURE GetBlackBerryUsersCount
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteBlackBerryUser')
DROP PROCEDURE DeleteBlackBerryUser
GO

--Delete BlackBerry provider
DELETE HPQ
FROM 
Quotas Q INNER JOIN HostingPlanQuotas HPQ ON
Q.QuotaId = HPQ.QuotaID
WHERE Q.GroupID = 31 ;

DELETE from PackageResources
WHERE GroupID = 31;

DELETE PQ
FROM 
Quotas Q INNER JOIN PackageQuotas PQ ON
Q.QuotaId = PQ.QuotaID
WHERE Q.GroupID = 31;

UPDATE Q
SET ItemTypeID = NULL
FROM
ServiceItemTypes SIT INNER JOIN Quotas Q ON
SIT.ItemTypeID = Q.ItemTypeID
WHERE SIT.GroupID = 31;

DELETE from Quotas
WHERE GroupID = 31;

DELETE from ServiceItemTypes
WHERE GroupID = 31;

DELETE SDP
FROM 
Providers P INNER JOIN ServiceDefaultProperties SDP ON
P.ProviderID = SDP.ProviderID
WHERE P.GroupID = 31;

DELETE VS
FROM [VirtualServices] VS
Join [Services] S on S.ServiceID = VS.ServiceID
join Providers P on P.ProviderID = s.ProviderID
where p.GroupID = 31

DELETE S
FROM [Services] S
join Providers P on P.ProviderID = s.ProviderID
where p.GroupID = 31

DELETE from Providers
WHERE GroupID = 31;

DELETE from VirtualGroups
WHERE GroupID = 31;

DELETE from HostingPlanResources
WHERE GroupID = 31;

DELETE from PackagesDiskspace
WHERE GroupID = 31;

DELETE from ResourceGroups
WHERE GroupName = 'BlackBerry';

--------------------------------------OCS----------------------------------------------------------

--OCS 
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'OCSUsers')
	DROP TABLE dbo.OCSUsers;
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddOCSUser')
DROP PROCEDURE AddOCSUser
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'CheckOCSUserExists')
DROP PROCEDURE CheckOCSUserExists
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetOCSUsers')
DROP PROCEDURE GetOCSUsers
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetOCSUsersCount')
DROP PROCEDURE GetOCSUsersCount
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteOCSUser')
DROP PROCEDURE DeleteOCSUser
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetInstanceID')
DROP PROCEDURE GetInstanceID
GO


--Delete OCS provider
DELETE HPQ
FROM 
Quotas Q INNER JOIN HostingPlanQuotas HPQ ON
Q.QuotaId = HPQ.QuotaID
WHERE Q.GroupID = 32 ;

DELETE from PackageResources
WHERE GroupID = 32;

DELETE PQ
FROM 
Quotas Q INNER JOIN PackageQuotas PQ ON
Q.QuotaId = PQ.QuotaID
WHERE Q.GroupID = 32;

UPDATE Q
SET ItemTypeID = NULL
FROM
ServiceItemTypes SIT INNER JOIN Quotas Q ON
SIT.ItemTypeID = Q.ItemTypeID
WHERE SIT.GroupID = 32;

DELETE from Quotas
WHERE GroupID = 32;

DELETE from ServiceItemTypes
WHERE GroupID = 32;

DELETE SDP
FROM 
Providers P INNER JOIN ServiceDefaultProperties SDP ON
P.ProviderID = SDP.ProviderID
WHERE P.GroupID = 32;

DELETE VS
FROM [VirtualServices] VS
Join [Services] S on S.ServiceID = VS.ServiceID
join Providers P on P.ProviderID = s.ProviderID
where p.GroupID = 32

DELETE S
FROM [Services] S
join Providers P on P.ProviderID = s.ProviderID
where p.GroupID = 32

DELETE from Providers
WHERE GroupID = 32;

DELETE from VirtualGroups
WHERE GroupID = 32;

DELETE from HostingPlanResources
WHERE GroupID = 32;

DELETE from PackagesDiskspace
WHERE GroupID = 32;

DELETE from ResourceGroups
WHERE GroupName = 'OCS' or GroupName = 'OCSEdge';


----------------------------------------------------CRM--------------------------------------------------------

-- CRM 
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'CRMUsers')
	DROP TABLE dbo.CRMUsers;
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetCRMUsersCount')
DROP PROCEDURE GetCRMUsersCount
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetCRMUsers')
DROP PROCEDURE GetCRMUsers
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetCRMOrganizationUsers')
DROP PROCEDURE GetCRMOrganizationUsers
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'InsertCRMUser')
DROP PROCEDURE InsertCRMUser
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateCRMUser')
DROP PROCEDURE UpdateCRMUser
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetCRMUser')
DROP PROCEDURE GetCRMUser
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetOrganizationCRMUserCount')
DROP PROCEDURE GetOrganizationCRMUserCount
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteCRMOrganization')
DROP PROCEDURE DeleteCRMOrganization
GO

--Delete Hosted CRM provider
DELETE HPQ
FROM 
Quotas Q INNER JOIN HostingPlanQuotas HPQ ON
Q.QuotaId = HPQ.QuotaID
WHERE Q.GroupID = 21 or Q.GroupID = 24;

DELETE from PackageResources
WHERE GroupID = 21 or GroupID = 24;

DELETE PQ
FROM 
Quotas Q INNER JOIN PackageQuotas PQ ON
Q.QuotaId = PQ.QuotaID
WHERE Q.GroupID = 21 or Q.GroupID = 24;

UPDATE Q
SET ItemTypeID = NULL
FROM
ServiceItemTypes SIT INNER JOIN Quotas Q ON
SIT.ItemTypeID = Q.ItemTypeID
WHERE SIT.GroupID = 21 or SIT.GroupID = 24;

DELETE from Quotas
WHERE GroupID = 21 or GroupID = 24;

DELETE from ServiceItemTypes
WHERE GroupID = 21 or GroupID = 24;

DELETE SDP
FROM 
Providers P INNER JOIN ServiceDefaultProperties SDP ON
P.ProviderID = SDP.ProviderID
WHERE P.GroupID = 21 or P.GroupID = 24;

DELETE VS
FROM [VirtualServices] VS
Join [Services] S on S.ServiceID = VS.ServiceID
join Providers P on P.ProviderID = s.ProviderID
where p.GroupID in (21,24)

DELETE S
FROM [Services] S
join Providers P on P.ProviderID = s.ProviderID
where p.GroupID in (21,24)

DELETE from Providers
WHERE GroupID = 21 or GroupID = 24;

DELETE from VirtualGroups
WHERE GroupID = 21 or GroupID = 24;

DELETE from HostingPlanResources
WHERE GroupID = 21 or GroupID = 24;

DELETE from PackagesDiskspace
WHERE GroupID = 21 or GroupID = 24;

DELETE from ResourceGroups
WHERE GroupName = 'Hosted CRM' or GroupName = 'Hosted CRM2013';


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'ExchangeAccountsDecryptedFull')
	DROP VIEW [dbo].[ExchangeAccountsDecryptedFull]
Go


CREATE VIEW [dbo].[ExchangeAccountsDecryptedFull]
AS
SELECT        E.AccountID, E.ItemID, E.AccountType, E.AccountName, E.DisplayName, E.PrimaryEmailAddress, E.MailEnabledPublicFolder, E.MailboxManagerActions, E.SamAccountName, E.CreatedDate, E.MailboxPlanId, 
                         E.SubscriberNumber, E.UserPrincipalName, E.ExchangeDisclaimerId, E.ArchivingMailboxPlanID, E.EnableArchiving, E.O365WrongAccount, E.AccountStatus, E.LevelID, E.IsVIP, E.IsO365Account, 
                         E.IsO365PasswordSynced, E.JournalingRuleId, E.OrganizationLocationId, E.MailboxDeleted, E.ExcludedFromIUReport, E.AlternateEmailAddress, E.AzureObjectId, E.AccountNameHash, 
                         E.PrimaryEmailAddressHash, E.UserPrincipalNameHash, E.TwoFactorProvider, E.ExcludeFromMailchimpSync, E.ScreenConnectAllowed, E.DeviceProfileOverride, E.AutoRenewPassword, 
                         E.SavePasswordToVault, E.ExcludeFromUsersWithoutManagerReport, CAST(CASE WHEN Lync.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsLyncUser, CAST(CASE WHEN RDS.AccountID IS NULL 
                         THEN 0 ELSE 1 END AS bit) AS IsRDSUser, CAST(CASE WHEN PassReset.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsPendingPassword, Loc.LocationName AS OrganizationLocationName, 
                         P.MailboxPlan, P.AllowLitigationHold, AP.MailboxPlan AS ArchivingMailboxPlan, E.IsBotAdmin, E.ExcludeFromMFACompliance, E.ExclusionReasonMFACompliance, 
                         E.ExclusionReasonMFAComplianceUpdatedBy, E.ExclusionReasonMFAComplianceUpdatedOn, E.ExcludeFromMFAEnforcement
FROM            dbo.ExchangeAccountsDecrypted AS E LEFT OUTER JOIN
                             (SELECT DISTINCT AccountID
                               FROM            dbo.LyncUsers) AS Lync ON Lync.AccountID = E.AccountID LEFT OUTER JOIN
                             (SELECT DISTINCT AccountID
                               FROM            dbo.RDSCollectionUsers) AS RDS ON RDS.AccountID = E.AccountID LEFT OUTER JOIN
                             (SELECT DISTINCT AccountID
                               FROM            dbo.ExchangeAccountPasswordResetState) AS PassReset ON PassReset.AccountID = E.AccountID LEFT OUTER JOIN
                         dbo.OrganizationLocations AS Loc ON Loc.ID = E.OrganizationLocationId LEFT OUTER JOIN
                         dbo.ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId LEFT OUTER JOIN
                         dbo.ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
GO


------------------------------GetExchangeAccountsPaged-------------------------
IF EXISTS (SELECT * FROM sys.objects WHERE type_desc = N'SQL_STORED_PROCEDURE' AND name = N'GetExchangeAccountsPaged')
DROP PROCEDURE [dbo].[GetExchangeAccountsPaged]
GO

CREATE PROCEDURE [dbo].[GetExchangeAccountsPaged]
(
	@ActorID int,
	@ItemID int,
	@AccountTypes nvarchar(30),
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@Archiving bit,
	@OrganizationLocationId int,
	@UserStatus int
)
AS
IF @AccountTypes LIKE '%[^0-9, ]%'
	OR @FilterColumn LIKE '%[^a-zA-Z0-9_.]%'
	OR @SortColumn LIKE '%[^a-zA-Z0-9_., ]%'
BEGIN
	RAISERROR('Invalid account types, filter column or sort column', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID


IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	EXEC CloseCYNEDEXKey
	RETURN
END


DECLARE @condition nvarchar(700)
SET @condition = '
EA.AccountType IN (' + @AccountTypes + ')
AND EA.ItemID = @ItemID
'


IF EXISTS (SELECT * FROM Users WHERE UserID=@ActorID AND IsPeer=1 AND ISNULL(PeerAllLocations, cast(1 as bit)) = 0)
	SET @condition = @condition + ' AND (ISNULL(EA.AccountType, -1) NOT IN (1, 7, 11, 3, 8) OR ISNULL(EA.OrganizationLocationId, -1) IN (SELECT LocationId FROM PeerUserLocations WHERE UserId='+ Cast(@ActorID as nvarchar(MAX))+')) ';

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
	BEGIN
		IF @FilterColumn = 'PrimaryEmailAddress' AND @AccountTypes <> '2'
		BEGIN		
			SET @condition = @condition + ' AND EA.AccountID IN (SELECT EAEA.AccountID FROM ExchangeAccountEmailAddresses EAEA WHERE EAEA.EmailAddress LIKE @FilterValue)'
		END
		ELSE
		BEGIN		
			SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
		END
	END
	ELSE BEGIN
		SET @condition = @condition + '
			AND (DisplayName LIKE @FilterValue
			OR AccountName LIKE @FilterValue
			OR UserPrincipalName LIKE @FilterValue
			OR SubscriberNumber LIKE @FilterValue
			OR PrimaryEmailAddress LIKE @FilterValue)'
	END
END

if @Archiving = 1
BEGIN
	SET @condition = @condition + ' AND (EA.ArchivingMailboxPlanId > 0) ' 
END

if @OrganizationLocationId = 0
BEGIN		
	SET @condition = @condition + ' AND (EA.OrganizationLocationId is NULL OR EA.OrganizationLocationId = 0) ' 
END
ELSE if @OrganizationLocationId > 0
BEGIN
	SET @condition = @condition + ' AND (EA.OrganizationLocationId = ' + Cast(@OrganizationLocationId as nvarchar(MAX)) + ') ' 
END

IF @UserStatus = 3 /*Users with Office365*/
BEGIN
	SET @condition = @condition + ' AND ISNULL(EA.IsO365Account, 0) = 1'
END
ELSE IF @UserStatus = 4 /*Users without Office365*/
BEGIN
	SET @condition = @condition + ' AND ISNULL(EA.IsO365Account, 0) = 0'
END
ELSE IF @UserStatus = 5 /*Users with RDS*/
BEGIN
	SET @condition = @condition + ' AND ISNULL(EA.IsRDSUser, 0) = 1'
END
ELSE IF @UserStatus = 6 /*Users without service level*/
BEGIN
	SET @condition = @condition + ' AND ISNULL(EA.LevelId, 0) = 0'
END
ELSE IF @UserStatus = 10 /*Users without RDS*/
BEGIN
	SET @condition = @condition + ' AND ISNULL(EA.IsRDSUser, 0) = 0'
END
ELSE IF @UserStatus = 707 /*Users with service level*/
BEGIN
	SET @condition = @condition + ' AND ISNULL(EA.LevelId, 0) > 0'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'EA.DisplayName ASC'

DECLARE @joincondition nvarchar(700)
	SET @joincondition = ', isnull(SSL.Color, ''FFFFFF'') AS Color, CASE WHEN SSF.ID IS NULL THEN ''FALSE'' ELSE ''TRUE'' END AS IsExistFolder
	FROM ExchangeAccountsDecryptedFull AS EA
	LEFT OUTER JOIN StorageSpaceFolders AS SSF ON EA.AccountID = SSF.AccountID
	LEFT OUTER JOIN SupportServiceLevels AS SSL ON EA.LevelID = SSL.LevelID
	'

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(EA.AccountID) FROM ExchangeAccountsDecryptedFull AS EA
WHERE ' + @condition + ';

WITH Accounts AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row,
		EA.AccountID,
		EA.ItemID,
		EA.AccountType,
		EA.AccountName,
		EA.DisplayName,
		EA.PrimaryEmailAddress,
		EA.MailEnabledPublicFolder,
		EA.MailboxManagerActions,
		EA.SamAccountName,
		EA.MailboxPlanId,
		EA.MailboxPlan,
		EA.AllowLitigationHold,
		EA.SubscriberNumber,
		EA.UserPrincipalName,
		EA.ArchivingMailboxPlanID, 
		EA.ArchivingMailboxPlan,
		EA.EnableArchiving,
		EA.IsO365Account,
		EA.IsO365PasswordSynced,
		EA.LevelID,
		EA.O365WrongAccount,
		EA.IsVIP,
        EA.MailboxDeleted,
		EA.OrganizationLocationId,
		EA.AccountStatus,
		EA.ExcludedFromIUReport,
		EA.AlternateEmailAddress,
		EA.AzureObjectId,
		EA.IsLyncUser,
		EA.IsRDSUser,
		EA.IsPendingPassword,
		EA.OrganizationLocationName,
		EA.ExcludeFromMailchimpSync,
        EA.ScreenConnectAllowed,
        EA.DeviceProfileOverride,
		EA.AutoRenewPassword,
		EA.SavePasswordToVault,
		EA.ExcludeFromUsersWithoutManagerReport,
		EA.ExcludeFromMFACompliance,
		EA.ExclusionReasonMFACompliance,
		EA.ExclusionReasonMFAComplianceUpdatedBy,
		EA.ExclusionReasonMFAComplianceUpdatedOn,
		EA.ExcludeFromMFAEnforcement
	' + @joincondition +
	' WHERE ' + @condition + '
)

SELECT * FROM Accounts
WHERE Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows
'

print @sql

exec sp_executesql @sql, N'@ItemID int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@ItemID, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
RETURN

GO

--------------------------GetExchangeAccount----------------------------------
IF EXISTS (SELECT * FROM sys.objects WHERE type_desc = N'SQL_STORED_PROCEDURE' AND name = N'GetExchangeAccount')
DROP PROCEDURE [dbo].[GetExchangeAccount]
GO

CREATE PROCEDURE [dbo].[GetExchangeAccount]
(
	@ItemID int,
	@AccountID int
)
AS
EXEC OpenCYNEDEXKey

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.MailboxPlanId,
	E.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID, 
	E.ArchivingMailboxPlan,
	E.EnableArchiving,
	E.LevelID,
	E.IsVIP,
	E.IsO365Account,
	E.IsO365PasswordSynced,
	E.O365WrongAccount,
	E.OrganizationLocationId,
	E.AccountStatus,
	E.ExcludedFromIUReport,
	E.AlternateEmailAddress,
	E.AzureObjectId,
	E.IsLyncUser,
	E.IsRDSUser,
	E.IsPendingPassword,
	E.OrganizationLocationName,
    E.TwoFactorProvider,
	E.ExcludeFromMailchimpSync,
    E.ScreenConnectAllowed,
    E.DeviceProfileOverride,
	E.IsBotAdmin,
	E.AutoRenewPassword,
	E.SavePasswordToVault,
	E.ExcludeFromUsersWithoutManagerReport,
	E.ExcludeFromMFACompliance,
	E.ExclusionReasonMFACompliance,
	E.ExclusionReasonMFAComplianceUpdatedBy,
	E.ExclusionReasonMFAComplianceUpdatedOn,
	E.ExcludeFromMFAEnforcement
FROM
	ExchangeAccountsDecryptedFull AS E
WHERE
	(E.ItemID = @ItemID OR @ItemID=0) AND
	E.AccountID = @AccountID

EXEC CloseCYNEDEXKey
RETURN
GO
");
    }

    /// <summary>
    /// There is no rollback. Deleted quotas, providers, tables and procedures, and the remapped
    /// item types and provider IDs, cannot be restored by this migration.
    /// </summary>
    public override void Down()
	{
	}
}
