/*
 * Two FluentMigrator migrations rewrite stored procedures with raw SQL scripts run through
 * Execute.Sql. Migration4959 makes GetIPAddress return, next to the address columns, the package
 * the address is assigned to, looked up per address in PackageIPAddresses. Migration4960 replaces
 * GetExchangeAccountsPaged. That procedure checks its text inputs, calls OpenCYNEDEXKey and
 * confirms the actor's package rights. It then builds a WHERE clause from the filters and runs one
 * dynamic batch that returns a total count and one page of accounts.
 */
using System;
using FluentMigrator;

// ---------------------------------------------------------------------------
// GetIPAddress also returns the package of the address. IPAddresses has no
// package column, the package sits in PackageIPAddresses, hence the subquery.
// ---------------------------------------------------------------------------
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The number 4959 sets where this migration falls in the run order, right before Migration4960
    /// declared below.
    /// </summary>
    [Migration(4959, "#16974 GetIPAddress returns the package of the address")]
    public class Migration4959 : Migration
    {
        /// <summary>
        /// Up uses CREATE OR ALTER, so the script works whether or not GetIPAddress already exists
        /// in the database.
        /// </summary>
        public override void Up()
        {
            // The SET lines come first because SQL Server stores ANSI_NULLS and QUOTED_IDENTIFIER
            // with a procedure when it is created. The GO lines are needed because CREATE OR ALTER
            // PROCEDURE must open its own batch. The PackageID subquery takes TOP 1 so it yields a
            // single value per address, and ISNULL turns the unassigned case into 0: an address
            // with no PackageIPAddresses row comes back with PackageID 0, never NULL.
            Execute.Sql(@"
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE OR ALTER PROCEDURE [dbo].[GetIPAddress]
(
	@AddressID int
)
AS
BEGIN

	SELECT
		IP.AddressID,
		IP.ServerID,
		IP.ExternalIP,
		IP.InternalIP,
		IP.PoolID,
		IP.SubnetMask,
		IP.DefaultGateway,
		IP.Comments,
		ISNULL((SELECT TOP 1 PIP.PackageID FROM [dbo].[PackageIPAddresses] PIP WHERE PIP.AddressID = IP.AddressID), 0) AS PackageID
	FROM [dbo].[IPAddresses] IP
	WHERE IP.AddressID = @AddressID
END
GO
");
        }

        /// <summary>
        /// Down throws NotSupportedException, so rolling the database back below version 4959 stops
        /// here with an error instead of restoring the earlier procedure.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// GetExchangeAccountsPaged: the user status 22 (shared mailboxes) and 23
    /// (room mailboxes) get a condition in SQL.
    /// </summary>
    [Migration(4960, "#16209: GetExchangeAccountsPaged - user status 22 (shared) and 23 (room) in SQL")]
    public class Migration4960 : Migration
    {
        public override void Up()
        {
            // A peer whose PeerAllLocations is 0 (NULL counts as 1) sees accounts of the listed
            // types only in its PeerUserLocations. @OrganizationLocationId 0 keeps accounts
            // without a location, 5 keeps location 5, and -1 adds no filter. An unlisted
            // @UserStatus adds no filter either. An empty @FilterColumn matches @FilterValue, used
            // as a LIKE pattern as passed, against five columns. Only @ItemID, @StartRow,
            // @MaximumRows and @FilterValue go to sp_executesql as parameters. The count comes
            // first, then rows @StartRow+1 to @StartRow+@MaximumRows: 20 and 10 give rows 21 to
            // 30.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetExchangeAccountsPaged]
(
    @ActorID int,
    @ItemID int,
    @AccountTypes nvarchar(200),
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
BEGIN
    RAISERROR('Invalid account types', 16, 1)
    RETURN
END

IF @FilterColumn LIKE '%[^A-Za-z0-9_.]%'
BEGIN
    RAISERROR('Invalid filter column', 16, 1)
    RETURN
END

IF @SortColumn LIKE '%[^A-Za-z0-9_., ]%'
BEGIN
    RAISERROR('Invalid sort column', 16, 1)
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


DECLARE @condition nvarchar(max)
SET @condition = '
EA.AccountType IN (' + @AccountTypes + ')
AND EA.ItemID = @ItemID
'


IF EXISTS (SELECT * FROM Users WHERE UserID=@ActorID AND IsPeer=1 AND ISNULL(PeerAllLocations, cast(1 as bit)) = 0)
    SET @condition = @condition + ' AND (ISNULL(EA.AccountType, -1) NOT IN (1, 7, 21, 11, 3, 8) OR ISNULL(EA.OrganizationLocationId, -1) IN (SELECT LocationId FROM PeerUserLocations WHERE UserId='+ Cast(@ActorID as nvarchar(MAX))+')) ';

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
ELSE IF @UserStatus = 22 /*Shared mailboxes (#16209)*/
BEGIN
    SET @condition = @condition + ' AND ISNULL(EA.IsO365Account, 0) = 1 AND EA.AccountType IN (15, 10)'
END
ELSE IF @UserStatus = 23 /*Room mailboxes (#16209)*/
BEGIN
    SET @condition = @condition + ' AND ISNULL(EA.IsO365Account, 0) = 1 AND EA.AccountType IN (13, 5)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'EA.DisplayName ASC'

DECLARE @joincondition nvarchar(max)
    SET @joincondition = '
    FROM ExchangeAccountsDecryptedFull AS EA
    LEFT OUTER JOIN (select distinct AccountID from StorageSpaceFolders) AS SSF ON EA.AccountID = SSF.AccountID
    LEFT OUTER JOIN SupportServiceLevels AS SSL ON EA.LevelID = SSL.LevelID
    '

DECLARE @sql nvarchar(max)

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
        EA.IsSkypeForBusinessUser,
        EA.IsRDSUser,
        EA.IsPendingPassword,
        EA.OrganizationLocationName,
        EA.ExcludeFromMailchimpSync,
        EA.DeviceProfileOverride,
        EA.AutoRenewPassword,
        EA.SavePasswordToVault,
        EA.ExcludeFromUsersWithoutManagerReport,
        EA.ExcludeFromMFACompliance,
        EA.ExclusionReasonMFACompliance,
        EA.ExclusionReasonMFAComplianceUpdatedBy,
        EA.ExclusionReasonMFAComplianceUpdatedOn,
        EA.ExcludeFromMFAEnforcement,
        EA.ExcludeFromBlockLegacyAuthentication,
        EA.IgnoreOversizedMailboxCondition,
        EA.JournalingRuleId,
        EA.EmailSignatureId,
        EA.EmailReplySignatureId,
        EA.PeerId,
        EA.DisabledTicketNumber,
        EA.DisabledReason,
        EA.DisabledByCustomer,
        isnull(SSL.Color, ''FFFFFF'') AS Color,
        CASE WHEN SSF.AccountID IS NULL THEN ''FALSE'' ELSE ''TRUE'' END AS IsExistFolder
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
");
        }

        public override void Down()
        {
        }
    }
}
