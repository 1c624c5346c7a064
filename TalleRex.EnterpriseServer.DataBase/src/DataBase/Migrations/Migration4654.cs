/*
 * Migration 4654 moves the Lync user-plan and user tables to SkypeForBusiness names, along with
 * their columns and the related columns in ExchangeOrganizations and ExchangeAccounts. It then
 * rebuilds everything that refers to them. Up runs a fixed series of raw SQL scripts: drop the old
 * constraints, rename columns, rename tables, re-add the constraints under new names, replace the
 * plan and user stored procedures, and alter the accounts view and the quota function so they read
 * the renamed tables. Later scripts use only the new names, so the order of the Execute.Sql calls
 * is part of the contract.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies this class once under version number 4654 and stores the description
    /// string with that version in its version table. Changing the number would make the runner
    /// treat it as a different migration.
    /// </summary>
    [Migration(4654, "Rename Lync database objects to SkypeForBusiness")]
    public class Migration4654 : Migration
    {
        /// <summary>
        /// Constraints are dropped first so that step 6 can re-add them under SkypeForBusiness
        /// names. Step 6 references the new table and column names, so steps 2 to 5 must already
        /// have run. Most renames check that the old name exists and the new one does not.
        /// Constraint adds check the catalog, and each procedure is dropped before it is created,
        /// so rerunning Up on a partly migrated database skips finished work. Steps 9 and 10 use
        /// ALTER, so the view and CalculateQuotaUsage must already exist. In that function, quota
        /// IDs 370 and 376 are the branches that now join SkypeForBusinessUsers.
        /// </summary>
        public override void Up()
        {
            // 1. Drop FK constraints referencing SfB tables
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.foreign_keys WHERE name = 'FK_LyncUsers_LyncUserPlans')
    ALTER TABLE [dbo].[LyncUsers] DROP CONSTRAINT [FK_LyncUsers_LyncUserPlans];

IF EXISTS (SELECT 1 FROM sys.foreign_keys WHERE name = 'FK_LyncUserPlans_ExchangeOrganizations')
    ALTER TABLE [dbo].[LyncUserPlans] DROP CONSTRAINT [FK_LyncUserPlans_ExchangeOrganizations];

IF EXISTS (SELECT 1 FROM sys.indexes WHERE name = 'IX_LyncUserPlans' AND object_id = OBJECT_ID('LyncUserPlans'))
    ALTER TABLE [dbo].[LyncUserPlans] DROP CONSTRAINT [IX_LyncUserPlans];
GO
");
            // 2. Rename columns in LyncUserPlans
            Execute.Sql(@"
IF COL_LENGTH('dbo.LyncUserPlans', 'LyncUserPlanID') IS NOT NULL
   AND COL_LENGTH('dbo.LyncUserPlans', 'SkypeForBusinessUserPlanID') IS NULL
BEGIN
    EXEC sp_rename 'dbo.LyncUserPlans.LyncUserPlanID', 'SkypeForBusinessUserPlanID', 'COLUMN';
END

IF COL_LENGTH('dbo.LyncUserPlans', 'LyncUserPlanName') IS NOT NULL
   AND COL_LENGTH('dbo.LyncUserPlans', 'SkypeForBusinessUserPlanName') IS NULL
BEGIN
    EXEC sp_rename 'dbo.LyncUserPlans.LyncUserPlanName', 'SkypeForBusinessUserPlanName', 'COLUMN';
END

IF COL_LENGTH('dbo.LyncUserPlans', 'LyncUserPlanType') IS NOT NULL
   AND COL_LENGTH('dbo.LyncUserPlans', 'SkypeForBusinessUserPlanType') IS NULL
BEGIN
    EXEC sp_rename 'dbo.LyncUserPlans.LyncUserPlanType', 'SkypeForBusinessUserPlanType', 'COLUMN';
END
");
            // 3. Rename columns in LyncUsers
            Execute.Sql(@"
IF COL_LENGTH('dbo.LyncUsers', 'LyncUserID') IS NOT NULL
   AND COL_LENGTH('dbo.LyncUsers', 'SkypeForBusinessUserID') IS NULL
BEGIN
    EXEC sp_rename 'dbo.LyncUsers.LyncUserID', 'SkypeForBusinessUserID', 'COLUMN';
END

IF COL_LENGTH('dbo.LyncUsers', 'LyncUserPlanID') IS NOT NULL
   AND COL_LENGTH('dbo.LyncUsers', 'SkypeForBusinessUserPlanID') IS NULL
BEGIN
    EXEC sp_rename 'dbo.LyncUsers.LyncUserPlanID', 'SkypeForBusinessUserPlanID', 'COLUMN';
END
");
            // 4. Rename columns in ExchangeOrganizations and ExchangeAccounts
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.columns WHERE object_id = OBJECT_ID('ExchangeOrganizations') AND name = 'LyncUserPlanID')
    EXEC sp_rename 'ExchangeOrganizations.LyncUserPlanID', 'SkypeForBusinessUserPlanID', 'COLUMN';
GO
");
            // The ExchangeAccounts flag is renamed only while a column named IsLyncUser still
            // exists, so a rerun after the rename does nothing. The view altered in step 9 does
            // not read this stored column. Instead, it computes IsSkypeForBusinessUser from
            // whether the account has any row in SkypeForBusinessUsers, and a DISTINCT subquery
            // keeps an account with several user rows from appearing more than once.
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.columns WHERE object_id = OBJECT_ID('ExchangeAccounts') AND name = 'IsLyncUser')
    EXEC sp_rename 'ExchangeAccounts.IsLyncUser', 'IsSkypeForBusinessUser', 'COLUMN';
GO
");
            // 5. Rename tables LyncUserPlans → SkypeForBusinessUserPlans and LyncUsers → SkypeForBusinessUsers
            Execute.Sql(@"
IF OBJECT_ID('dbo.LyncUserPlans', 'U') IS NOT NULL
   AND OBJECT_ID('dbo.SkypeForBusinessUserPlans', 'U') IS NULL
BEGIN
    EXEC sp_rename 'dbo.LyncUserPlans', 'SkypeForBusinessUserPlans';
END

IF OBJECT_ID('dbo.LyncUsers', 'U') IS NOT NULL
   AND OBJECT_ID('dbo.SkypeForBusinessUsers', 'U') IS NULL
BEGIN
    EXEC sp_rename 'dbo.LyncUsers', 'SkypeForBusinessUsers';
END
");
            // 6. Re-add constraints with new names
            Execute.Sql(@"
IF NOT EXISTS (SELECT 1
               FROM sys.indexes
               WHERE name = 'IX_SkypeForBusinessUserPlans'
                 AND object_id = OBJECT_ID('dbo.SkypeForBusinessUserPlans'))
BEGIN
    ALTER TABLE [dbo].[SkypeForBusinessUserPlans]
        ADD CONSTRAINT [IX_SkypeForBusinessUserPlans]
        UNIQUE NONCLUSTERED ([SkypeForBusinessUserPlanID] ASC);
END

IF NOT EXISTS (SELECT 1
               FROM sys.foreign_keys
               WHERE name = 'FK_SkypeForBusinessUserPlans_ExchangeOrganizations'
                 AND parent_object_id = OBJECT_ID('dbo.SkypeForBusinessUserPlans'))
BEGIN
    ALTER TABLE [dbo].[SkypeForBusinessUserPlans]
        WITH CHECK ADD CONSTRAINT [FK_SkypeForBusinessUserPlans_ExchangeOrganizations]
        FOREIGN KEY ([ItemID]) REFERENCES [dbo].[ExchangeOrganizations] ([ItemID]);

    ALTER TABLE [dbo].[SkypeForBusinessUserPlans]
        CHECK CONSTRAINT [FK_SkypeForBusinessUserPlans_ExchangeOrganizations];
END

IF NOT EXISTS (SELECT 1
               FROM sys.foreign_keys
               WHERE name = 'FK_SkypeForBusinessUsers_SkypeForBusinessUserPlans'
                 AND parent_object_id = OBJECT_ID('dbo.SkypeForBusinessUsers'))
BEGIN
    ALTER TABLE [dbo].[SkypeForBusinessUsers]
        WITH CHECK ADD CONSTRAINT [FK_SkypeForBusinessUsers_SkypeForBusinessUserPlans]
        FOREIGN KEY ([SkypeForBusinessUserPlanID])
        REFERENCES [dbo].[SkypeForBusinessUserPlans] ([SkypeForBusinessUserPlanID]);

    ALTER TABLE [dbo].[SkypeForBusinessUsers]
        CHECK CONSTRAINT [FK_SkypeForBusinessUsers_SkypeForBusinessUserPlans];
END
");
            // 7. Drop old stored procedures
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.objects WHERE type = 'P' AND name = 'DeleteLyncUserPlan')
    DROP PROCEDURE [dbo].[DeleteLyncUserPlan];

IF EXISTS (SELECT 1 FROM sys.objects WHERE type = 'P' AND name = 'DeleteSkypeForBusinessUserPlan')
    DROP PROCEDURE [dbo].[DeleteSkypeForBusinessUserPlan];
GO
");
            // 8. Create new stored procedures

            // DeleteSkypeForBusinessUserPlan
            Execute.Sql(@"
CREATE PROCEDURE [dbo].[DeleteSkypeForBusinessUserPlan]
(
    @SkypeForBusinessUserPlanID int
)
AS
    DELETE FROM SkypeForBusinessUserPlans
    WHERE SkypeForBusinessUserPlanID = @SkypeForBusinessUserPlanID
RETURN
GO
");
            // UpdateSkypeForBusinessUserPlan
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.objects WHERE type = 'P' AND name = 'UpdateLyncUserPlan')
    DROP PROCEDURE [dbo].[UpdateLyncUserPlan];

IF EXISTS (SELECT 1 FROM sys.objects WHERE type = 'P' AND name = 'UpdateSkypeForBusinessUserPlan')
    DROP PROCEDURE [dbo].[UpdateSkypeForBusinessUserPlan];
GO
");
            // Overwrites every plan column except ItemID with the passed values, matched on plan
            // ID; an unknown ID updates zero rows and raises no error. Unlike
            // AddSkypeForBusinessUserPlan, it does no IsDefault bookkeeping, so setting IsDefault
            // here leaves the other plans of the same organization unchanged. The create is in its
            // own Execute.Sql call after the drop script because SQL Server requires CREATE
            // PROCEDURE to be the first statement in its batch.
            Execute.Sql(@"
CREATE PROCEDURE [dbo].[UpdateSkypeForBusinessUserPlan]
(
    @SkypeForBusinessUserPlanID                 int,
    @SkypeForBusinessUserPlanName               nvarchar(300),
    @SkypeForBusinessUserPlanType               int,
    @IM                                         bit,
    @Mobility                                   bit,
    @MobilityEnableOutsideVoice                 bit,
    @Federation                                 bit,
    @Conferencing                               bit,
    @EnterpriseVoice                            bit,
    @VoicePolicy                                int,
    @IsDefault                                  bit,
    @RemoteUserAccess                           bit,
    @PublicIMConnectivity                       bit,
    @AllowOrganizeMeetingsWithExternalAnonymous bit,
    @Telephony                                  int,
    @ServerURI                                  nvarchar(300),
    @ArchivePolicy                              nvarchar(300),
    @TelephonyDialPlanPolicy                    nvarchar(300),
    @TelephonyVoicePolicy                       nvarchar(300)
)
AS
UPDATE SkypeForBusinessUserPlans SET
    SkypeForBusinessUserPlanName                = @SkypeForBusinessUserPlanName,
    SkypeForBusinessUserPlanType                = @SkypeForBusinessUserPlanType,
    IM                                          = @IM,
    Mobility                                    = @Mobility,
    MobilityEnableOutsideVoice                  = @MobilityEnableOutsideVoice,
    Federation                                  = @Federation,
    Conferencing                                = @Conferencing,
    EnterpriseVoice                             = @EnterpriseVoice,
    VoicePolicy                                 = @VoicePolicy,
    IsDefault                                   = @IsDefault,
    RemoteUserAccess                            = @RemoteUserAccess,
    PublicIMConnectivity                        = @PublicIMConnectivity,
    AllowOrganizeMeetingsWithExternalAnonymous  = @AllowOrganizeMeetingsWithExternalAnonymous,
    Telephony                                   = @Telephony,
    ServerURI                                   = @ServerURI,
    ArchivePolicy                               = @ArchivePolicy,
    TelephonyDialPlanPolicy                     = @TelephonyDialPlanPolicy,
    TelephonyVoicePolicy                        = @TelephonyVoicePolicy
WHERE SkypeForBusinessUserPlanID = @SkypeForBusinessUserPlanID
RETURN
GO
");
            // AddSkypeForBusinessUserPlan
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.objects WHERE type = 'P' AND name = 'AddLyncUserPlan')
    DROP PROCEDURE [dbo].[AddLyncUserPlan];

IF EXISTS (SELECT 1 FROM sys.objects WHERE type = 'P' AND name = 'AddSkypeForBusinessUserPlan')
    DROP PROCEDURE [dbo].[AddSkypeForBusinessUserPlan];
GO
");
            // Inserts one plan and returns its new ID through the OUTPUT parameter using
            // SCOPE_IDENTITY, which ignores identities created by triggers. IsDefault is adjusted
            // only for type 0 plans. If the organization has no plans yet, the new plan becomes
            // default whatever was passed. Otherwise, a type 0 plan passed with IsDefault 1 first
            // clears IsDefault on every existing plan of that ItemID, whatever its type. Example:
            // an organization with default plan A and plan B adds type 0 plan C with IsDefault 1
            // and ends with only C as default; with IsDefault 0, A stays default. Other types keep
            // @IsDefault as passed.
            Execute.Sql(@"
CREATE PROCEDURE [dbo].[AddSkypeForBusinessUserPlan]
(
    @SkypeForBusinessUserPlanID                 int OUTPUT,
    @ItemID                                     int,
    @SkypeForBusinessUserPlanName               nvarchar(300),
    @SkypeForBusinessUserPlanType               int,
    @IM                                         bit,
    @Mobility                                   bit,
    @MobilityEnableOutsideVoice                 bit,
    @Federation                                 bit,
    @Conferencing                               bit,
    @EnterpriseVoice                            bit,
    @VoicePolicy                                int,
    @IsDefault                                  bit,
    @RemoteUserAccess                           bit,
    @PublicIMConnectivity                       bit,
    @AllowOrganizeMeetingsWithExternalAnonymous bit,
    @Telephony                                  int,
    @ServerURI                                  nvarchar(300),
    @ArchivePolicy                              nvarchar(300),
    @TelephonyDialPlanPolicy                    nvarchar(300),
    @TelephonyVoicePolicy                       nvarchar(300)
)
AS
IF (((SELECT COUNT(*) FROM SkypeForBusinessUserPlans WHERE ItemID = @ItemID) = 0) AND (@SkypeForBusinessUserPlanType = 0))
BEGIN
    SET @IsDefault = 1
END
ELSE
BEGIN
    IF ((@IsDefault = 1) AND (@SkypeForBusinessUserPlanType = 0))
    BEGIN
        UPDATE SkypeForBusinessUserPlans SET IsDefault = 0 WHERE ItemID = @ItemID
    END
END

INSERT INTO SkypeForBusinessUserPlans
(
    ItemID,
    SkypeForBusinessUserPlanName,
    SkypeForBusinessUserPlanType,
    IM,
    Mobility,
    MobilityEnableOutsideVoice,
    Federation,
    Conferencing,
    EnterpriseVoice,
    VoicePolicy,
    IsDefault,
    RemoteUserAccess,
    PublicIMConnectivity,
    AllowOrganizeMeetingsWithExternalAnonymous,
    Telephony,
    ServerURI,
    ArchivePolicy,
    TelephonyDialPlanPolicy,
    TelephonyVoicePolicy
)
VALUES
(
    @ItemID,
    @SkypeForBusinessUserPlanName,
    @SkypeForBusinessUserPlanType,
    @IM,
    @Mobility,
    @MobilityEnableOutsideVoice,
    @Federation,
    @Conferencing,
    @EnterpriseVoice,
    @VoicePolicy,
    @IsDefault,
    @RemoteUserAccess,
    @PublicIMConnectivity,
    @AllowOrganizeMeetingsWithExternalAnonymous,
    @Telephony,
    @ServerURI,
    @ArchivePolicy,
    @TelephonyDialPlanPolicy,
    @TelephonyVoicePolicy
)

SET @SkypeForBusinessUserPlanID = SCOPE_IDENTITY()
RETURN
GO
");
            // GetSkypeForBusinessUserPlan
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.objects WHERE type = 'P' AND name = 'GetLyncUserPlan')
    DROP PROCEDURE [dbo].[GetLyncUserPlan];

IF EXISTS (SELECT 1 FROM sys.objects WHERE type = 'P' AND name = 'GetSkypeForBusinessUserPlan')
    DROP PROCEDURE [dbo].[GetSkypeForBusinessUserPlan];
GO
");
            // Returns at most one row, because step 6 puts a unique constraint on
            // SkypeForBusinessUserPlanID; an unknown ID gives an empty result set, not an error.
            // The columns come in the same order the Add procedure takes them. The preceding call
            // drops both the old GetLyncUserPlan and any existing GetSkypeForBusinessUserPlan,
            // which lets this create succeed when the migration is rerun.
            Execute.Sql(@"
CREATE PROCEDURE [dbo].[GetSkypeForBusinessUserPlan]
(
    @SkypeForBusinessUserPlanID int
)
AS
SELECT
    SkypeForBusinessUserPlanID,
    ItemID,
    SkypeForBusinessUserPlanName,
    SkypeForBusinessUserPlanType,
    IM,
    Mobility,
    MobilityEnableOutsideVoice,
    Federation,
    Conferencing,
    EnterpriseVoice,
    VoicePolicy,
    IsDefault,
    RemoteUserAccess,
    PublicIMConnectivity,
    AllowOrganizeMeetingsWithExternalAnonymous,
    Telephony,
    ServerURI,
    ArchivePolicy,
    TelephonyDialPlanPolicy,
    TelephonyVoicePolicy
FROM
    SkypeForBusinessUserPlans
WHERE
    SkypeForBusinessUserPlanID = @SkypeForBusinessUserPlanID
RETURN
GO
");
            // GetSkypeForBusinessUsers
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.objects WHERE type = 'P' AND name = 'GetLyncUsers')
    DROP PROCEDURE [dbo].[GetLyncUsers];

IF EXISTS (SELECT 1 FROM sys.objects WHERE type = 'P' AND name = 'GetSkypeForBusinessUsers')
    DROP PROCEDURE [dbo].[GetSkypeForBusinessUsers];
GO
");
            // Fills #TempSfBUsers with one dynamic INSERT; its IDENTITY ID then acts as the row
            // number for paging. If @ActorId is a peer with PeerAllLocations 0 (NULL counts as 1),
            // rows of AccountType 1, 7 or 11 are kept only when their location is one of the
            // actor's PeerUserLocations. A recognised @SortColumn appends ORDER BY, so identities
            // follow that order; any other value leaves the order unspecified. ASC returns IDs in
            // (StartRow, StartRow+Count], so StartRow 20 and Count 10 give IDs 21 to 30.
            // Otherwise, with 95 rows, StartRow 0 and Count 10, IDs 86 to 95 return in descending
            // order.
            Execute.Sql(@"
CREATE PROCEDURE [dbo].[GetSkypeForBusinessUsers]
(
    @ActorId        int,
    @ItemID         int,
    @SortColumn     nvarchar(40),
    @SortDirection  nvarchar(20),
    @StartRow       int,
    @Count          int
)
AS
EXEC OpenCYNEDEXKey

CREATE TABLE #TempSfBUsers
(
    [ID]                            [int] IDENTITY(1,1) NOT NULL,
    [AccountID]                     [int],
    [ItemID]                        [int] NOT NULL,
    [AccountName]                   [nvarchar](300) NOT NULL,
    [DisplayName]                   [nvarchar](300) NOT NULL,
    [UserPrincipalName]             [nvarchar](300) NULL,
    [SipAddress]                    [nvarchar](300) NULL,
    [SamAccountName]                [nvarchar](100) NULL,
    [SkypeForBusinessUserPlanID]    [int] NOT NULL,
    [SkypeForBusinessUserPlanName]  [nvarchar](300) NOT NULL,
    [OrganizationLocationId]        int NULL
)

DECLARE @condition nvarchar(700)
SET @condition = ''
IF EXISTS (SELECT * FROM Users WHERE UserID=@ActorId AND IsPeer=1 AND ISNULL(PeerAllLocations, CAST(1 AS bit)) = 0)
    SET @condition = @condition + ' AND (ISNULL(ea.AccountType,-1) NOT IN (1, 7, 11) OR ISNULL(ea.OrganizationLocationId, -1) IN (SELECT LocationId FROM PeerUserLocations WHERE UserId=' + CAST(@ActorId AS nvarchar(MAX)) + ')) ';

IF (@SortColumn = 'DisplayName')
    SET @condition = @condition + 'ORDER BY ea.DisplayName'
IF (@SortColumn = 'UserPrincipalName')
    SET @condition = @condition + 'ORDER BY ea.UserPrincipalName'
IF (@SortColumn = 'SipAddress')
    SET @condition = @condition + 'ORDER BY ou.SipAddress'
IF (@SortColumn = 'SkypeForBusinessUserPlanName')
    SET @condition = @condition + 'ORDER BY lp.SkypeForBusinessUserPlanName'

DECLARE @sql nvarchar(3500)
SET @sql = '
    INSERT INTO #TempSfBUsers
    SELECT
        ea.AccountID,
        ea.ItemID,
        ea.AccountName,
        ea.DisplayName,
        ea.UserPrincipalName,
        ou.SipAddress,
        ea.SamAccountName,
        ou.SkypeForBusinessUserPlanID,
        lp.SkypeForBusinessUserPlanName,
        ea.OrganizationLocationId
    FROM ExchangeAccountsDecrypted ea
    INNER JOIN SkypeForBusinessUsers ou
    INNER JOIN SkypeForBusinessUserPlans lp
    ON ou.SkypeForBusinessUserPlanID = lp.SkypeForBusinessUserPlanID
    ON ea.AccountID = ou.AccountID
    WHERE ea.ItemID = @ItemID ' + @condition

EXEC sp_executesql @sql, N'@ItemID int', @ItemID

DECLARE @RetCount int
SELECT @RetCount = COUNT(ID) FROM #TempSfBUsers

IF (@SortDirection = 'ASC')
BEGIN
    SELECT * FROM #TempSfBUsers WHERE ID > @StartRow AND ID <= (@StartRow + @Count)
END
ELSE
BEGIN
    IF @SortColumn <> '' AND @SortColumn IS NOT NULL
    BEGIN
        IF (@SortColumn = 'DisplayName')
            SELECT * FROM #TempSfBUsers WHERE ID > @RetCount-@Count-@StartRow AND ID <= @RetCount-@StartRow ORDER BY DisplayName DESC
        IF (@SortColumn = 'UserPrincipalName')
            SELECT * FROM #TempSfBUsers WHERE ID > @RetCount-@Count-@StartRow AND ID <= @RetCount-@StartRow ORDER BY UserPrincipalName DESC
        IF (@SortColumn = 'SipAddress')
            SELECT * FROM #TempSfBUsers WHERE ID > @RetCount-@Count-@StartRow AND ID <= @RetCount-@StartRow ORDER BY SipAddress DESC
        IF (@SortColumn = 'SkypeForBusinessUserPlanName')
            SELECT * FROM #TempSfBUsers WHERE ID > @RetCount-@Count-@StartRow AND ID <= @RetCount-@StartRow ORDER BY SkypeForBusinessUserPlanName DESC
    END
    ELSE
        SELECT * FROM #TempSfBUsers WHERE ID > @RetCount-@Count-@StartRow AND ID <= @RetCount-@StartRow ORDER BY UserPrincipalName DESC
END

DROP TABLE #TempSfBUsers
EXEC CloseCYNEDEXKey
GO
");
            // GetSkypeForBusinessUsersCount
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.objects WHERE type = 'P' AND name = 'GetLyncUsersCount')
    DROP PROCEDURE [dbo].[GetLyncUsersCount];

IF EXISTS (SELECT 1 FROM sys.objects WHERE type = 'P' AND name = 'GetSkypeForBusinessUsersCount')
    DROP PROCEDURE [dbo].[GetSkypeForBusinessUsersCount];
GO
");
            // Counts organization accounts that have a SkypeForBusinessUsers row, applying the
            // same peer-location rule as GetSkypeForBusinessUsers through joins instead of dynamic
            // SQL. The Users join finds a row only when @ActorId is a peer whose PeerAllLocations
            // is 0 (NULL counts as 1). When it finds none, Users.UserID is NULL and every such
            // account counts. Otherwise, an account counts if its AccountType, with NULL treated
            // as -1, is not 1, 7 or 11, or if the PeerUserLocations join matched its location. It
            // reads ExchangeAccounts directly, so it calls neither key procedure.
            Execute.Sql(@"
CREATE PROCEDURE [dbo].[GetSkypeForBusinessUsersCount]
(
    @ActorId    int,
    @ItemID     int
)
AS
SELECT COUNT(ea.AccountID)
FROM ExchangeAccounts ea
INNER JOIN SkypeForBusinessUsers ou ON ea.AccountID = ou.AccountID
LEFT JOIN Users ON Users.UserID = @ActorId AND Users.IsPeer = 1 AND ISNULL(Users.PeerAllLocations, CAST(1 AS bit)) = 0
LEFT JOIN PeerUserLocations ON PeerUserLocations.LocationId = ea.OrganizationLocationId AND PeerUserLocations.UserId = @ActorId
WHERE ea.ItemID = @ItemID
    AND (Users.UserID IS NULL OR ISNULL(ea.AccountType, -1) NOT IN (1, 7, 11) OR PeerUserLocations.LocationId IS NOT NULL)
GO
");
            // GetSkypeForBusinessUsersByPlanId
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.objects WHERE type = 'P' AND name = 'GetLyncUsersByPlanId')
    DROP PROCEDURE [dbo].[GetLyncUsersByPlanId];

IF EXISTS (SELECT 1 FROM sys.objects WHERE type = 'P' AND name = 'GetSkypeForBusinessUsersByPlanId')
    DROP PROCEDURE [dbo].[GetSkypeForBusinessUsersByPlanId];
GO
");
            // Returns the accounts of one organization that are assigned to one plan, reading
            // ExchangeAccountsDecrypted between EXEC OpenCYNEDEXKey and EXEC CloseCYNEDEXKey. In
            // the nested join, the inner ON binds first: SkypeForBusinessUsers joins
            // SkypeForBusinessUserPlans on plan ID, and that pair then joins the accounts on
            // AccountID. An account therefore appears only when it has a user row whose plan row
            // exists. There is no paging, sorting or peer-location filter, and an unknown @PlanId
            // or @ItemID yields an empty result set.
            Execute.Sql(@"
CREATE PROCEDURE [dbo].[GetSkypeForBusinessUsersByPlanId]
(
    @ItemID int,
    @PlanId int
)
AS
EXEC OpenCYNEDEXKey
    SELECT
        EA.AccountID,
        EA.ItemID,
        EA.AccountName,
        EA.DisplayName,
        EA.UserPrincipalName,
        EA.SamAccountName,
        ou.SkypeForBusinessUserPlanID,
        lp.SkypeForBusinessUserPlanName
    FROM ExchangeAccountsDecrypted EA
    INNER JOIN SkypeForBusinessUsers ou
    INNER JOIN SkypeForBusinessUserPlans lp
    ON ou.SkypeForBusinessUserPlanID = lp.SkypeForBusinessUserPlanID
    ON EA.AccountID = ou.AccountID
    WHERE EA.ItemID = @ItemID
        AND ou.SkypeForBusinessUserPlanID = @PlanId
EXEC CloseCYNEDEXKey
GO
");
            // 9. Update the decrypted accounts view
            Execute.Sql(@"
ALTER VIEW [dbo].[ExchangeAccountsDecryptedFull]
AS
SELECT E.AccountID, E.ItemID, E.AccountType, E.AccountName, E.DisplayName, E.PrimaryEmailAddress,
       E.MailEnabledPublicFolder, E.MailboxManagerActions, E.SamAccountName, E.CreatedDate, E.MailboxPlanId,
       E.SubscriberNumber, E.UserPrincipalName, E.ExchangeDisclaimerId, E.ArchivingMailboxPlanID, E.EnableArchiving,
       E.O365WrongAccount, E.AccountStatus, E.LevelID, E.IsVIP, E.IsO365Account, E.IsO365PasswordSynced,
       E.JournalingRuleId, E.OrganizationLocationId, E.MailboxDeleted, E.ExcludedFromIUReport,
       E.AlternateEmailAddress, E.AzureObjectId, E.AccountNameHash, E.PrimaryEmailAddressHash,
       E.UserPrincipalNameHash, E.TwoFactorProvider, E.ExcludeFromMailchimpSync, E.DeviceProfileOverride,
       E.AutoRenewPassword, E.SavePasswordToVault, E.ExcludeFromUsersWithoutManagerReport,
       CAST(CASE WHEN Sfb.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsSkypeForBusinessUser,
       CAST(CASE WHEN RDS.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsRDSUser,
       CAST(CASE WHEN PassReset.AccountID IS NULL THEN 0 ELSE 1 END AS bit) AS IsPendingPassword,
       Loc.LocationName AS OrganizationLocationName,
       P.MailboxPlan, P.AllowLitigationHold,
       AP.MailboxPlan AS ArchivingMailboxPlan,
       E.IsBotAdmin, E.ExcludeFromMFACompliance, E.ExclusionReasonMFACompliance,
       E.ExclusionReasonMFAComplianceUpdatedBy, E.ExclusionReasonMFAComplianceUpdatedOn,
       E.ExcludeFromMFAEnforcement, E.ExcludeFromBlockLegacyAuthentication,
       E.IgnoreOversizedMailboxCondition, E.EmailSignatureId, E.PeerId, E.MfaPassed,
       E.IsBotDebugEnabled, E.DisabledTicketNumber, E.DisabledReason, E.DisabledByCustomer
FROM dbo.ExchangeAccountsDecrypted AS E
LEFT OUTER JOIN (SELECT DISTINCT AccountID FROM dbo.SkypeForBusinessUsers) AS Sfb
    ON Sfb.AccountID = E.AccountID
LEFT OUTER JOIN (SELECT DISTINCT AccountID FROM dbo.RDSCollectionUsers) AS RDS
    ON RDS.AccountID = E.AccountID
LEFT OUTER JOIN (SELECT DISTINCT AccountID FROM dbo.ExchangeAccountPasswordResetState) AS PassReset
    ON PassReset.AccountID = E.AccountID
LEFT OUTER JOIN dbo.OrganizationLocations AS Loc ON Loc.ID = E.OrganizationLocationId
LEFT OUTER JOIN dbo.ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
LEFT OUTER JOIN dbo.ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
GO
");
            // 10. Update the quota usage function
            Execute.Sql(@"
ALTER FUNCTION [dbo].[CalculateQuotaUsage]
(
    @PackageID int,
    @QuotaID int
)
RETURNS int
AS
    BEGIN
        DECLARE @QuotaTypeID int
        DECLARE @QuotaName nvarchar(120)
        SELECT @QuotaTypeID = QuotaTypeID, @QuotaName = QuotaName FROM Quotas WHERE QuotaID = @QuotaID

        IF @QuotaTypeID NOT IN (2,4)
            RETURN 0

        DECLARE @Result int;
        DECLARE @Result1 int;
        DECLARE @Result2 int;

        IF @QuotaID = 52
            SET @Result = dbo.CalculatePackageDiskspace(@PackageID)
        ELSE IF @QuotaID = 51
            SET @Result = dbo.CalculatePackageBandwidth(@PackageID)
        ELSE IF @QuotaID = 53
            SET @Result = (SELECT COUNT(D.DomainID) FROM PackagesTreeCache AS PT
                INNER JOIN Domains AS D ON D.PackageID = PT.PackageID
                WHERE IsSubDomain = 0 AND IsInstantAlias = 0 AND IsDomainPointer = 0 AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 54
            SET @Result = (SELECT COUNT(D.DomainID) FROM PackagesTreeCache AS PT
                INNER JOIN Domains AS D ON D.PackageID = PT.PackageID
                WHERE IsSubDomain = 1 AND IsInstantAlias = 0 AND IsDomainPointer = 0 AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 220
            SET @Result = (SELECT COUNT(D.DomainID) FROM PackagesTreeCache AS PT
                INNER JOIN Domains AS D ON D.PackageID = PT.PackageID
                WHERE IsDomainPointer = 1 AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 71
            SET @Result = (SELECT COUNT(S.ScheduleID) FROM PackagesTreeCache AS PT
                INNER JOIN Schedule AS S ON S.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 754 BEGIN
            SET @Result1 = (SELECT SUM(CAST(SIP.PropertyValue AS int)) FROM ServiceItemProperties AS SIP
                INNER JOIN ServiceItems AS SI ON SIP.ItemID = SI.ItemID
                INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID
                INNER JOIN ServiceItemTypes AS SIT ON SI.ItemTypeID = SIT.ItemTypeID
                INNER JOIN ResourceGroups AS RG ON SIT.GroupID = RG.GroupID AND RG.GroupName = 'VPS'
                WHERE SIP.PropertyName = 'RamSize' AND PT.ParentPackageID = @PackageID)
            SET @Result2 = (SELECT SUM(CAST(SIP.PropertyValue AS int)) FROM ServiceItemProperties AS SIP
                INNER JOIN ServiceItems AS SI ON SIP.ItemID = SI.ItemID
                INNER JOIN ServiceItemProperties AS SIP2 ON SIP2.ItemID = SI.ItemID
                    AND SIP2.PropertyName = 'DynamicMemory.Enabled' AND SIP2.PropertyValue = 'True'
                INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID
                INNER JOIN ServiceItemTypes AS SIT ON SI.ItemTypeID = SIT.ItemTypeID
                INNER JOIN ResourceGroups AS RG ON SIT.GroupID = RG.GroupID AND RG.GroupName = 'VPS'
                WHERE SIP.PropertyName = 'DynamicMemory.Maximum' AND PT.ParentPackageID = @PackageID)
            SET @Result = CASE WHEN isnull(@Result1,0) > isnull(@Result2,0) THEN @Result1 ELSE @Result2 END
        END
        ELSE IF @QuotaID = 755
            SET @Result = (SELECT SUM(CAST(SIP.PropertyValue AS int)) FROM ServiceItemProperties AS SIP
                INNER JOIN ServiceItems AS SI ON SIP.ItemID = SI.ItemID
                INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID
                INNER JOIN ServiceItemTypes AS SIT ON SI.ItemTypeID = SIT.ItemTypeID
                INNER JOIN ResourceGroups AS RG ON SIT.GroupID = RG.GroupID AND RG.GroupName = 'VPS'
                WHERE SIP.PropertyName = 'HddSize' AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 753
            SET @Result = (SELECT SUM(CAST(SIP.PropertyValue AS int)) FROM ServiceItemProperties AS SIP
                INNER JOIN ServiceItems AS SI ON SIP.ItemID = SI.ItemID
                INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID
                INNER JOIN ServiceItemTypes AS SIT ON SI.ItemTypeID = SIT.ItemTypeID
                INNER JOIN ResourceGroups AS RG ON SIT.GroupID = RG.GroupID AND RG.GroupName = 'VPS'
                WHERE SIP.PropertyName = 'CpuCores' AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 761
            SET @Result = (SELECT COUNT(PIP.PackageAddressID) FROM PackageIPAddresses AS PIP
                INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
                INNER JOIN PackagesTreeCache AS PT ON PIP.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND IP.PoolID = 3)
        ELSE IF @QuotaID = 100
            SET @Result = (SELECT COUNT(PIP.PackageAddressID) FROM PackageIPAddresses AS PIP
                INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
                INNER JOIN PackagesTreeCache AS PT ON PIP.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND IP.PoolID = 2)
        ELSE IF @QuotaID = 206
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
                INNER JOIN ServiceItems si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND EA.AccountType IN (1,5,6,7))
        ELSE IF @QuotaID = 78
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
                INNER JOIN ServiceItems si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND EA.AccountType IN (1,5,6) AND EA.MailboxPlanId IS NOT NULL)
        ELSE IF @QuotaName = 'Exchange2013.SharedMailboxes'
            SET @Result = (SELECT COUNT(ea.AccountID) FROM ExchangeAccounts AS ea
                INNER JOIN ServiceItems si ON ea.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache pt ON si.PackageID = pt.PackageID
                WHERE pt.ParentPackageID = @PackageID AND ea.AccountType IN (10) AND ea.MailboxPlanId IS NOT NULL)
        ELSE IF @QuotaName = 'Exchange2013.ResourceMailboxes'
            SET @Result = (SELECT COUNT(ea.AccountID) FROM ExchangeAccounts AS ea
                INNER JOIN ServiceItems si ON ea.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache pt ON si.PackageID = pt.PackageID
                WHERE pt.ParentPackageID = @PackageID AND ea.AccountType IN (5,6) AND ea.MailboxPlanId IS NOT NULL)
        ELSE IF @QuotaName = 'HostedSolution.AdSyncUsers'
            SET @Result = (SELECT COUNT(ru.ID) FROM RemoteAdUsers AS ru
                INNER JOIN DeviceItemView di ON di.ID = ru.DeviceId
                INNER JOIN ServiceItems si ON di.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache pt ON si.PackageID = pt.PackageID
                WHERE pt.ParentPackageID = @PackageID AND isnull(ru.MappedAccountId, 0) > 0)
        ELSE IF @QuotaName = 'Exchange2013.SenderBasedRoutingDomains'
            SET @Result = (SELECT COUNT(s.ID) FROM SenderBasedRoutingDomains AS s
                INNER JOIN Domains d ON d.DomainId = s.DomainId
                INNER JOIN PackagesTreeCache pt ON pt.PackageID = d.PackageID
                WHERE pt.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 77
            SET @Result = (SELECT SUM(B.MailboxSizeMB) FROM ExchangeAccounts AS EA
                INNER JOIN ExchangeMailboxPlans AS B ON EA.MailboxPlanId = B.MailboxPlanId
                INNER JOIN ServiceItems si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND EA.AccountType in (1, 5, 6, 10))
        ELSE IF @QuotaID = 370
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
                INNER JOIN SkypeForBusinessUsers sfb ON EA.AccountID = sfb.AccountID
                INNER JOIN ServiceItems si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 376
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
                INNER JOIN SkypeForBusinessUsers sfb ON EA.AccountID = sfb.AccountID
                INNER JOIN SkypeForBusinessUserPlans lp ON sfb.SkypeForBusinessUserPlanID = lp.SkypeForBusinessUserPlanID
                INNER JOIN ServiceItems si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND lp.EnterpriseVoice = 1)
        ELSE IF @QuotaID = 381
            SET @Result = (SELECT COUNT(PIP.PackageAddressID) FROM PackageIPAddresses AS PIP
                INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
                INNER JOIN PackagesTreeCache AS PT ON PIP.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND IP.PoolID = 5)
        ELSE IF @QuotaID = 430
            SET @Result = (SELECT SUM(SSF.FsrmQuotaSizeBytes / 1024 / 1024) FROM [StorageSpaceFolders] AS SSF
                INNER JOIN ServiceItems SI ON SSF.ItemID = SI.ItemID
                INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND SSF.FsrmQuotaSizeBytes > 0 AND SSF.FolderType = 1)
        ELSE IF @QuotaID = 431
            SET @Result = (SELECT COUNT(SSF.ID) FROM [StorageSpaceFolders] AS SSF
                INNER JOIN ServiceItems SI ON SSF.ItemID = SI.ItemID
                INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND SSF.FolderType = 1)
        ELSE IF @QuotaID = 423
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
                INNER JOIN ServiceItems si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND EA.AccountType IN (8,9))
        ELSE IF @QuotaID = 495
            SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
                INNER JOIN ServiceItems si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND EA.AccountType = 11)
        ELSE IF @QuotaID = 450
            SET @Result = (SELECT COUNT(DISTINCT(RCU.[AccountID])) FROM [dbo].[RDSCollectionUsers] RCU
                INNER JOIN ExchangeAccounts EA ON EA.AccountID = RCU.AccountID
                INNER JOIN ServiceItems si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 451
            SET @Result = (SELECT COUNT(RS.[ID]) FROM [dbo].[RDSServers] RS
                INNER JOIN ServiceItems si ON RS.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 491
            SET @Result = (SELECT COUNT(RC.[ID]) FROM [dbo].[RDSCollections] RC
                INNER JOIN ServiceItems si ON RC.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 600
            SET @Result = (SELECT COUNT(D.DomainID) FROM PackagesTreeCache AS PT
                INNER JOIN Domains AS D ON D.PackageID = PT.PackageID
                INNER JOIN ExchangeOrganizationDomains AS ED ON ED.DomainID = D.DomainID
                WHERE ED.MosDomainType > 0 AND PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 601
            SET @Result = (SELECT COUNT(DISTINCT(EA.[AccountID])) FROM ExchangeAccounts AS EA
                INNER JOIN ServiceItems si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND EA.IsO365Account = 1 AND EA.AccountType IN (7,1,6,5))
        ELSE IF @QuotaID = 669
            SET @Result = (SELECT COUNT(DISTINCT(EA.[AccountID])) FROM ExchangeAccounts AS EA
                INNER JOIN ServiceItems si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND EA.IsO365Account = 1 AND EA.AccountType IN (15))
        ELSE IF @QuotaID = 670
            SET @Result = (SELECT COUNT(DISTINCT(EA.[AccountID])) FROM ExchangeAccounts AS EA
                INNER JOIN ServiceItems si ON EA.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND EA.IsO365Account = 1 AND EA.AccountType IN (8, 9))
        ELSE IF @QuotaID = 100000
            SET @Result = (SELECT COUNT(*) FROM ExchangeMailboxRules WHERE ItemID IS NOT NULL)
        ELSE IF @QuotaID = 102210
            SET @Result = (SELECT COUNT(*) FROM DomainRegistrarDomains WHERE PackageId=@PackageID)
        ELSE IF @QuotaID = 102222
            SET @Result = (SELECT COUNT(*) FROM BelnetiaSites AS WS
                INNER JOIN PackagesTreeCache PT ON WS.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 102400
            SET @Result = (SELECT COUNT(*) FROM ExchangeDynamicDistributionGroup eddg
                INNER JOIN ServiceItems si ON eddg.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 102500
            SET @Result = (SELECT COUNT(*) FROM ExchangeTransportRule etr
                INNER JOIN ServiceItems si ON etr.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND etr.IsO365 = 0)
        ELSE IF @QuotaID = 804
            SET @Result = (SELECT COUNT(*) FROM ExchangeAccountDailyJournalEmailEnabled eadjee
                INNER JOIN ServiceItems si ON eadjee.ItemID = si.ItemID
                INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID)
        ELSE IF @QuotaID = 469
            SET @Result = (SELECT COUNT(SSF.ID) FROM [StorageSpaceFolders] AS SSF
                INNER JOIN ServiceItems SI ON SSF.ItemID = SI.ItemID
                INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND SSF.FolderType = 0)
        ELSE IF @QuotaID = 811
            SET @Result = (SELECT SUM(SSF.FsrmQuotaSizeBytes / 1024 / 1024) FROM [StorageSpaceFolders] AS SSF
                INNER JOIN ServiceItems SI ON SSF.ItemID = SI.ItemID
                INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
                WHERE PT.ParentPackageID = @PackageID AND SSF.FsrmQuotaSizeBytes > 0 AND SSF.FolderType = 0)
        ELSE IF @QuotaName = 'VPS2016.NumberOfVirtualNetworks'
            SET @Result = (SELECT COUNT(Id) FROM VirtualNetworks WHERE PackageId=@PackageID)
        ELSE IF @QuotaName like 'Mos.O.%'
        BEGIN
            DECLARE @OfferID nvarchar(200)
            SET @OfferID = REPLACE(@QuotaName,'Mos.O.','')
            IF (@OfferID IS NOT NULL)
                SET @Result = (SELECT COUNT(UL.OfferId)
                    FROM O365UserLicenses AS UL
                    INNER JOIN ExchangeAccounts AS EA ON EA.AccountID = UL.AccountID
                    INNER JOIN ServiceItems SI ON EA.ItemID = SI.ItemID
                    INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
                    WHERE UL.OfferId = @OfferID AND (UL.OfferId <> '00000000-0000-0000-0000-000000000000') AND PT.ParentPackageID = @PackageID)
            ELSE SET @Result = 0
        END
        ELSE IF @QuotaName like 'ServiceLevel.%'
        BEGIN
            DECLARE @LevelID int
            SELECT @LevelID = LevelID FROM SupportServiceLevels WHERE LevelName = REPLACE(@QuotaName,'ServiceLevel.','')
            IF (@LevelID IS NOT NULL)
                SET @Result = (SELECT COUNT(EA.AccountID)
                    FROM SupportServiceLevels AS Sl
                    INNER JOIN ExchangeAccounts AS EA ON Sl.LevelID = EA.LevelID
                    INNER JOIN ServiceItems SI ON EA.ItemID = SI.ItemID
                    INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
                    WHERE EA.LevelID = @LevelID AND PT.ParentPackageID = @PackageID
                        AND (EA.AccountType = 7 OR EA.AccountType = 1 OR EA.AccountType = 5
                        OR EA.AccountType = 6 OR EA.AccountType = 10 OR EA.AccountType = 13
                        OR EA.AccountType = 14 OR EA.AccountType = 15))
            ELSE SET @Result = 0
        END
        ELSE
            SET @Result = (SELECT COUNT(SI.ItemID) FROM Quotas AS Q
                INNER JOIN ServiceItems AS SI ON SI.ItemTypeID = Q.ItemTypeID
                INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID AND PT.ParentPackageID = @PackageID
                WHERE Q.QuotaID = @QuotaID)

        RETURN isnull(@Result, 0)
    END
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
