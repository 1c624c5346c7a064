/*
 * Adds a non-null bit column, IgnoreOversizedMailboxCondition, to ExchangeAccounts and carries it
 * through the database objects that read or write account rows. Up sends raw T-SQL through
 * FluentMigrator's Execute.Sql in a fixed order. The column comes first, then the
 * ExchangeAccountsDecrypted view that exposes it, then ExchangeAccountsDecryptedFull built on that
 * view, and last the stored procedures that select from either view. Each later step names the new
 * column, so it fails if it runs before the column and the views carry it. Some procedures are
 * altered in place, others are dropped if present and recreated, and one new procedure writes the
 * flag for a single account.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 4193 places this migration in FluentMigrator's ascending version order. The runner
    /// records the number once the migration is applied, so Up is not replayed on the same
    /// database.
    /// </summary>
    [Migration(4193, "#11620: add a new setting 'Ignore Oversized Mailbox Condition'")]
    public class Migration4193 : Migration
    {
        /// <summary>
        /// The call order matters. The views select the new column by name, and the procedures
        /// select it from the views. Moving any view or procedure step above AlterExchangeAccounts
        /// makes its batch fail with an invalid column name.
        /// </summary>
        public override void Up()
        {
            AlterExchangeAccounts();
            // ExchangeAccountsDecryptedFull is redefined inside this step, after
            // ExchangeAccountsDecrypted, because it reads E.IgnoreOversizedMailboxCondition from
            // that view.
            AlterExchangeAccountsDecryptedFullView();
            // GetExchangeAccount and GetExchangeAccountsPaged are altered in place, so they must
            // already exist. The lookups after the update step are dropped and recreated instead,
            // so they work whether or not they exist.
            AlterGetExchangeAccount();
            AlterGetExchangeAccountsPaged();
            // Whatever the method name says, this step creates
            // UpdateExchangeAccountIgnoreOversizedMailboxCondition, the only writer of the new
            // flag in this migration.
            AlterUpdateExchangeAccountDisabledByCustomer();
            AlterGetExchangeAccountByUserPrincipalName();
            AlterGetExchangeAccountByPrimaryMail();
            AlterGetExchangeAccountById();
            AlterGetExchangeAccountByAzureObjectId();
            AlterGetExchangeAccountByAccountName();
            // The space report comes last. It reads ExchangeAccountsDecrypted directly, so it
            // needs only the column and that view.
            AlterGetExchangeMailboxesSpaceReport();
        }

        public override void Down()
        {
        }

        /// <summary>
        /// Adds the column only when sys.columns shows it absent from ExchangeAccounts, so
        /// rerunning the script after a partial apply does not fail on a duplicate column.
        /// </summary>
        private void AlterExchangeAccounts()
        {
            // NOT NULL with DEFAULT(0) lets the ALTER succeed on a table that already has rows.
            // Every existing account gets 0, and inserts that omit the column also get 0.
            Execute.Sql(
                @"
            IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'IgnoreOversizedMailboxCondition' AND [object_id] = OBJECT_ID(N'ExchangeAccounts'))
                BEGIN
                    ALTER TABLE [dbo].[ExchangeAccounts] ADD [IgnoreOversizedMailboxCondition] BIT NOT NULL DEFAULT(0)
                END
            GO
        "
            );
        }

        /// <summary>
        /// Redefines both account views to include the flag. ExchangeAccountsDecrypted passes
        /// stored columns through, decrypts the text fields with dbo.NewFieldDecrypt and gives them
        /// Latin1_General_CI_AS collation, so equality and LIKE on those fields ignore case.
        /// ExchangeAccountsDecryptedFull selects from that view, so it has to be altered second.
        /// </summary>
        private void AlterExchangeAccountsDecryptedFullView()
        {
            // ALTER VIEW must start its own batch, so each definition is followed by GO. In the
            // full view the three subqueries are DISTINCT AccountID lists, so those left joins
            // match at most one row each and never duplicate an account. The CASE turns match or
            // no match into a bit: an account with two RDSCollectionUsers rows still yields one
            // row with IsRDSUser = 1. The location and the two ExchangeMailboxPlans joins are also
            // LEFT joins, so accounts without a location, plan or archiving plan stay in the view
            // with NULL names.
            Execute.Sql(@"
            ALTER VIEW [dbo].[ExchangeAccountsDecrypted]
            AS
            SELECT   
                   [AccountID]
                  ,[ItemID]
                  ,[AccountType]
                  ,[AccountName] = dbo.NewFieldDecrypt(AccountName) COLLATE Latin1_General_CI_AS
                  ,[DisplayName] = dbo.NewFieldDecrypt(DisplayName) COLLATE Latin1_General_CI_AS
                  ,[PrimaryEmailAddress] = dbo.NewFieldDecrypt(PrimaryEmailAddress) COLLATE Latin1_General_CI_AS
                  ,[MailEnabledPublicFolder]
                  ,[MailboxManagerActions]
                  ,[SamAccountName] = dbo.NewFieldDecrypt(SamAccountName) COLLATE Latin1_General_CI_AS
                  ,[CreatedDate]
                  ,[MailboxPlanId]
                  ,[SubscriberNumber] = dbo.NewFieldDecrypt(SubscriberNumber) COLLATE Latin1_General_CI_AS
                  ,[UserPrincipalName] = dbo.NewFieldDecrypt(UserPrincipalName) COLLATE Latin1_General_CI_AS
                  ,[ExchangeDisclaimerId]
                  ,[ArchivingMailboxPlanID]
                  ,[EnableArchiving]
                  ,[O365WrongAccount]
                  ,[AccountStatus]
                  ,[LevelID]
                  ,[IsVIP]
                  ,[IsO365Account]
                  ,[IsO365PasswordSynced]
                  ,[JournalingRuleId]
                  ,[OrganizationLocationId]
                  ,[MailboxDeleted]
                  ,[ExcludedFromIUReport]
                  ,[AlternateEmailAddress] = dbo.NewFieldDecrypt(AlternateEmailAddress) COLLATE Latin1_General_CI_AS
                  ,[AzureObjectId]
                  ,[AccountNameHash]
                  ,[PrimaryEmailAddressHash]
                  ,[UserPrincipalNameHash]
                  ,[TwoFactorProvider]
                  ,[ExcludeFromMailchimpSync]
                  ,[ScreenConnectAllowed]
                  ,[DeviceProfileOverride]
                  ,[IsBotAdmin]
                  ,[AutoRenewPassword]
                  ,[SavePasswordToVault]
                  ,[ExcludeFromUsersWithoutManagerReport]
                  ,[ExcludeFromMFACompliance]
                  ,[ExclusionReasonMFACompliance]
                  ,[ExclusionReasonMFAComplianceUpdatedBy]
                  ,[ExclusionReasonMFAComplianceUpdatedOn]
                  ,[ExcludeFromMFAEnforcement]
                  ,[ExcludeFromBlockLegacyAuthentication]
                  ,[IgnoreOversizedMailboxCondition]
                  ,[EmailSignatureId]
                  ,[PeerId]
                  ,[MfaPassed]
                  ,[RdsToken]
                  ,[RdsTokenExpirationDate]
                  ,[IsBotDebugEnabled]
                  ,[DisabledTicketNumber]
                  ,[DisabledReason]
                  ,[DisabledByCustomer]
            FROM dbo.ExchangeAccounts
            GO

            ALTER VIEW [dbo].[ExchangeAccountsDecryptedFull]
            AS
            SELECT E.AccountID, E.ItemID, E.AccountType, E.AccountName, E.DisplayName, E.PrimaryEmailAddress, E.MailEnabledPublicFolder, E.MailboxManagerActions, E.SamAccountName, E.CreatedDate, E.MailboxPlanId, 
                   E.SubscriberNumber, E.UserPrincipalName, E.ExchangeDisclaimerId, E.ArchivingMailboxPlanID, E.EnableArchiving, E.O365WrongAccount, E.AccountStatus, E.LevelID, E.IsVIP, E.IsO365Account, 
                   E.IsO365PasswordSynced, E.JournalingRuleId, E.OrganizationLocationId, E.MailboxDeleted, E.ExcludedFromIUReport, E.AlternateEmailAddress, E.AzureObjectId, E.AccountNameHash, 
                   E.PrimaryEmailAddressHash, E.UserPrincipalNameHash, E.TwoFactorProvider, E.ExcludeFromMailchimpSync, E.ScreenConnectAllowed, E.DeviceProfileOverride, E.AutoRenewPassword, 
                   E.SavePasswordToVault, E.ExcludeFromUsersWithoutManagerReport, CAST(CASE WHEN Lync.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsLyncUser, CAST(CASE WHEN RDS.AccountID IS NULL 
                   THEN 0 ELSE 1 END AS bit) AS IsRDSUser, CAST(CASE WHEN PassReset.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsPendingPassword, Loc.LocationName AS OrganizationLocationName, 
                   P.MailboxPlan, P.AllowLitigationHold, AP.MailboxPlan AS ArchivingMailboxPlan, E.IsBotAdmin, E.ExcludeFromMFACompliance, E.ExclusionReasonMFACompliance, 
                   E.ExclusionReasonMFAComplianceUpdatedBy, E.ExclusionReasonMFAComplianceUpdatedOn, E.ExcludeFromMFAEnforcement, E.ExcludeFromBlockLegacyAuthentication, E.IgnoreOversizedMailboxCondition,
                   E.EmailSignatureId, E.PeerId, E.MfaPassed, E.IsBotDebugEnabled, E.DisabledTicketNumber, E.DisabledReason, E.DisabledByCustomer
            FROM 
            dbo.ExchangeAccountsDecrypted AS E LEFT OUTER JOIN
            (SELECT DISTINCT AccountID
                FROM dbo.LyncUsers) AS Lync ON Lync.AccountID = E.AccountID LEFT OUTER JOIN
            (SELECT DISTINCT AccountID
                FROM dbo.RDSCollectionUsers) AS RDS ON RDS.AccountID = E.AccountID LEFT OUTER JOIN
            (SELECT DISTINCT AccountID
                FROM dbo.ExchangeAccountPasswordResetState) AS PassReset ON PassReset.AccountID = E.AccountID LEFT OUTER JOIN
            dbo.OrganizationLocations AS Loc ON Loc.ID = E.OrganizationLocationId LEFT OUTER JOIN
            dbo.ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId LEFT OUTER JOIN
            dbo.ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
            GO
        ");
        }

        private void AlterGetExchangeAccount()
        {
            // The SELECT runs between OpenCYNEDEXKey and CloseCYNEDEXKey and reads
            // ExchangeAccountsDecryptedFull, which already supplies plan names, location name and
            // the derived Lync, RDS and pending-password bits. The new column is added to the list
            // so callers that read by column name receive it.
            Execute.Sql(
                @"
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
        "
            );
        }

        private void AlterGetExchangeAccountsPaged()
        {
            // @AccountTypes is refused unless it holds only digits, commas and spaces, so '1, 7'
            // passes and '1;7' raises 'Invalid account types'. Peers whose PeerAllLocations is 0
            // (NULL counts as 1) see types 1, 7, 11, 3 and 8 only in their PeerUserLocations. A
            // 'PrimaryEmailAddress' filter for types other than '2' searches every address in
            // ExchangeAccountEmailAddresses. Other filter columns must be bare or EA-qualified
            // columns of ExchangeAccountsDecryptedFull. The sort may end in ASC or DESC and must
            // then name an EA or SSL column or SSF.AccountID: 'EA.DisplayName desc' becomes
            // [EA].[DisplayName] DESC.
            Execute.Sql(
                @"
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
                        DECLARE @FilterColumnName sysname = PARSENAME(@FilterColumn, 1)
                        IF PARSENAME(@FilterColumn, 3) IS NOT NULL
                            OR ISNULL(PARSENAME(@FilterColumn, 2), 'EA') <> 'EA'
                            OR COL_LENGTH('dbo.ExchangeAccountsDecryptedFull', @FilterColumnName) IS NULL
                        BEGIN
                            RAISERROR('Invalid filter column', 16, 1)
                            EXEC CloseCYNEDEXKey
                            RETURN
                        END
                        SET @condition = @condition + ' AND EA.' + QUOTENAME(@FilterColumnName) + ' LIKE @FilterValue'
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

            DECLARE @SortDirection nvarchar(5) = ''
            SET @SortColumn = LTRIM(RTRIM(@SortColumn))
            IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
                SELECT @SortDirection = ' DESC', @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
            ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
                SELECT @SortDirection = ' ASC', @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))

            DECLARE @SortTable sysname = PARSENAME(@SortColumn, 2)
            DECLARE @SortColumnName sysname = PARSENAME(@SortColumn, 1)
            IF PARSENAME(@SortColumn, 3) IS NOT NULL
                OR NOT (
                    (ISNULL(@SortTable, 'EA') = 'EA' AND COL_LENGTH('dbo.ExchangeAccountsDecryptedFull', @SortColumnName) IS NOT NULL)
                    OR (ISNULL(@SortTable, 'SSL') = 'SSL' AND COL_LENGTH('dbo.SupportServiceLevels', @SortColumnName) IS NOT NULL)
                    OR (ISNULL(@SortTable, 'SSF') = 'SSF' AND @SortColumnName = 'AccountID'))
            BEGIN
                RAISERROR('Invalid sort column', 16, 1)
                EXEC CloseCYNEDEXKey
                RETURN
            END
            SET @SortColumn = ISNULL(QUOTENAME(@SortTable) + '.', '') + QUOTENAME(@SortColumnName) + @SortDirection

            DECLARE @joincondition nvarchar(700)
                SET @joincondition = '
                FROM ExchangeAccountsDecryptedFull AS EA
                LEFT OUTER JOIN (select distinct AccountID from StorageSpaceFolders) AS SSF ON EA.AccountID = SSF.AccountID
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
        "
            );
        }

        /// <summary>
        /// Creates UpdateExchangeAccountIgnoreOversizedMailboxCondition, which sets the flag on the
        /// ExchangeAccounts row with the given AccountID. An unknown id updates no rows and raises
        /// no error. It writes the base table directly and, unlike the readers in this migration,
        /// does not call OpenCYNEDEXKey.
        /// </summary>
        private void AlterUpdateExchangeAccountDisabledByCustomer()
        {
            // Dropping first when sys.objects lists the procedure lets the same script create it
            // on a fresh database and replace it on one that already has it. ANSI_NULLS and
            // QUOTED_IDENTIFIER are set in their own batches because SQL Server stores both
            // settings with a procedure when it is created.
            Execute.Sql(@"
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateExchangeAccountIgnoreOversizedMailboxCondition')
                DROP PROCEDURE [dbo].[UpdateExchangeAccountIgnoreOversizedMailboxCondition]
            GO

            SET ANSI_NULLS ON
            GO
            SET QUOTED_IDENTIFIER ON
            GO
            CREATE PROCEDURE [dbo].[UpdateExchangeAccountIgnoreOversizedMailboxCondition]
            (
                @AccountID int,
                @IgnoreOversizedMailboxCondition bit
            )
            AS
            BEGIN
                UPDATE [dbo].[ExchangeAccounts]
                SET IgnoreOversizedMailboxCondition = @IgnoreOversizedMailboxCondition
                WHERE AccountID = @AccountID
            END
            GO
        ");
        }

        private void AlterGetExchangeAccountByUserPrincipalName()
        {
            // This lookup reads ExchangeAccountsDecrypted rather than the Full view, so plan names
            // come from two left joins to ExchangeMailboxPlans: one for the mailbox plan and one
            // aliased ArchivingMailboxPlan. A missing plan therefore gives NULL instead of
            // dropping the account.
            Execute.Sql(@"
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountByUserPrincipalName')
                DROP PROCEDURE [dbo].[GetExchangeAccountByUserPrincipalName]
            GO

            SET ANSI_NULLS ON
            GO
            SET QUOTED_IDENTIFIER ON
            GO
            CREATE PROCEDURE [dbo].[GetExchangeAccountByUserPrincipalName]
            (
                @UserPrincipalName nvarchar(300),
                @ItemId int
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
                E.IsO365Account,
                P.MailboxPlan,
                E.SubscriberNumber,
                E.UserPrincipalName,
                E.ArchivingMailboxPlanID, 
                AP.MailboxPlan as 'ArchivingMailboxPlan',
                E.EnableArchiving,
                E.ExcludeFromUsersWithoutManagerReport,
                E.ExcludeFromMFACompliance,
                E.ExclusionReasonMFACompliance,
                E.ExclusionReasonMFAComplianceUpdatedBy,
                E.ExclusionReasonMFAComplianceUpdatedOn,
                E.ExcludeFromMFAEnforcement,
                E.ExcludeFromBlockLegacyAuthentication,
                E.IgnoreOversizedMailboxCondition
            FROM
                ExchangeAccountsDecrypted AS E
            LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId	
            LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
            WHERE
                (@ItemId=0 OR E.ItemID = @ItemId) AND
                E.UserPrincipalNameHash = dbo.CYNEDEXHash(LOWER(@UserPrincipalName))

            EXEC CloseCYNEDEXKey
            RETURN
            GO
        ");
        }

        private void AlterGetExchangeAccountByPrimaryMail()
        {
            Execute.Sql(@"
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountByPrimaryMail')
                DROP PROCEDURE [dbo].[GetExchangeAccountByPrimaryMail]
            GO

            SET ANSI_NULLS ON
            GO
            SET QUOTED_IDENTIFIER ON
            GO
            CREATE PROCEDURE [dbo].[GetExchangeAccountByPrimaryMail] 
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
                E.IsLyncUser,
                E.IsRDSUser,
                E.IsPendingPassword,
                E.OrganizationLocationName,
                E.TwoFactorProvider,
                E.ExcludeFromMailchimpSync,
                E.ScreenConnectAllowed,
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
        }

        /// <summary>
        /// Recreates the lookup by AccountID alone, with no item check. It reads
        /// ExchangeAccountsDecrypted without joins, so it returns plan ids but no plan names or
        /// derived user bits. The body sits in BEGIN...END, and the key procedures are called with
        /// the dbo prefix before and after the SELECT.
        /// </summary>
        private void AlterGetExchangeAccountById()
        {
            Execute.Sql(@"
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountById')
            DROP PROCEDURE [dbo].[GetExchangeAccountById]
            GO

            SET ANSI_NULLS ON
            GO
            SET QUOTED_IDENTIFIER ON
            GO
            CREATE PROCEDURE [dbo].[GetExchangeAccountById]	
            (
                @Id int
            )
            AS
            BEGIN
                exec dbo.OpenCYNEDEXKey;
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
                    E.SubscriberNumber,
                    E.UserPrincipalName,
                    E.ArchivingMailboxPlanID, 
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
                    E.AutoRenewPassword,
                    E.SavePasswordToVault,
                    E.ExcludeFromUsersWithoutManagerReport,
                    E.ExcludeFromMFACompliance,
                    E.ExclusionReasonMFACompliance,
                    E.ExclusionReasonMFAComplianceUpdatedBy,
                    E.ExclusionReasonMFAComplianceUpdatedOn,
                    E.ExcludeFromMFAEnforcement,
                    E.IgnoreOversizedMailboxCondition
                FROM
                    ExchangeAccountsDecrypted AS E
                WHERE	
                    E.AccountID = @Id;
                exec dbo.CloseCYNEDEXKey;
            END
            GO
        ");
        }

        /// <summary>
        /// Recreates the lookup by AzureObjectId, which ExchangeAccountsDecrypted passes through
        /// without NewFieldDecrypt, and compares it with plain equality to the nvarchar(max)
        /// argument. No item filter applies, so every account carrying that id in any item is
        /// returned, with plan names from the two left joins.
        /// </summary>
        private void AlterGetExchangeAccountByAzureObjectId()
        {
            Execute.Sql(@"
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountByAzureObjectId')
            DROP PROCEDURE [dbo].[GetExchangeAccountByAzureObjectId]
            GO

            SET ANSI_NULLS ON
            GO
            SET QUOTED_IDENTIFIER ON
            GO
            CREATE PROCEDURE [dbo].[GetExchangeAccountByAzureObjectId]
            (
                @AzureObjectId nvarchar(max)
            )
            AS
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
                E.IsO365Account,
                P.MailboxPlan,
                E.SubscriberNumber,
                E.UserPrincipalName,
                E.ArchivingMailboxPlanID, 
                AP.MailboxPlan as 'ArchivingMailboxPlan',
                E.EnableArchiving,
                E.AzureObjectId,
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
                ExchangeAccountsDecrypted AS E
                LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId	
                LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
            WHERE
                E.AzureObjectId = @AzureObjectId
            RETURN
            GO
        ");
        }

        private void AlterGetExchangeAccountByAccountName()
        {
            Execute.Sql(@"
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountByAccountName')
            DROP PROCEDURE [dbo].[GetExchangeAccountByAccountName]
            GO

            SET ANSI_NULLS ON
            GO
            SET QUOTED_IDENTIFIER ON
            GO
            CREATE PROCEDURE [dbo].[GetExchangeAccountByAccountName] 
            (
                @ItemID int,
                @AccountName nvarchar(300)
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
                E.IsO365Account,
                P.MailboxPlan,
                E.SubscriberNumber,
                E.UserPrincipalName,
                E.ArchivingMailboxPlanID, 
                AP.MailboxPlan as 'ArchivingMailboxPlan',
                E.EnableArchiving,
                E.AzureObjectId,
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
                ExchangeAccountsDecrypted AS E
            LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId	
            LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
            WHERE
                E.ItemID = @ItemID AND
                E.AccountNameHash = dbo.CYNEDEXHash(LOWER(@AccountName))

            EXEC CloseCYNEDEXKey
            RETURN
            GO
        ");
        }

        private void AlterGetExchangeMailboxesSpaceReport()
        {
            // IsO365Account takes the statistics value and falls back to the account's flag only
            // when the statistics column is NULL. NULL in statistics with 1 on the account gives
            // 1, while 0 in statistics gives 0 whatever the account holds. The new flag is
            // returned with AccountType on each mailbox row. SET NOCOUNT ON keeps row-count
            // messages out of what the client receives.
            Execute.Sql(@"
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeMailboxesSpaceReport')
            DROP PROCEDURE [dbo].[GetExchangeMailboxesSpaceReport]
            GO

            SET ANSI_NULLS ON
            GO
            SET QUOTED_IDENTIFIER ON
            GO
            CREATE PROCEDURE [dbo].[GetExchangeMailboxesSpaceReport]
            (
                @OrganizationId int 
            )
            AS

            BEGIN
                SET NOCOUNT ON;

                EXEC OpenCYNEDEXKey

                SELECT 
                    em.[ExchangeAccountId]
                    ,em.TotalSizeInBytes as [UsageSizeInBytes]
                    ,em.[LimitSizeInBytes]
                    ,ea.DisplayName
                    ,ea.PrimaryEmailAddress
                     ,(CASE 
                        WHEN em.IsO365Account IS NULL THEN ea.IsO365Account
                        ELSE em.IsO365Account
                    END) AS IsO365Account
                    ,eo.OrganizationID AS OrganizationName
                    ,em.ArchiveDatabase
                    ,em.ArchiveSizeInBytes
                    ,em.RetentionPolicy,
                    ea.AccountType,
                    ea.IgnoreOversizedMailboxCondition
                FROM [dbo].[ExchangeMailboxesStatistics] em
                INNER JOIN ExchangeAccountsDecrypted ea ON em.ExchangeAccountId = ea.AccountID
                INNER JOIN ExchangeOrganizations eo ON ea.ItemID = eo.ItemID
                WHERE ea.ItemID = @OrganizationId 

                EXEC CloseCYNEDEXKey
            END
            GO
        ");
        }
    }
}
