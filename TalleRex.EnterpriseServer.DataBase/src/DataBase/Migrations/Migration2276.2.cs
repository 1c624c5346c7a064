/*
 * Adds two bit flags to the database and carries them through its stored procedures:
 * ExcludeFromManagerRequirement on OrganizationLocations and ExcludeFromUsersWithoutManagerReport
 * on ExchangeAccounts. Both are NOT NULL with default 0, so existing rows read as not excluded. Up
 * sends one SQL script through Execute.Sql. The script adds each column only if sys.columns lacks
 * it, then drops and recreates the location and account procedures and alters the two decrypted
 * views so the flags are written and returned. Order matters: the columns exist before any
 * procedure or view names them, and ExchangeAccountsDecrypted is altered before
 * ExchangeAccountsDecryptedFull, which selects from it. Down is empty.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code;
using FluentMigrator;
using TalleRex.EnterpriseServer.Database;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// FluentMigrator runs migrations in ascending order of their version numbers, here 2276, and
    /// records each applied version, so Up runs once per database. The second argument is only a
    /// description. The version number must stay unique among the project's migrations.
    /// </summary>
    [Migration(2276, "#2085. Turn off Users without Managers for particular Locations and Users")]
    public class Migration2276 : Migration
    {
        public override void Up()
        {
            // GetExchangeAccountsPaged builds its WHERE text dynamically. It first raises an error
            // for @AccountTypes containing anything but digits, commas and spaces, and for filter
            // or sort columns with characters other than letters, digits, underscore and dot (sort
            // also allows spaces). Filter and paging values reach sp_executesql as parameters. An
            // @OrganizationLocationId of 0 selects accounts without a location, a positive value
            // selects that location, and a negative one adds no filter. It returns a total count,
            // then the page: @StartRow 20 and @MaximumRows 10 give rows 21 to 30 in @SortColumn
            // order, which defaults to EA.DisplayName ASC.
            Execute.Sql(
                @"--add new column to table
IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ExcludeFromManagerRequirement' AND Object_ID = Object_ID(N'dbo.OrganizationLocations'))
BEGIN
	ALTER TABLE [dbo].[OrganizationLocations]
	ADD ExcludeFromManagerRequirement BIT NOT NULL DEFAULT(0)
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddOrganizationLocation')
DROP PROCEDURE [dbo].[AddOrganizationLocation]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[AddOrganizationLocation] 
(
	@ID int OUTPUT,
	@ItemID int,
	@LocationName	nvarchar(300),
	@LocationID		nvarchar(300),
	@ManagerAccountID int,
	@ExcludeFromManagerRequirement bit
)
AS
BEGIN
	INSERT INTO OrganizationLocations
	(
		ItemID,
		LocationName,
		LocationId,
		ManagerAccountId,
		ExcludeFromManagerRequirement
	)
	VALUES
	(
		@ItemID,
		@LocationName,
		@LocationID,
		@ManagerAccountID,
		@ExcludeFromManagerRequirement
	)
	SET @ID = SCOPE_IDENTITY()

	RETURN
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetOrganizationLocations')
DROP PROCEDURE [dbo].[GetOrganizationLocations]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetOrganizationLocations]
(
	@ActorId int, 
	@ItemID int
)
AS
BEGIN
	SELECT
		[ID],
		OL.[ItemID],
		SI.ItemName,
		[LocationName],
		[LocationId],
		[ManagerAccountId],
		[ExcludeFromManagerRequirement]
	FROM
		OrganizationLocations AS OL
	LEFT JOIN Users U ON U.UserID=@ActorId AND U.IsPeer=1 AND ISNULL(U.PeerAllLocations, cast(1 as bit)) = 0
	INNER JOIN ServiceItems AS SI ON SI.ItemID = OL.[ItemID]
	WHERE
		(@ItemID = 0 OR OL.ItemID = @ItemID)
		AND (U.UserID IS NULL OR ID in (SELECT LocationId FROM PeerUserLocations WHERE UserId=@ActorId))
	ORDER BY LocationName
	RETURN
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateOrganizationLocation')
DROP PROCEDURE [dbo].[UpdateOrganizationLocation]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[UpdateOrganizationLocation] 
(
	@ID int,
	@LocationName nvarchar(300),
	@ManagerAccountID int,
	@ExcludeFromManagerRequirement bit
)
AS
BEGIN
	UPDATE OrganizationLocations SET
		LocationId = @LocationName,
		LocationName = @LocationName,
		ManagerAccountId = @ManagerAccountID,
		ExcludeFromManagerRequirement = @ExcludeFromManagerRequirement
	WHERE ID = @ID

	RETURN
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetOrganizationLocation')
DROP PROCEDURE [dbo].[GetOrganizationLocation]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetOrganizationLocation] 
(
	@ID int
)
AS
BEGIN
	SELECT
		[ID],
		[ItemID],
		[LocationName],
		[LocationId],
		[ManagerAccountId],
		[ExcludeFromManagerRequirement]
	FROM
		OrganizationLocations
	WHERE
		ID = @ID
	RETURN
END
GO


--add new column to table
IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ExcludeFromUsersWithoutManagerReport' AND Object_ID = Object_ID(N'dbo.ExchangeAccounts'))
BEGIN
	ALTER TABLE [dbo].[ExchangeAccounts]
	ADD ExcludeFromUsersWithoutManagerReport BIT NOT NULL DEFAULT(0)
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateExchangeAccount')
DROP PROCEDURE [dbo].[UpdateExchangeAccount]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[UpdateExchangeAccount] 
(
	@AccountID int,
	@AccountName nvarchar(300),
	@DisplayName nvarchar(300),
	@PrimaryEmailAddress nvarchar(300),
	@AccountType int,
	@SamAccountName nvarchar(100),
	@MailEnabledPublicFolder bit,
	@MailboxManagerActions varchar(200),
	@MailboxPlanId int,
	@ArchivingMailboxPlanId int,
	@SubscriberNumber varchar(32),
	@EnableArchiving bit,
	@AccountStatus int,
	@ExcludedFromIUReport bit,
	@AlternateEmailAddress nvarchar(300),
    @TwoFactorProvider nvarchar(128),
	@ExcludeFromMailchimpSync bit,
    @ScreenConnectAllowed bit,
    @DeviceProfileOverride int,
	@AutoRenewPassword bit,
	@SavePasswordToVault bit,
	@ExcludeFromUsersWithoutManagerReport bit
)
AS
EXEC OpenCYNEDEXKey

BEGIN TRAN	
IF (@MailboxPlanId = -1) 
BEGIN
	SET @MailboxPlanId = NULL
END

IF @DeviceProfileOverride IS NOT NULL 
BEGIN
    UPDATE d SET SettingId=@DeviceProfileOverride
    FROM Device d
    JOIN deviceitemview div ON div.ID = d.ID
    WHERE div.CurrentUserId=@AccountID
END

UPDATE ExchangeAccounts SET
	AccountName = dbo.NewFieldEncrypt(LOWER(@AccountName)),
	DisplayName = dbo.NewFieldEncrypt(@DisplayName),
	PrimaryEmailAddress = dbo.NewFieldEncrypt(LOWER(@PrimaryEmailAddress)),
	MailEnabledPublicFolder = @MailEnabledPublicFolder,
	MailboxManagerActions = @MailboxManagerActions,	
	AccountType =@AccountType,
	SamAccountName = dbo.NewFieldEncrypt(@SamAccountName),
	MailboxPlanId = @MailboxPlanId,
	SubscriberNumber = dbo.NewFieldEncrypt(@SubscriberNumber),
	ArchivingMailboxPlanID = @ArchivingMailboxPlanId,
	EnableArchiving = @EnableArchiving,
	AccountStatus = @AccountStatus,
	ExcludedFromIUReport = @ExcludedFromIUReport,
	AlternateEmailAddress = dbo.NewFieldEncrypt(@AlternateEmailAddress),
	AccountNameHash = dbo.CYNEDEXHash(LOWER(@AccountName)),
	PrimaryEmailAddressHash = dbo.CYNEDEXHash(LOWER(@PrimaryEmailAddress)),
    TwoFactorProvider=@TwoFactorProvider,
	ExcludeFromMailchimpSync = case when @ExcludeFromMailchimpSync IS NULL THEN ExcludeFromMailchimpSync ELSE @ExcludeFromMailchimpSync END,
    ScreenConnectAllowed=@ScreenConnectAllowed,
    DeviceProfileOverride=@DeviceProfileOverride,
	AutoRenewPassword = @AutoRenewPassword,
	SavePasswordToVault = @SavePasswordToVault,
	ExcludeFromUsersWithoutManagerReport = @ExcludeFromUsersWithoutManagerReport
WHERE
	AccountID = @AccountID

IF (@@ERROR <> 0 )
	BEGIN
		ROLLBACK TRANSACTION
		RETURN -1
	END
COMMIT TRAN

EXEC CloseCYNEDEXKey
RETURN
GO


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
FROM dbo.ExchangeAccounts
GO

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
	,E.[AutoRenewPassword]
	,E.[SavePasswordToVault]
	,E.[ExcludeFromUsersWithoutManagerReport]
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
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccount')
DROP PROCEDURE [dbo].[GetExchangeAccount]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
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
	E.IsBotAdmin,
	E.AutoRenewPassword,
	E.SavePasswordToVault,
	E.ExcludeFromUsersWithoutManagerReport
FROM
	ExchangeAccountsDecryptedFull AS E
WHERE
	(E.ItemID = @ItemID OR @ItemID=0) AND
	E.AccountID = @AccountID
RETURN

EXEC CloseCYNEDEXKey
GO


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
	E.ExcludeFromUsersWithoutManagerReport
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
	E.ExcludeFromUsersWithoutManagerReport
FROM
	ExchangeAccountsDecrypted AS E
	LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId	
	LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
WHERE
	E.AzureObjectId = @AzureObjectId

EXEC CloseCYNEDEXKey
RETURN
GO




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
		E.ExcludeFromUsersWithoutManagerReport
	FROM
		ExchangeAccountsDecrypted AS E
	WHERE	
		E.AccountID = @Id;
	exec dbo.CloseCYNEDEXKey;
END
GO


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
	E.AutoRenewPassword,
	E.SavePasswordToVault,
	E.ExcludeFromUsersWithoutManagerReport
FROM
	ExchangeAccountsDecryptedFull AS E
WHERE
	(E.ItemID = @ItemID OR @ItemID=0) AND
	E.PrimaryEmailAddress = @PrimaryMail
RETURN

EXEC CloseCYNEDEXKey
GO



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
	E.AutoRenewPassword,
	E.SavePasswordToVault,
	E.ExcludeFromUsersWithoutManagerReport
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



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountsPaged')
DROP PROCEDURE [dbo].[GetExchangeAccountsPaged]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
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
	@OrganizationLocationId int
)
AS
EXEC OpenCYNEDEXKey

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID


IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

IF @AccountTypes IS NULL OR @AccountTypes LIKE '%[^0-9, ]%'
BEGIN
	RAISERROR('Invalid account types', 16, 1)
	RETURN
END

IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL AND @FilterColumn LIKE '%[^A-Za-z0-9_.]%'
BEGIN
	RAISERROR('Invalid filter column', 16, 1)
	RETURN
END


DECLARE @condition nvarchar(700)
SET @condition = '
EA.AccountType IN (' + @AccountTypes + ')
AND EA.ItemID = @ItemID
'


IF EXISTS (SELECT * FROM Users WHERE UserID=@ActorID AND IsPeer=1 AND ISNULL(PeerAllLocations, cast(1 as bit)) = 0)
	SET @condition = @condition + ' AND (ISNULL(EA.AccountType, -1) NOT IN (1, 7, 11, 3, 8) OR ISNULL(EA.OrganizationLocationId, -1) IN (SELECT LocationId FROM PeerUserLocations WHERE UserId='+ Cast(@ActorID as nvarchar(MAX))+')) ';

IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
AND @FilterValue <> '' AND @FilterValue IS NOT NULL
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
	
IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'EA.DisplayName ASC'

IF @SortColumn LIKE '%[^A-Za-z0-9_., ]%'
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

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
		EA.CrmUserId,
		EA.IsOCSUser,
		EA.IsLyncUser,
		EA.IsBlackBerryUser,
		EA.IsRDSUser,
		EA.IsPendingPassword,
		EA.OrganizationLocationName,
		EA.ExcludeFromMailchimpSync,
        EA.ScreenConnectAllowed,
        EA.DeviceProfileOverride,
		EA.AutoRenewPassword,
		EA.SavePasswordToVault,
		EA.ExcludeFromUsersWithoutManagerReport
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
GO");
        }

        /// <summary>
        /// Down is empty, so rolling this migration back leaves both columns, the recreated
        /// procedures and the altered views in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
