/*
 * Each script runs OpenCYNEDEXKey before and CloseCYNEDEXKey after its reads of the
 * ExchangeAccountsDecrypted views. The two search procedures first find the package that owns
 * @ItemID through ServiceItems and call dbo.CheckActorPackageRights. They then build a WHERE
 * string and run it with sp_executesql, passing @ItemID, @FilterValue and the paging or mailbox
 * flags as real parameters, while column names, sort order, account types and actor or location
 * IDs are spliced into the text. The column lists set the row shape that callers read, so adding
 * or dropping a column changes what every caller receives.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Rebinds GetExchangeAccountsPaged / GetExchangeAccountByPrimaryMail / GetExchangeAccount /
    /// SearchOrganizationAccounts to the renamed IsSkypeForBusinessUser column and
    /// SkypeForBusinessUsers table.
    /// </summary>
    [Migration(4656, "Fix stored procedures referencing renamed IsLyncUser column and LyncUsers table")]
    public class Migration4656 : Migration
    {
        public override void Up()
        {
            // GetExchangeAccountsPaged returns two result sets: a total count over the filter,
            // then one page numbered by the sort. The page is Row BETWEEN @StartRow + 1 and
            // @StartRow + @MaximumRows, so @StartRow is a zero-based offset: 20 and 10 give rows
            // 21 to 30. For a peer actor whose PeerAllLocations is 0 (NULL counts as all),
            // accounts of types 1, 7, 11, 3 and 8 must be in that peer's PeerUserLocations, while
            // other types pass. @OrganizationLocationId 0 selects accounts with no location, a
            // positive value selects that exact location, and a negative value adds no location
            // filter.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetExchangeAccountsPaged]
(
    @ActorID int,
    @ItemID int,
    @AccountTypes nvarchar(60),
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
EXEC OpenCYNEDEXKey

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID


IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)


DECLARE @condition nvarchar(max)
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

            // GetExchangeAccountByPrimaryMail matches PrimaryEmailAddress exactly. @ItemID 0 drops
            // the item condition, so an address held under several items returns several rows; any
            // other @ItemID limits the match to that item. It runs no rights check, and a miss
            // returns an empty result set rather than an error.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetExchangeAccountByPrimaryMail]
(
	@ItemID int,
	@PrimaryMail nvarchar(101)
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
	E.IsSkypeForBusinessUser,
	E.IsRDSUser,
	E.IsPendingPassword,
	E.OrganizationLocationName,
	E.TwoFactorProvider,
	E.ExcludeFromMailchimpSync,
	E.AutoRenewPassword,
	E.SavePasswordToVault,
	E.ExcludeFromUsersWithoutManagerReport,
	E.ExcludeFromMFACompliance,
	E.ExclusionReasonMFACompliance,
	E.ExclusionReasonMFAComplianceUpdatedBy,
	E.ExclusionReasonMFAComplianceUpdatedOn,
	E.ExcludeFromMFAEnforcement,
	E.ExcludeFromBlockLegacyAuthentication,
	E.IgnoreOversizedMailboxCondition
FROM
	ExchangeAccountsDecryptedFull AS E
WHERE
	(E.ItemID = @ItemID OR @ItemID=0) AND
	E.PrimaryEmailAddress = @PrimaryMail

EXEC CloseCYNEDEXKey
RETURN
GO
");

            // GetExchangeAccount fetches by @AccountID with the same item rule: 0 matches any
            // item, and any other value must equal the account's ItemID, so a wrong item yields no
            // rows. It returns the widest column set of the four, including the bot, peer and
            // disabled-account fields.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetExchangeAccount]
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
    E.IsSkypeForBusinessUser,
    E.IsRDSUser,
    E.IsPendingPassword,
    E.OrganizationLocationName,
    E.TwoFactorProvider,
    E.ExcludeFromMailchimpSync,
    E.DeviceProfileOverride,
    E.IsBotAdmin,
    E.AutoRenewPassword,
    E.SavePasswordToVault,
    E.ExcludeFromUsersWithoutManagerReport,
    E.ExcludeFromMFACompliance,
    E.ExclusionReasonMFACompliance,
    E.ExclusionReasonMFAComplianceUpdatedBy,
    E.ExclusionReasonMFAComplianceUpdatedOn,
    E.ExcludeFromMFAEnforcement,
    E.ExcludeFromBlockLegacyAuthentication,
    E.IgnoreOversizedMailboxCondition,
    E.PeerId,
    E.IsBotDebugEnabled,
    E.DisabledTicketNumber,
    E.DisabledReason,
    E.DisabledByCustomer
FROM
    ExchangeAccountsDecryptedFull AS E
WHERE
    (E.ItemID = @ItemID OR @ItemID=0) AND
    E.AccountID = @AccountID

EXEC CloseCYNEDEXKey
RETURN
GO
");

            // SearchOrganizationAccounts returns one unpaged result set with no count. Type 7
            // accounts always qualify, and types 1, 5, 6, 10, 13, 14 and 15 qualify only when
            // @IncludeMailboxes is 1; that flag is tested inside the dynamic SQL, which is why it
            // is passed to sp_executesql. Unlike the paged procedure, a restricted peer's location
            // filter applies to every account type, so accounts with no location are dropped. A
            // column filter applies only when both @FilterColumn and @FilterValue are non-empty.
            // IsSkypeForBusinessUser is 'true' when a SkypeForBusinessUsers row exists for the
            // account and 'false' otherwise.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[SearchOrganizationAccounts]
(
	@ActorID int,
	@ItemID int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@IncludeMailboxes bit
)
AS
EXEC OpenCYNEDEXKey

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

-- start
DECLARE @condition nvarchar(700)
SET @condition = '
(EA.AccountType = 7 OR ((EA.AccountType = 1 OR EA.AccountType = 5 OR EA.AccountType = 6 OR EA.AccountType = 10
						 OR EA.AccountType = 13 OR EA.AccountType = 14 OR EA.AccountType = 15) AND @IncludeMailboxes = 1)  )
AND EA.ItemID = @ItemID
'

IF EXISTS (SELECT * FROM Users WHERE UserID=@ActorID AND IsPeer=1 AND ISNULL(PeerAllLocations, cast(1 as bit)) = 0)
	SET @condition = @condition + ' AND EA.OrganizationLocationId IN (SELECT LocationId FROM PeerUserLocations WHERE UserId='+ Cast(@ActorID as nvarchar(MAX))+') ';

IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
AND @FilterValue <> '' AND @FilterValue IS NOT NULL
SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'EA.DisplayName ASC'

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT
	EA.AccountID,
	EA.ItemID,
	EA.AccountType,
	EA.AccountName,
	EA.SamAccountName,
	EA.DisplayName,
	EA.PrimaryEmailAddress,
	EA.SubscriberNumber,
	EA.UserPrincipalName,
	EA.LevelID,
	isnull(SSL.Color, ''FFFFFF'') AS Color,
	EA.IsVIP,
	(CASE WHEN LU.AccountID IS NULL THEN ''false'' ELSE ''true'' END) as IsSkypeForBusinessUser
FROM ExchangeAccountsDecrypted AS EA
LEFT JOIN SkypeForBusinessUsers AS LU ON LU.AccountID = EA.AccountID
LEFT OUTER JOIN SupportServiceLevels AS SSL ON EA.LevelID = SSL.LevelID
WHERE ' + @condition

print @sql

exec sp_executesql @sql, N'@ItemID int, @IncludeMailboxes bit, @FilterValue nvarchar(50)',
@ItemID, @IncludeMailboxes, @FilterValue

EXEC CloseCYNEDEXKey
RETURN
GO
");
        }

        /// <summary>
        /// Calling Down always throws NotSupportedException, so the migrator cannot roll back this
        /// migration.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
