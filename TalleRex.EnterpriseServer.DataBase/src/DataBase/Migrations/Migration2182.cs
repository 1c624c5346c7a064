/*
 * Registers three EmailSecurity quotas, creates a table that records which Exchange accounts of a
 * service item have daily journal email enabled, adds procedures to set and read those flags, and
 * replaces dbo.CalculateQuotaUsage so that quota 804 is counted from that table. The work is one
 * T-SQL script that Up passes to Execute.Sql, split into batches by GO. The quota rows are written
 * first, then the table, then the write and read procedures, and last the usage function. Each
 * CREATE PROCEDURE and CREATE FUNCTION sits just after a GO because SQL Server requires it to be
 * the first statement in its batch.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{

    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records version 2182 once
    /// applied, so Up runs once per database. Within the script, each quota insert is skipped when
    /// a row with that QuotaName already exists. The table, procedures and function are dropped and
    /// recreated, so running the script again empties ExchangeAccountDailyJournalEmailEnabled.
    /// QuotaOrder is MAX plus 1 over names like 'EmailSecurity.%', computed at each insert. If the
    /// highest order is 7, the three new quotas get 8, 9 and 10. If no such quota exists, MAX is
    /// NULL and so is the order.
    /// </summary>
    [Migration(2182, "#544. Daily Journal Email. Add new quota")]
    public class Migration2182 : Migration // The name of the migration class
    {
        public override void Up()

        {
            // UpdateExchangeAccountDailyJournalEmailEnabled lowercases the address before
            // dbo.CYNEDEXHash. It matches the hash against either UserPrincipalNameHash or
            // PrimaryEmailAddressHash and takes the first AccountID found. If no account matches,
            // nothing changes. When @Enabled is 1, it inserts an (ItemID, AccountID) row only if
            // none exists, so repeated enables leave one row. Any other value deletes that row.
            // The Get procedure inner-joins ExchangeAccountsDecrypted, so it returns only rows
            // whose account appears there. Rows are deleted with their ExchangeAccounts row
            // through ON DELETE CASCADE. The ServiceItems key has no cascade, so an item that
            // still has rows cannot be deleted.
            Execute.Sql(@"DECLARE @QuotaName nvarchar(100)= 'EmailSecurity.DailyJournalEmails'
IF NOT EXISTS(SELECT TOP 1 1 FROM Quotas WHERE QuotaName=@QuotaName)
BEGIN
	DECLARE @QuotaId int = 804
	DECLARE @QuotaTypeId int = 2
	DECLARE @QuotaOrder int = (SELECT MAX(QuotaOrder)+1 FROM Quotas WHERE quotaName like 'EmailSecurity.%')
	DECLARE @GroupId int = (SELECT GroupId FROM ResourceGroups WHERE GroupName = 'EmailSecurity')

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
           ,'Daily Journal Emails'
           ,@QuotaTypeId
           ,0
           ,NULL
           ,NULL
           ,NULL)
END
GO

DECLARE @QuotaName2 nvarchar(100)= 'EmailSecurity.ForceEnableEmailSecurityOnCreation'
IF NOT EXISTS(SELECT TOP 1 1 FROM Quotas WHERE QuotaName=@QuotaName2)
BEGIN
	DECLARE @QuotaId2 int = 805
	DECLARE @QuotaTypeId2 int = 1
	DECLARE @QuotaOrder2 int = (SELECT MAX(QuotaOrder)+1 FROM Quotas WHERE quotaName like 'EmailSecurity.%')
	DECLARE @GroupId2 int = (SELECT GroupId FROM ResourceGroups WHERE GroupName = 'EmailSecurity')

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
           (@QuotaId2
           ,@GroupId2
           ,@QuotaOrder2
           ,@QuotaName2
           ,'Force Enable Email Security on Creation'
           ,@QuotaTypeId2
           ,0
           ,NULL
           ,NULL
           ,NULL)
END
GO


DECLARE @QuotaName3 nvarchar(100)= 'EmailSecurity.ForceEnableDailyEmailJournalOnCreation'
IF NOT EXISTS(SELECT TOP 1 1 FROM Quotas WHERE QuotaName=@QuotaName3)
BEGIN
	DECLARE @QuotaId3 int = 806
	DECLARE @QuotaTypeId3 int = 1
	DECLARE @QuotaOrder3 int = (SELECT MAX(QuotaOrder)+1 FROM Quotas WHERE quotaName like 'EmailSecurity.%')
	DECLARE @GroupId3 int = (SELECT GroupId FROM ResourceGroups WHERE GroupName = 'EmailSecurity')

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
           (@QuotaId3
           ,@GroupId3
           ,@QuotaOrder3
           ,@QuotaName3
           ,'Force Enable Daily Email Journal on Creation'
           ,@QuotaTypeId3
           ,0
           ,NULL
           ,NULL
           ,NULL)
END
GO


IF EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES
           WHERE TABLE_NAME = N'ExchangeAccountDailyJournalEmailEnabled')
BEGIN
	DROP TABLE ExchangeAccountDailyJournalEmailEnabled
END

/****** Object:  Table [dbo].[ExchangeAccountDailyJournalEmailEnabled]    Script Date: 1/19/2020 12:48:59 PM ******/
SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE TABLE [dbo].[ExchangeAccountDailyJournalEmailEnabled](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[ItemID] [int] NOT NULL,
	[AccountID] [int] NOT NULL,
 CONSTRAINT [PK_DailyJournalEmailAccount] PRIMARY KEY CLUSTERED 
(
	[Id] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]
GO

ALTER TABLE [dbo].[ExchangeAccountDailyJournalEmailEnabled]  WITH CHECK ADD  CONSTRAINT [FK_DailyJournalEmailAccount_ExchangeAccounts] FOREIGN KEY([AccountID])
REFERENCES [dbo].[ExchangeAccounts] ([AccountID])
ON DELETE CASCADE
GO

ALTER TABLE [dbo].[ExchangeAccountDailyJournalEmailEnabled] CHECK CONSTRAINT [FK_DailyJournalEmailAccount_ExchangeAccounts]
GO

ALTER TABLE [dbo].[ExchangeAccountDailyJournalEmailEnabled]  WITH CHECK ADD  CONSTRAINT [FK_DailyJournalEmailAccount_ServiceItems] FOREIGN KEY([ItemID])
REFERENCES [dbo].[ServiceItems] ([ItemID])
GO

ALTER TABLE [dbo].[ExchangeAccountDailyJournalEmailEnabled] CHECK CONSTRAINT [FK_DailyJournalEmailAccount_ServiceItems]
GO


IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'UpdateExchangeAccountDailyJournalEmailEnabled')
DROP PROCEDURE UpdateExchangeAccountDailyJournalEmailEnabled
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[UpdateExchangeAccountDailyJournalEmailEnabled]
(
	@ItemID int,
	@PrimaryEmailAddress nvarchar(300),
	@Enabled bit
)
AS
BEGIN
	SET NOCOUNT ON;

	EXEC OpenCYNEDEXKey

	DECLARE @hash varbinary(64)
	SET @hash = dbo.CYNEDEXHash(LOWER(@PrimaryEmailAddress))

	DECLARE @AccountID int = (SELECT TOP 1 AccountID FROM ExchangeAccountsDecrypted WHERE UserPrincipalNameHash = @hash OR PrimaryEmailAddressHash = @hash)

	IF(@AccountID is not null)
	BEGIN
		IF(@Enabled=1)
		BEGIN
			IF((SELECT TOP 1 1 FROM ExchangeAccountDailyJournalEmailEnabled WHERE ItemID = @ItemId AND AccountID = @AccountID) IS NULL)
			BEGIN

				INSERT INTO ExchangeAccountDailyJournalEmailEnabled(ItemID, AccountID)
				VALUES(@ItemID, @AccountID)
			END
		END
		ELSE
		BEGIN
			DELETE FROM  ExchangeAccountDailyJournalEmailEnabled
			WHERE ItemID = @ItemId AND AccountID = @AccountID
		END
	END

	EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'GetExchangeAccountDailyJournalEmailEnabled')
