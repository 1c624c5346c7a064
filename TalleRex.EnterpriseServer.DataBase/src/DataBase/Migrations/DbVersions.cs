/*
 * Schema changes are applied in version order: each class is one numbered migration whose Up sends
 * T-SQL batches to SQL Server through Execute.Sql, split at each GO. Some steps redefine stored
 * procedures with CREATE OR ALTER or ALTER. Those procedures check CheckActorPackageRights for the
 * package first, then limit rows to that package through ServiceItems, and call NewFieldEncrypt or
 * NewFieldDecrypt between EXEC OpenCYNEDEXKey and EXEC CloseCYNEDEXKey. Other steps add columns,
 * seed UserSettings for UserID 1, or delete rows, and many of them first test for existence so a
 * rerun changes nothing. Down throws NotImplementedException in every class except the two with an
 * empty Down.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	 public partial class Migration4969 : Migration
	 {
		  /// <summary>
		  /// Rolling back through this version throws, so a downward migration run stops before
		  /// undoing it.
		  /// </summary>
		  public override void Down()
		  {
				throw new NotImplementedException();
		  }
	 }

	 [Migration(4970L, "Epic 16970 leftovers: SSL certificate procedures are bound to the package of the site")]
	 public class Migration4970 : Migration
	 {
		  public override void Up()
		  {
				// Each GO ends a batch, so every CREATE OR ALTER PROCEDURE starts its own batch as
				// SQL Server requires. The SET options in effect here are stored with each
				// procedure.
				Execute.Sql(@"SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE OR ALTER PROCEDURE [dbo].[DeleteCertificate]
(
	@ActorID int,
	@PackageID int,
	@id int
)
AS
-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END
-- Epic 16970: only a certificate of a site of the package
DELETE c
FROM [dbo].[SSLCertificates] AS c
INNER JOIN [dbo].[ServiceItems] AS si ON c.[SiteID] = si.[ItemID]
WHERE c.[ID] = @id AND si.[PackageID] = @PackageID
RETURN
GO

CREATE OR ALTER PROCEDURE [dbo].[CompleteSSLRequest]
(
	@ActorID int,
	@PackageID int,
	@ID int,
	@Certificate ntext,
	@SerialNumber nvarchar(250),
	@Hash ntext,
	@DistinguishedName nvarchar(500),
	@ValidFrom datetime,
	@ExpiryDate datetime
)
AS
EXEC OpenCYNEDEXKey
-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END
-- Epic 16970: only a certificate of a site of the package
UPDATE c
SET
	[Certificate] = dbo.NewFieldEncrypt(@Certificate),
	[Installed] = 1,
	[SerialNumber] = dbo.NewFieldEncrypt(@SerialNumber),
	[DistinguishedName] = @DistinguishedName,
	[Hash] = dbo.NewFieldEncrypt(@Hash),
	[ValidFrom] = @ValidFrom,
	[ExpiryDate] = @ExpiryDate
FROM [dbo].[SSLCertificates] AS c
INNER JOIN [dbo].[ServiceItems] AS si ON c.[SiteID] = si.[ItemID]
WHERE c.[ID] = @ID AND si.[PackageID] = @PackageID;
EXEC CloseCYNEDEXKey
GO

CREATE OR ALTER PROCEDURE [dbo].[AddSSLRequest]
(
	@SSLID int OUTPUT,
	@ActorID int,
	@PackageID int,
	@UserID int,
	@WebSiteID int,
	@FriendlyName nvarchar(255),
	@HostName nvarchar(255),
	@CSR ntext,
	@CSRLength int,
	@DistinguishedName nvarchar(500),
	@IsRenewal bit = 0,
	@PreviousId int = NULL
)
AS
EXEC OpenCYNEDEXKey
-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END
-- Epic 16970: the site is one of the package
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceItems] WHERE [ItemID] = @WebSiteID AND [PackageID] = @PackageID)
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END
-- insert record
INSERT INTO [dbo].[SSLCertificates]
	([UserID], [SiteID], [FriendlyName], [Hostname], [DistinguishedName], [CSR], [CSRLength], [IsRenewal], [PreviousId])
VALUES
	(@UserID, @WebSiteID, @FriendlyName, @HostName, @DistinguishedName, dbo.NewFieldEncrypt(@CSR), @CSRLength, @IsRenewal, @PreviousId)
SET @SSLID = SCOPE_IDENTITY()
EXEC CloseCYNEDEXKey
RETURN
GO

CREATE OR ALTER PROCEDURE [dbo].[GetCertificatesForSite]
(
	@ActorID int,
	@PackageID int,
	@WebSiteID int
)
AS
EXEC OpenCYNEDEXKey
-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END
-- Epic 16970: only the certificates of a site of the package
SELECT
	[ID], [UserID], [SiteID], [FriendlyName], [Hostname], [DistinguishedName],
	[CSR] = dbo.NewFieldDecrypt(CSR), [CSRLength], [Certificate] = dbo.NewFieldDecrypt(Certificate), [Hash] = dbo.NewFieldDecrypt(Hash),
	[Installed], [IsRenewal], [ValidFrom], [ExpiryDate], [SerialNumber] = dbo.NewFieldDecrypt(SerialNumber),
	[PreviousId], [IsLetsEncryptCertificate], [SAN] = dbo.NewFieldDecrypt(SAN)
FROM
	[dbo].[SSLCertificates] AS c
WHERE
	c.[SiteID] = @WebSiteID
	AND EXISTS (SELECT 1 FROM [dbo].[ServiceItems] AS si WHERE si.[ItemID] = c.[SiteID] AND si.[PackageID] = @PackageID)
EXEC CloseCYNEDEXKey
RETURN
GO

CREATE OR ALTER PROCEDURE [dbo].[GetPendingSSLForWebsite]
(
	@ActorID int,
	@PackageID int,
	@WebSiteID int,
	@Recursive bit = 1
)
AS
EXEC OpenCYNEDEXKey
-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END
-- Epic 16970: the pending requests of the site (the condition used to be ""@WebSiteID = 2"", the requests of every tenant for site 2)
SELECT
	[ID], [UserID], [SiteID], [Hostname], [CSR] = dbo.NewFieldDecrypt(CSR), [Certificate] = dbo.NewFieldDecrypt(Certificate), [Hash] = dbo.NewFieldDecrypt(Hash), [Installed]
FROM
	[dbo].[SSLCertificates] AS c
WHERE
	c.[SiteID] = @WebSiteID AND c.[Installed] = 0 AND c.[IsRenewal] = 0
	AND EXISTS (SELECT 1 FROM [dbo].[ServiceItems] AS si WHERE si.[ItemID] = c.[SiteID] AND si.[PackageID] = @PackageID)
EXEC CloseCYNEDEXKey
RETURN
GO
");
		  }

		  public override void Down()
		  {
				// Rollback of this migration is not supported; Down throws.
				throw new NotImplementedException();
		  }
	 }

	 /// <summary>
	 /// Redefines the procedure so the rows it returns can be limited to packages the actor has
	 /// rights on. The optional third parameter keeps existing two-argument callers working with no
	 /// filter.
	 /// </summary>
	 [Migration(4971L, "Epic 16970 group 3: GetExchangeAccountByMailboxPlanId filters by the actor")]
	 public class Migration4971 : Migration
	 {
		  public override void Up()
		  {
				// A NULL @ActorID skips the rights filter entirely. A negative @MailboxPlanID
				// returns the item's accounts that have no plan. Otherwise it matches the plan,
				// and @ItemID = 0 means any item.
				Execute.Sql(@"
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE OR ALTER PROCEDURE [dbo].[GetExchangeAccountByMailboxPlanId]
(
	@ItemID int,
	@MailboxPlanID int,
	@ActorID int = NULL
)
AS
BEGIN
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
		P.MailboxPlan,
		E.SubscriberNumber,
		E.UserPrincipalName,
		E.ArchivingMailboxPlanID,
		AP.MailboxPlan AS 'ArchivingMailboxPlan',
		E.EnableArchiving
	FROM
		ExchangeAccountsDecrypted AS E
	LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
	LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
	LEFT OUTER JOIN ServiceItems AS SI ON SI.ItemID = E.ItemID
	WHERE
		E.AccountType IN (1,5,6,10) AND
		(
			(@MailboxPlanID < 0 AND E.ItemID = @ItemID AND E.MailboxPlanId IS NULL)
			OR (@MailboxPlanID >= 0 AND E.MailboxPlanId = @MailboxPlanID AND (@ItemID = 0 OR E.ItemID = @ItemID))
		) AND
		(@ActorID IS NULL OR dbo.CheckActorPackageRights(@ActorID, SI.PackageID) = 1)

	EXEC CloseCYNEDEXKey
END
GO
");
		  }

		  /// <summary>
		  /// Throws, so the procedure definition set by Up is never reverted by a rollback.
		  /// </summary>
		  public override void Down()
		  {
				throw new NotImplementedException();
		  }
	 }

	[Migration(4972L, "#12557: Device Connection Alerts - reset saved bodies holding the specification pseudo-text")]
	public class Migration4972 : Migration
	{
		/// <summary>
		/// Only the HtmlBody and TextBody values of the one settings name are removed, and only
		/// when they contain the pattern. A rerun finds no matching rows and deletes nothing more.
		/// </summary>
		public override void Up()
		{
			// [_] matches a literal underscore. A bare _ would match any single character and
			// delete more rows.
			Execute.Sql(@"
DELETE FROM [dbo].[UserSettings]
WHERE [SettingsName] = N'DeviceConnectionAlertsDefaultTemplate'
  AND [PropertyName] IN (N'HtmlBody', N'TextBody')
  AND CAST([PropertyValue] AS NVARCHAR(MAX)) LIKE N'%[_]device[_]goes[_]offline%';
GO");
		}

		/// <summary>
		/// Deleted bodies are not restored on rollback.
		/// </summary>
		public override void Down() { }
	}

	[Migration(4973L, "Epic 17250: seed the Domain Policy external DNS resolver defaults; retire the Domain Lookup task DNS_SERVERS and SERVER_NAME parameters")]
	 public class Migration4973 : Migration
	 {
		  /// <summary>
		  /// Seeds four DomainPolicy values as strings for UserID 1: resolvers separated by
		  /// semicolons, a timeout of 3000, 1 retry and 30 days. The same batch then removes
		  /// DNS_SERVERS and SERVER_NAME from the domain lookup task in two steps. First it deletes
		  /// the values stored on each schedule whose TaskID is that task, found by joining
		  /// ScheduleParameters to Schedule on ScheduleID. Then it deletes the task's parameter
		  /// definitions. Both deletes remove nothing on a rerun.
		  /// </summary>
		  public override void Up()
		  {
				// Each insert is guarded, so a rerun or a value already set for UserID 1 is kept,
				// not overwritten.
				Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DomainPolicy' AND [PropertyName] = N'ExternalDnsResolvers')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
	VALUES (1, N'DomainPolicy', N'ExternalDnsResolvers', N'8.8.8.8;8.8.4.4;1.1.1.1')
END
GO
IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DomainPolicy' AND [PropertyName] = N'ExternalDnsTimeoutMs')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
	VALUES (1, N'DomainPolicy', N'ExternalDnsTimeoutMs', N'3000')
END
GO
IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DomainPolicy' AND [PropertyName] = N'ExternalDnsRetries')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
	VALUES (1, N'DomainPolicy', N'ExternalDnsRetries', N'1')
END
GO
IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DomainPolicy' AND [PropertyName] = N'NewlyRegisteredDomainDays')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
	VALUES (1, N'DomainPolicy', N'NewlyRegisteredDomainDays', N'30')
END
GO
DELETE SP
FROM [dbo].[ScheduleParameters] AS SP
INNER JOIN [dbo].[Schedule] AS S ON S.[ScheduleID] = SP.[ScheduleID]
WHERE S.[TaskID] = N'SCHEDULE_TASK_DOMAIN_LOOKUP'
  AND SP.[ParameterID] IN (N'DNS_SERVERS', N'SERVER_NAME');
GO
DELETE FROM [dbo].[ScheduleTaskParameters]
WHERE [TaskID] = N'SCHEDULE_TASK_DOMAIN_LOOKUP'
  AND [ParameterID] IN (N'DNS_SERVERS', N'SERVER_NAME');
GO
");
		  }

		  public override void Down()
		  {
				throw new NotImplementedException();
		  }
	 }

	 /// <summary>
	 /// Adds a nullable integer column to AlertsTemplates. The rows that already exist are not
	 /// assigned a value.
	 /// </summary>
	 [Migration(4974L, "#15117: Add AlertsTemplates.ImportedFromItemId (organization an imported alert rule belongs to)")]
	 public class Migration4974 : Migration
	 {
		  public override void Up()
		  {
				// The column is nullable, so existing templates get NULL and the rerun guard makes
				// this idempotent.
				Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'AlertsTemplates') AND name = 'ImportedFromItemId')
BEGIN
    ALTER TABLE [dbo].[AlertsTemplates] ADD ImportedFromItemId INT NULL;
END
GO
");
		  }

		  public override void Down()
		  {
				throw new NotImplementedException();
		  }
	 }

	 [Migration(4975L, "#15468 Add DeviceAutoDeepDiveState.PendingFromBand and seed the platform concurrent cap")]
	 public class Migration4975 : Migration
	 {
		  /// <summary>
		  /// The two Execute.Sql calls are independent. The setting is seeded even when the table
		  /// is missing and the column step is skipped.
		  /// </summary>
		  public override void Up()
		  {
				 // The column is added only when the table exists and the column does not. A
				 // missing table skips this step without error.
				 Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[DeviceAutoDeepDiveState]') AND type = N'U')
   AND COL_LENGTH(N'dbo.DeviceAutoDeepDiveState', N'PendingFromBand') IS NULL
BEGIN
    ALTER TABLE [dbo].[DeviceAutoDeepDiveState] ADD [PendingFromBand] TINYINT NULL
END
GO
");

				 // The variable is declared inside this batch because variables do not survive a
				 // GO. An existing MaxConcurrentPlatform value is kept.
				 Execute.Sql(@"
DECLARE @settings NVARCHAR(64) = N'SettingsDeviceAutoDeepDivePolicy';

IF NOT EXISTS (SELECT * FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = @settings AND PropertyName = N'MaxConcurrentPlatform')
BEGIN
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue)
    VALUES (1, @settings, N'MaxConcurrentPlatform', N'25')
END
GO
");
		  }

		  public override void Down()
		  {
				throw new NotImplementedException();
		  }
	 }
	 
    [Migration(4976L, "#16302 Add DeviceDiagnosticAnalyses.FindingsJson")]
    public class Migration4976 : Migration
    {
	    /// <summary>
	    /// The column is NVARCHAR(MAX) and nullable, so no default value is written to existing
	    /// rows.
	    /// </summary>
	    public override void Up()
	    {
		    // Added only when missing; existing analyses get NULL.
		    Execute.Sql(@"
IF COL_LENGTH('dbo.DeviceDiagnosticAnalyses', 'FindingsJson') IS NULL
BEGIN
    ALTER TABLE [dbo].[DeviceDiagnosticAnalyses] ADD [FindingsJson] NVARCHAR(MAX) NULL
END
GO
");
	    }

	    public override void Down()
	    {
		    throw new NotImplementedException();
	    }
    }
    
    [Migration(4977L, "#15636 Return RetentionPolicy from GetExchangeMailboxesStatistics")]
    public class Migration4977 : Migration
    {
      public override void Up()
      {
        // ALTER, not CREATE OR ALTER, so this fails if the procedure does not exist yet.
        Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetExchangeMailboxesStatistics]
(
	@ItemId int
)
AS
BEGIN
	SET NOCOUNT ON;

	EXEC OpenCYNEDEXKey
	
	SELECT
	   ea.AccountID
	  ,ea.DisplayName as [MailboxName]	
	  ,ea.UserPrincipalName
      ,emt.[ExchangeAccountId]
      ,emt.[ItemsCount]
      ,emt.[TotalSizeInBytes]
      ,emt.[LastLogoffTime]
      ,emt.[LastLogonTime]
      ,emt.[LitigationHoldEnabled]
      ,emt.[LitigationSizeInBytes]
      ,emt.[ArchiveDatabase]
      ,emt.[ArchiveSizeInBytes]
	  ,emt.[LimitSizeInBytes]
	  ,emt.[WhenCreated]
	  ,emt.[TypeDetails]
	  ,emt.[RetentionPolicy]
	  ,(CASE 
			WHEN emt.IsO365Account IS NULL THEN ea.IsO365Account
			ELSE emt.IsO365Account
		END) AS IsO365Account
	FROM [dbo].[ExchangeMailboxesStatistics] emt
	INNER JOIN ExchangeAccountsDecrypted ea ON emt.[ExchangeAccountId] = ea.AccountID
	WHERE ea.ItemID = @ItemId

	EXEC CloseCYNEDEXKey
END
GO
");
      }

      /// <summary>
      /// Rollback leaves the procedure returning RetentionPolicy.
      /// </summary>
      public override void Down()
      {
      }
    }

	/// <summary>
	/// Makes the email security configuration rows follow their domain: deleting a Domains row
	/// deletes the rows whose DomainId points to it.
	/// </summary>
	[Migration(4978L, "#13491 Cascade email security ticket rows on domain delete")]
	public class Migration4978 : Migration
	{
		/// <summary>
		/// Tracing the cases: if the key exists without cascade, it is dropped and re-added. If it
		/// is missing and the table exists, it is added. If it already cascades, neither batch
		/// changes anything. WITH CHECK validates the rows already present, so the add fails if any
		/// DomainId has no matching DomainID in Domains.
		/// </summary>
		public override void Up()
		{
			// delete_referential_action 1 is CASCADE in sys.foreign_keys. The key is dropped only
			// when it does not cascade, then re-added with ON DELETE CASCADE. On a rerun the
			// cascading key is left alone.
			Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.foreign_keys
           WHERE name = N'FK_CW_DomainEmailSecurity_Domains'
             AND parent_object_id = OBJECT_ID(N'dbo.ConnectWiseDomainEmailSecurityConfiguration')
             AND delete_referential_action <> 1)
BEGIN
    ALTER TABLE [dbo].[ConnectWiseDomainEmailSecurityConfiguration] DROP CONSTRAINT [FK_CW_DomainEmailSecurity_Domains]
END
GO

IF OBJECT_ID(N'dbo.ConnectWiseDomainEmailSecurityConfiguration', N'U') IS NOT NULL
   AND NOT EXISTS (SELECT 1 FROM sys.foreign_keys
                   WHERE name = N'FK_CW_DomainEmailSecurity_Domains'
                     AND parent_object_id = OBJECT_ID(N'dbo.ConnectWiseDomainEmailSecurityConfiguration'))
BEGIN
    ALTER TABLE [dbo].[ConnectWiseDomainEmailSecurityConfiguration] WITH CHECK
        ADD CONSTRAINT [FK_CW_DomainEmailSecurity_Domains] FOREIGN KEY ([DomainId])
        REFERENCES [dbo].[Domains] ([DomainID])
        ON DELETE CASCADE
END
GO
");
		}

		public override void Down()
		{
			throw new NotImplementedException();
		}
	}

	[Migration(4979L, "#17301 Unprotected Domains Report Test Mode parameter")]
	public class Migration4979 : Migration
	{
		/// <summary>
		/// The parameter is declared with DataTypeID Boolean, a text default of 'false' and
		/// ParameterOrder 8.
		/// </summary>
		public override void Up()
		{
			// ParameterOrder places the parameter in the task's list. The guard keeps a rerun from
			// inserting it twice.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT' AND ParameterID = 'TEST_MODE')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_UNPROTECTED_DOMAINS_REPORT', 'TEST_MODE', 'Boolean', 'false', 8)
END
GO
");
		}

		public override void Down()
		{
			// Throws, so a rollback does not remove the TEST_MODE parameter.
			throw new NotImplementedException();
		}
	}
}
