/*
 * Redefines the GetExchangeAccountsPaged stored procedure, which returns a page of Exchange
 * accounts for one item. It builds a WHERE clause as text from the caller's account types, peer
 * locations, filter, archiving, location and user-status options. It then runs a count query and a
 * sorted, numbered row query through sp_executesql. Up is the only step that touches the database:
 * it calls one private method that passes the full ALTER PROCEDURE text to FluentMigrator's
 * Execute.Sql. Column names the caller supplies for filtering and sorting pass through PARSENAME
 * and QUOTENAME before they enter that text. The item id, paging values and filter value travel as
 * sp_executesql parameters instead.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending order of this version number and records each
    /// version it applies, so this ALTER runs once per database, after every lower-numbered
    /// migration. The text after the number is the description stored with that version record.
    /// </summary>
    [Migration(4194, "#11620: fix GetExchangeAccountsPaged proc")]
    public class Migration4194 : Migration
    {
        public override void Up()
        {
            // In the procedure this call installs, a peer actor whose PeerAllLocations is 0 sees
            // accounts of types 1, 7, 11, 3 and 8 only when they sit in one of its
            // PeerUserLocations. Accounts of other types, or with a NULL type, pass, and a NULL
            // PeerAllLocations counts as 1, which adds no restriction. A filter applies only when
            // FilterValue is non-empty, and LIKE receives it exactly as sent, so 'ann' acts as an
            // equality test while 'ann%' also matches 'anna'. With no filter column, five name and
            // address columns are searched at once.
            AlterGetExchangeAccountsPaged();
        }

        /// <summary>
        /// Down issues no SQL, so migrating below 4194 removes the version record but leaves the
        /// procedure text set by Up in place.
        /// </summary>
        public override void Down()
        {
        }

        /// <summary>
        /// The sort string is split into a column and a direction. For example, "EA.DisplayName
        /// DESC" becomes [EA].[DisplayName] DESC. A name with more than two dot-separated parts
        /// raises an error, and so does an empty name. A blank sort falls back to EA.DisplayName
        /// ASC. The procedure returns two result sets: first the total match count, then the rows
        /// numbered StartRow+1 through StartRow+MaximumRows. For example, StartRow 20 with
        /// MaximumRows 10 returns rows 21 to 30. Each early RETURN closes the CYNEDEX key first so
        /// the key is not left open. The access-rights RAISERROR has no RETURN after it, so
        /// execution goes on past it. UserStatus values other than 3, 4, 5, 6, 10 and 707 add no
        /// status filter. An OrganizationLocationId of 0 matches NULL or 0, and a negative value
        /// means no location filter.
        /// </summary>
        private void AlterGetExchangeAccountsPaged()
        {
            // @AccountTypes is pasted into IN (...) rather than passed as a parameter, so the LIKE
            // test first rejects any character other than digits, commas and spaces: '1,7, 11'
            // passes, while '1,x' stops with an error. Only @ActorID and @OrganizationLocationId,
            // both int, are cast into the text; @ItemID and @FilterValue inside @condition are
            // names resolved by the sp_executesql parameter list. A PrimaryEmailAddress filter
            // searches every address in ExchangeAccountEmailAddresses unless @AccountTypes is
            // exactly '2'. The row query joins a DISTINCT folder list, so folders add no duplicate
            // rows, and it defaults Color to 'FFFFFF'.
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

             IF @AccountTypes LIKE '%[^0-9, ]%'
             BEGIN
                 RAISERROR('Invalid account types', 16, 1)
                 EXEC CloseCYNEDEXKey
                 RETURN
             END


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
                         IF PARSENAME(@FilterColumn, 1) IS NULL OR PARSENAME(@FilterColumn, 3) IS NOT NULL
                         BEGIN
                             RAISERROR('Invalid filter column', 16, 1)
                             EXEC CloseCYNEDEXKey
                             RETURN
                         END
                         SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1)) + ' LIKE @FilterValue'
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

             DECLARE @SortDirection nvarchar(5)
             SET @SortDirection = ''
             SET @SortColumn = LTRIM(RTRIM(@SortColumn))
             IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
             BEGIN
                 SET @SortDirection = ' DESC'
                 SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
             END
             ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
             BEGIN
                 SET @SortDirection = ' ASC'
                 SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
             END

             IF PARSENAME(@SortColumn, 1) IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL
             BEGIN
                 RAISERROR('Invalid sort column', 16, 1)
                 EXEC CloseCYNEDEXKey
                 RETURN
             END

             DECLARE @SortExpression nvarchar(300)
             SET @SortExpression = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection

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
                 SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortExpression + ') as Row,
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
        ");
        }
    }
}
