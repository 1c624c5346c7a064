/*
 * Redefines two stored procedures that list Exchange accounts so that a peer user limited to
 * chosen locations sees accounts of types 1, 7, 21 and 11 only when their location is one of the
 * peer's; the paged list applies the same rule to types 3 and 8 as well. Up sends each ALTER
 * PROCEDURE script through Execute.Sql in turn. Both procedures open CYNEDEXKey, check the actor's
 * rights on the package that owns @ItemID, build a WHERE clause as text, run it with sp_executesql
 * and then close the key.
 */
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records each one it
    /// applies, so this runs once per database, before 4935 and 4936 below.
    /// </summary>
    [Migration(4934, "#16206: SearchExchangeAccountsByTypes, GetExchangeAccountsPaged - peer filter 21")]
    public class Migration4934 : Migration
    {
        /// <summary>
        /// Runs the two ALTER scripts in order. Each script replaces a whole procedure body, so any
        /// clause left out of a script is gone from that procedure once it runs.
        /// </summary>
        public override void Up()
        {
            // SearchExchangeAccountsByTypes: @AccountTypes is pasted into IN (...) as text, so it
            // is a comma list such as '1,7,21'. The peer clause is added only when the actor has
            // IsPeer=1 and PeerAllLocations=0; a NULL PeerAllLocations counts as 1, so there is no
            // restriction. Under that clause, types outside 1, 7, 21 and 11 pass, while listed
            // types pass only if their location is in PeerUserLocations, with a NULL location read
            // as -1. A filter column may hold only [a-zA-Z0-9_.]. The sort text may also hold
            // spaces, so 'EA.DisplayName DESC' passes. Each early RETURN calls CloseCYNEDEXKey
            // first.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[SearchExchangeAccountsByTypes]
(
	@ActorID int,
	@ItemID int,
	@AccountTypes nvarchar(200),
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50)
)
AS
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
SET @condition = 'EA.ItemID = @ItemID AND EA.AccountType IN (' + @AccountTypes + ')'

IF EXISTS (SELECT * FROM Users WHERE UserID=@ActorID AND IsPeer=1 AND ISNULL(PeerAllLocations, cast(1 as bit)) = 0)
	SET @condition = @condition + ' AND (ISNULL(EA.AccountType, -1) NOT IN (1, 7, 21, 11) OR ISNULL(EA.OrganizationLocationId, -1) IN (SELECT LocationId FROM PeerUserLocations WHERE UserId='+ Cast(@ActorID as nvarchar(MAX))+')) ';

IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
AND @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn = 'PrimaryEmailAddress' AND @AccountTypes <> '2'
	BEGIN
		SET @condition = @condition + ' AND EA.AccountID IN (SELECT EAEA.AccountID FROM ExchangeAccountEmailAddresses EAEA WHERE EAEA.EmailAddress LIKE ''' + REPLACE(@FilterValue, '''', '''''') + ''')'
	END
	ELSE
	BEGIN
		IF @FilterColumn LIKE '%[^a-zA-Z0-9_.]%'
		BEGIN
			RAISERROR('Invalid filter column', 16, 1)
			EXEC CloseCYNEDEXKey
			RETURN
		END
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE ''' + REPLACE(@FilterValue, '''', '''''') + ''''
	END
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'EA.DisplayName ASC'

IF @SortColumn LIKE '%[^a-zA-Z0-9_. ]%'
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	EXEC CloseCYNEDEXKey
	RETURN
END

DECLARE @sql nvarchar(3500)
SET @sql = '
SELECT
	EA.AccountID,
	EA.ItemID,
	EA.AccountType,
	EA.AccountName,
	EA.DisplayName,
	EA.PrimaryEmailAddress,
	EA.MailEnabledPublicFolder,
	EA.MailboxPlanId,
	isnull(SSL.Color, ''FFFFFF'') AS Color,
	P.MailboxPlan,
	EA.SubscriberNumber,
	EA.UserPrincipalName,
	EA.AzureObjectId,
	EA.LevelId,
	EA.ISO365Account,
	EA.OrganizationLocationId,
	EA.IsO365PasswordSynced,
	EA.O365WrongAccount,
	EA.AccountStatus
FROM
	ExchangeAccountsDecrypted  AS EA
	LEFT OUTER JOIN ExchangeMailboxPlans AS P ON EA.MailboxPlanId = P.MailboxPlanId
	LEFT OUTER JOIN SupportServiceLevels AS SSL ON EA.LevelID = SSL.LevelID
WHERE ' + @condition
	+ ' ORDER BY ' + @SortColumn

EXEC sp_executesql @sql, N'@ItemID int', @ItemID

EXEC CloseCYNEDEXKey
RETURN
GO
");

            // GetExchangeAccountsPaged returns two result sets: the count of all matching
            // accounts, then one page numbered by ROW_NUMBER over @SortColumn. For example,
            // @StartRow 20 with @MaximumRows 10 yields rows 21 to 30. A @FilterValue with no
            // column is matched against five name and address columns. With PrimaryEmailAddress
            // and @AccountTypes other than '2', any stored address of the account can match.
            // @OrganizationLocationId 0 keeps accounts with a NULL or zero location, a positive
            // value keeps that one location, and a negative value adds no filter. @UserStatus
            // values other than 3, 4, 5, 6, 10 and 707 add no filter.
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
    SET @condition = @condition + ' AND (ISNULL(EA.AccountType, -1) NOT IN (1, 7, 21, 11, 3, 8) OR ISNULL(EA.OrganizationLocationId, -1) IN (SELECT LocationId FROM PeerUserLocations WHERE UserId='+ Cast(@ActorID as nvarchar(MAX))+')) ';

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
    IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
    BEGIN
        IF @FilterColumn = 'PrimaryEmailAddress' AND @AccountTypes <> '2'
        BEGIN
            SET @condition = @condition + ' AND EA.AccountID IN (SELECT EAEA.AccountID FROM ExchangeAccountEmailAddresses EAEA WHERE EAEA.EmailAddress LIKE ''' + REPLACE(@FilterValue, '''', '''''') + ''')'
        END
        ELSE
        BEGIN
            SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE ''' + REPLACE(@FilterValue, '''', '''''') + ''''
        END
    END
    ELSE BEGIN
        SET @condition = @condition + '
            AND (DisplayName LIKE ''' + REPLACE(@FilterValue, '''', '''''') + '''
            OR AccountName LIKE ''' + REPLACE(@FilterValue, '''', '''''') + '''
            OR UserPrincipalName LIKE ''' + REPLACE(@FilterValue, '''', '''''') + '''
            OR SubscriberNumber LIKE ''' + REPLACE(@FilterValue, '''', '''''') + '''
            OR PrimaryEmailAddress LIKE ''' + REPLACE(@FilterValue, '''', '''''') + ''')'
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

exec sp_executesql @sql, N'@ItemID int, @StartRow int, @MaximumRows int',
@ItemID, @StartRow, @MaximumRows

EXEC CloseCYNEDEXKey
RETURN
GO
");
        }

        /// <summary>
        /// Down makes no change, so rolling back past version 4934 keeps the procedure bodies that
        /// Up set.
        /// </summary>
        public override void Down()
        {
        }
    }
}
