/*
 * Adds a nullable IsBotAdmin flag to ExchangeAccounts and carries it through the decrypted view,
 * the full view, and GetExchangeAccount. Up also creates a procedure that sets the flag for one
 * account and seeds a 'Bot.*' quota row. Each step is a raw SQL batch run through Execute.Sql.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    using FluentMigrator;

    [Migration(2251, "Add BotAdminField and stored procedure")]
    public class Migration2251 : Migration
    {
        public override void Up()
        {
            // The order is required: the column must exist before the decrypted view selects it.
            // The full view reads E.IsBotAdmin from the decrypted view, and GetExchangeAccount
            // reads it from the full view.
            AlterExchangeAccountsTable();
            AlterExchangeAccountsDecryptedView();
            AlterExchangeAccountsDecryptedFullView();
            AlterGetExchangeAccountProcedure();
            AddUpdateBotRoleStoredProcedure();
            AddBotQuota();
        }

        /// <summary>
        /// Only this step checks for existing state. The ALTER statements replace the definitions
        /// outright, and the CREATE PROCEDURE step requires that UpdateBotUserAdminStatus does not
        /// exist yet.
        /// </summary>
        private void AlterExchangeAccountsTable()
        {
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'IsBotAdmin' AND [object_id] = OBJECT_ID(N'ExchangeAccounts'))
	BEGIN
		ALTER TABLE [dbo].[ExchangeAccounts] ADD [IsBotAdmin] bit NULL
	END
GO

");
        }

        private void AlterExchangeAccountsDecryptedView()
        {
            // ALTER VIEW replaces the whole select list, so every column the view already exposed
            // has to be restated here. Encrypted text columns are passed through NewFieldDecrypt
            // and given a case-insensitive collation, so comparisons against them ignore case.
            // IsBotAdmin is a plain bit and passes through unchanged.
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
FROM dbo.ExchangeAccounts
GO");
        }

        private void AlterExchangeAccountsDecryptedFullView()
        {
            // Each single-column LEFT JOIN targets a DISTINCT list of account ids. An account
            // listed twice in, say, LyncUsers still yields one row here, with IsLyncUser = 1.
            // Accounts absent from a table get 0 from the CASE rather than NULL.
            // ExchangeMailboxPlans is joined twice under different aliases so that both the
            // regular plan and the archiving plan resolve by their own ids.
            Execute.Sql(@"
ALTER VIEW [dbo].[ExchangeAccountsDecryptedFull]
AS
SELECT
	E.AccountID
    ,E.[ItemID]
    ,E.[AccountType]
    ,E.[AccountName]
    ,E.[DisplayName]
    ,E.[PrimaryEmailAddress]
    ,E.[MailEnabledPublicFolder]
    ,E.[MailboxManagerActions]
    ,E.[SamAccountName]
    ,E.[CreatedDate]
    ,E.[MailboxPlanId]
    ,E.[SubscriberNumber]
    ,E.[UserPrincipalName]
    ,E.[ExchangeDisclaimerId]
    ,E.[ArchivingMailboxPlanID]
    ,E.[EnableArchiving]
    ,E.[O365WrongAccount]
    ,E.[AccountStatus]
    ,E.[LevelID]
    ,E.[IsVIP]
    ,E.[IsO365Account]
    ,E.[IsO365PasswordSynced]
    ,E.[JournalingRuleId]
    ,E.[OrganizationLocationId]
    ,E.[MailboxDeleted]
    ,E.[ExcludedFromIUReport]
    ,E.[AlternateEmailAddress]
    ,E.[AzureObjectId]
    ,E.[AccountNameHash]
    ,E.[PrimaryEmailAddressHash]
    ,E.[UserPrincipalNameHash]
    ,E.[TwoFactorProvider]
    ,E.[ExcludeFromMailchimpSync]
    ,E.[ScreenConnectAllowed]
    ,E.[DeviceProfileOverride]
	,CrmUserId = CRM.CRMUserGUID
	,IsOCSUser = Cast(CASE WHEN OCS.AccountID is NULL THEN 0 ELSE 1 END as bit)
	,IsLyncUser = Cast(CASE WHEN Lync.AccountID is NULL THEN 0 ELSE 1 END as bit)
	,IsBlackBerryUser = Cast(CASE WHEN Berry.AccountID is NULL THEN 0 ELSE 1 END as bit)
	,IsRDSUser = Cast(CASE WHEN RDS.AccountID is NULL THEN 0 ELSE 1 END as bit)
	,IsPendingPassword = Cast(CASE WHEN PassReset.AccountID is NULL THEN 0 ELSE 1 END as bit)
	,OrganizationLocationName = Loc.LocationName
	,MailboxPlan = P.MailboxPlan
	,AllowLitigationHold = P.AllowLitigationHold
	,ArchivingMailboxPlan = AP.MailboxPlan
	,E.[IsBotAdmin]

FROM ExchangeAccountsDecrypted E
	LEFT JOIN (Select Distinct AccountId, CRMUserGUID From CRMUsers) CRM ON CRM.AccountID = E.AccountID
	LEFT JOIN (Select Distinct AccountId From OCSUsers) OCS ON OCS.AccountID = E.AccountID
	LEFT JOIN (Select Distinct AccountId From LyncUsers) Lync ON Lync.AccountID = E.AccountID
	LEFT JOIN (Select Distinct AccountId From BlackBerryUsers) Berry ON Berry.AccountID = E.AccountID
	LEFT JOIN (Select Distinct AccountId From RDSCollectionUsers) RDS ON RDS.AccountID = E.AccountID
	LEFT JOIN (Select Distinct AccountId From ExchangeAccountPasswordResetState) PassReset ON PassReset.AccountID = E.AccountID
	LEFT JOIN OrganizationLocations Loc ON Loc.ID = E.OrganizationLocationId
	LEFT JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
	LEFT JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
GO");
        }

        private void AlterGetExchangeAccountProcedure()
        {
            // An @ItemID of 0 disables the item filter and matches on AccountID alone. For
            // example, (0, 42) returns account 42 from any item, while (5, 42) returns it only if
            // the account belongs to item 5.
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
	E.CrmUserId,
	E.IsOCSUser,
	E.IsLyncUser,
	E.IsBlackBerryUser,
	E.IsRDSUser,
	E.IsPendingPassword,
	E.OrganizationLocationName,
    E.TwoFactorProvider,
	E.ExcludeFromMailchimpSync,
    E.ScreenConnectAllowed,
    E.DeviceProfileOverride,
	E.IsBotAdmin
FROM
	ExchangeAccountsDecryptedFull AS E
WHERE
	(E.ItemID = @ItemID OR @ItemID=0) AND
	E.AccountID = @AccountID
RETURN

EXEC CloseCYNEDEXKey
");
        }

        private void AddUpdateBotRoleStoredProcedure()
        {
            // This uses the same @ItemID = 0 rule as GetExchangeAccount, so passing 0 updates the
            // account whatever item it belongs to. Passing NULL for @IsAdmin stores NULL.
            Execute.Sql(@"
CREATE PROCEDURE [dbo].[UpdateBotUserAdminStatus] 
(
	@ItemID int,
	@AccountID int,
	@IsAdmin bit
)
AS
EXEC OpenCYNEDEXKey
UPDATE [dbo].[ExchangeAccounts]
SET IsBotAdmin = @IsAdmin
WHERE
(ItemID = @ItemID OR @ItemID=0) AND
	AccountID = @AccountID

EXEC CloseCYNEDEXKey
GO
");
        }

        private void AddBotQuota()
        {
            // The NOT EXISTS check on the quota name makes a rerun a no-op. The group id is looked
            // up by the group's name, not by a fixed id, while the quota id, type and order are
            // fixed values. ServiceQuota is set to 0, and ItemTypeID, HideQuota and Editor are
            // left NULL.
            Execute.Sql(@"
DECLARE @QuotaName nvarchar(100)= 'Bot.*'
IF NOT EXISTS(SELECT TOP 1 1 FROM Quotas WHERE QuotaName=@QuotaName)
BEGIN
	DECLARE @QuotaId int = 102555
	DECLARE @QuotaTypeId int = 1
	DECLARE @QuotaOrder int = 303
	DECLARE @GroupId int = (SELECT GroupId FROM ResourceGroups WHERE GroupName = 'Hosted Organizations')

	INSERT INTO [dbo].[Quotas]
           ([QuotaID]
           ,[GroupID]
           ,[QuotaOrder]
           ,[QuotaName]
           ,[QuotaDescription]
           ,[QuotaTypeID]
           ,[ServiceQuota]
           ,[ItemTypeID]
           ,[HideQuota]
           ,[Editor])
     VALUES
           (@QuotaId
           ,@GroupId
           ,@QuotaOrder
           ,@QuotaName
           ,'Bot Management'
           ,@QuotaTypeId
           ,0
           ,NULL
           ,NULL
           ,NULL)
END
GO");
        }

        /// <summary>
        /// Down is empty, so rolling back leaves the column, the view and procedure changes, and
        /// the quota row in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