DROP PROCEDURE GetExchangeAccountDailyJournalEmailEnabled
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetExchangeAccountDailyJournalEmailEnabled]
(
	@ItemID int
)
AS
BEGIN
	SET NOCOUNT ON;

	EXEC OpenCYNEDEXKey

	SELECT d.*, a.PrimaryEmailAddress FROM ExchangeAccountDailyJournalEmailEnabled d
	INNER JOIN ExchangeAccountsDecrypted a ON d.AccountID = a.AccountID
	WHERE d.ItemID = @ItemID

	EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'FN' AND name = 'CalculateQuotaUsage')
DROP FUNCTION dbo.CalculateQuotaUsage
GO

CREATE FUNCTION [dbo].[CalculateQuotaUsage]
(
	@PackageID int,
	@QuotaID int
)
RETURNS int
AS
	BEGIN

		DECLARE @QuotaTypeID int
		DECLARE @QuotaName nvarchar(120)
		SELECT @QuotaTypeID = QuotaTypeID, @QuotaName = QuotaName FROM Quotas
		WHERE QuotaID = @QuotaID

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
							INNER JOIN ServiceItemProperties AS SIP2 ON 
								SIP2.ItemID = SI.ItemID AND SIP2.PropertyName = 'DynamicMemory.Enabled' AND SIP2.PropertyValue = 'True'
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
		ELSE IF @QuotaID = 319 
			SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts EA 
							INNER JOIN BlackBerryUsers bu ON EA.AccountID = bu.AccountID
							INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
							INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
							WHERE PT.ParentPackageID = @PackageID)
		ELSE IF @QuotaID = 320 
			SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts EA 
							INNER JOIN OCSUsers ocs ON EA.AccountID = ocs.AccountID
							INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
							INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
							WHERE PT.ParentPackageID = @PackageID)
		ELSE IF @QuotaID = 206 
			SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
				INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
				WHERE PT.ParentPackageID = @PackageID AND EA.AccountType IN (1,5,6,7))
		ELSE IF @QuotaID = 78 
			SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
				INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
				WHERE PT.ParentPackageID = @PackageID 
				AND EA.AccountType IN (1,5,6)
				AND EA.MailboxPlanId IS NOT NULL)
		ELSE IF @QuotaName = 'Exchange2013.SharedMailboxes'
			SET @Result = (SELECT COUNT(ea.AccountID) FROM ExchangeAccounts AS ea
				INNER JOIN ServiceItems  si ON ea.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache pt ON si.PackageID = pt.PackageID
				WHERE pt.ParentPackageID = @PackageID 
				AND ea.AccountType IN (10)
				AND ea.MailboxPlanId IS NOT NULL)
		ELSE IF @QuotaName = 'Exchange2013.ResourceMailboxes'
			SET @Result = (SELECT COUNT(ea.AccountID) FROM ExchangeAccounts AS ea
				INNER JOIN ServiceItems  si ON ea.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache pt ON si.PackageID = pt.PackageID
				WHERE pt.ParentPackageID = @PackageID 
				AND ea.AccountType IN (5,6)
				AND ea.MailboxPlanId IS NOT NULL)
		ELSE IF @QuotaName = 'HostedSolution.AdSyncUsers'
			SET @Result = (SELECT COUNT(ru.ID) FROM RemoteAdUsers AS ru
				INNER JOIN DeviceItemView di ON di.ID = ru.DeviceId
				INNER JOIN ServiceItems  si ON di.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache pt ON si.PackageID = pt.PackageID
				WHERE pt.ParentPackageID = @PackageID 
				AND isnull(ru.MappedAccountId, 0) > 0)
		ELSE IF @QuotaName = 'Exchange2013.SenderBasedRoutingDomains'
			SET @Result = (SELECT COUNT(s.ID) FROM SenderBasedRoutingDomains AS s
				INNER JOIN Domains d ON d.DomainId = s.DomainId
				INNER JOIN PackagesTreeCache pt ON pt.PackageID = d.PackageID
				WHERE pt.ParentPackageID = @PackageID)
		ELSE IF @QuotaID = 77 
			SET @Result = (SELECT SUM(B.MailboxSizeMB) FROM ExchangeAccounts AS EA 
			INNER JOIN ExchangeMailboxPlans AS B ON EA.MailboxPlanId = B.MailboxPlanId 
			INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
			INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
			WHERE PT.ParentPackageID = @PackageID AND EA.AccountType in (1, 5, 6, 10))
		ELSE IF @QuotaID = 370 
			SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
				INNER JOIN LyncUsers lu ON EA.AccountID = lu.AccountID
				INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
				WHERE PT.ParentPackageID = @PackageID)
		ELSE IF @QuotaID = 376 
			SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
				INNER JOIN LyncUsers lu ON EA.AccountID = lu.AccountID
				INNER JOIN LyncUserPlans lp ON lu.LyncUserPlanID = lp.LyncUserPlanID
				INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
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
				INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
				WHERE PT.ParentPackageID = @PackageID AND EA.AccountType IN (8,9))
		ELSE IF @QuotaID = 495 
			SET @Result = (SELECT COUNT(EA.AccountID) FROM ExchangeAccounts AS EA
				INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
				WHERE PT.ParentPackageID = @PackageID AND EA.AccountType = 11)
		ELSE IF @QuotaID = 450
			SET @Result = (SELECT COUNT(DISTINCT(RCU.[AccountID])) FROM [dbo].[RDSCollectionUsers] RCU
				INNER JOIN ExchangeAccounts EA ON EA.AccountID = RCU.AccountID
				INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
				WHERE PT.ParentPackageID = @PackageID)
		ELSE IF @QuotaID = 451
			SET @Result = (SELECT COUNT(RS.[ID]) FROM [dbo].[RDSServers] RS				
				INNER JOIN ServiceItems  si ON RS.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
				WHERE PT.ParentPackageID = @PackageID)
		ELSE IF @QuotaID = 491
			SET @Result = (SELECT COUNT(RC.[ID]) FROM [dbo].[RDSCollections] RC
				INNER JOIN ServiceItems  si ON RC.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
				WHERE PT.ParentPackageID = @PackageID)
		ELSE IF @QuotaID = 600 
			SET @Result = (SELECT COUNT(D.DomainID) FROM PackagesTreeCache AS PT
				INNER JOIN Domains AS D ON D.PackageID = PT.PackageID
				INNER JOIN ExchangeOrganizationDomains AS ED ON ED.DomainID = D.DomainID
				WHERE ED.MosDomainType > 0 AND PT.ParentPackageID = @PackageID)
		ELSE IF @QuotaID = 601 
			SET @Result = (SELECT COUNT(DISTINCT(EA.[AccountID])) 
				 FROM ExchangeAccounts AS EA 
				INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
				WHERE PT.ParentPackageID = @PackageID AND  EA.IsO365Account = 1 AND EA.AccountType NOT IN (8, 9, 11))
		ELSE IF @QuotaID = 670 
			SET @Result = (SELECT COUNT(DISTINCT(EA.[AccountID])) 
				 FROM ExchangeAccounts AS EA 
				INNER JOIN ServiceItems  si ON EA.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
				WHERE PT.ParentPackageID = @PackageID AND  EA.IsO365Account = 1 AND EA.AccountType IN (8, 9))
		ELSE IF @QuotaID = 100000 
			SET @Result = (SELECT COUNT(*) FROM ExchangeMailboxRules WHERE ItemID IS NOT NULL)
		ELSE IF @QuotaID = 102210 
			SET @Result = (SELECT COUNT(*) FROM DomainRegistrarDomains WHERE PackageId=@PackageID)
		ELSE IF @QuotaID = 102222 
			SET @Result = (SELECT COUNT(*) FROM BelnetiaSites AS WS
				INNER JOIN PackagesTreeCache PT ON WS.PackageID = PT.PackageID
				WHERE PT.ParentPackageID =@PackageID)
		ELSE IF @QuotaID = 102400
			SET @Result = (SELECT COUNT(*) FROM ExchangeDynamicDistributionGroup eddg				
				INNER JOIN ServiceItems  si ON eddg.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
				WHERE PT.ParentPackageID = @PackageID)
		ELSE IF @QuotaID = 102500
			SET @Result = (SELECT COUNT(*) FROM ExchangeTransportRule etr				
				INNER JOIN ServiceItems  si ON etr.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
				WHERE PT.ParentPackageID = @PackageID AND etr.IsO365 = 0)
		ELSE IF @QuotaID = 804
			SET @Result = (SELECT COUNT(*) FROM ExchangeAccountDailyJournalEmailEnabled eadjee				
				INNER JOIN ServiceItems  si ON eadjee.ItemID = si.ItemID
				INNER JOIN PackagesTreeCache PT ON si.PackageID = PT.PackageID
				WHERE PT.ParentPackageID = @PackageID)
		ELSE IF @QuotaID = 469 
			SET @Result = (SELECT COUNT(SSF.ID) FROM [StorageSpaceFolders] AS SSF
							INNER JOIN ServiceItems  SI ON SSF.ItemID = SI.ItemID
							INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
							WHERE PT.ParentPackageID = @PackageID AND SSF.FolderType = 0) 
		ELSE IF @QuotaID = 811 
			SET @Result = (SELECT SUM(SSF.FsrmQuotaSizeBytes / 1024 / 1024) FROM [StorageSpaceFolders] AS SSF
							INNER JOIN ServiceItems  SI ON SSF.ItemID = SI.ItemID
							INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
							WHERE PT.ParentPackageID = @PackageID AND SSF.FsrmQuotaSizeBytes > 0 AND SSF.FolderType =  0) 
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
				INNER JOIN ServiceItems  SI ON EA.ItemID = SI.ItemID
				INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
				WHERE UL.OfferId Like @OfferID + '%' AND (UL.IsExternal IS NULL OR UL.IsExternal = 0) AND PT.ParentPackageID = @PackageID)
			ELSE SET @Result = 0
		END
		ELSE IF @QuotaName like 'ServiceLevel.%' 
		BEGIN
			DECLARE @LevelID int

			SELECT @LevelID = LevelID FROM SupportServiceLevels
			WHERE LevelName = REPLACE(@QuotaName,'ServiceLevel.','')

			IF (@LevelID IS NOT NULL)
			SET @Result = (SELECT COUNT(EA.AccountID)
				FROM SupportServiceLevels AS Sl
				INNER JOIN ExchangeAccounts AS EA ON Sl.LevelID = EA.LevelID
				INNER JOIN ServiceItems  SI ON EA.ItemID = SI.ItemID
				LEFT JOIN [dbo].[ExchangeDeletedAccounts] AS EDA ON EDA.AccountID = EA.AccountID
				INNER JOIN PackagesTreeCache PT ON SI.PackageID = PT.PackageID
				WHERE EA.LevelID = @LevelID AND PT.ParentPackageID = @PackageID AND EDA.AccountID IS NULL)
			ELSE SET @Result = 0
		END
		ELSE
			SET @Result = (SELECT COUNT(SI.ItemID) FROM Quotas AS Q
			INNER JOIN ServiceItems AS SI ON SI.ItemTypeID = Q.ItemTypeID
			INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID AND PT.ParentPackageID = @PackageID
			WHERE Q.QuotaID = @QuotaID)

		RETURN isnull(@Result, 0)
	END
GO");
        }
        /// <summary>
        /// Down issues no statements, so migrating below version 2182 leaves the three quotas, the
        /// table, both procedures and the replaced CalculateQuotaUsage in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
