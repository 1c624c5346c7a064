/*
 * Adds a nullable RDSCollectionIds text column to ExchangeDeletedAccounts and redefines the two
 * procedures that write and read a deleted-account row, so the new value is stored and returned.
 * Up adds the column first and then alters AddOrganizationDeletedUser and
 * GetOrganizationDeletedUser. Down restores both procedures to their earlier parameter and column
 * lists and only then drops the column. Each step is either guarded or a full ALTER, so running
 * either direction on a database already in that state leaves it unchanged.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	using FluentMigrator;

	/// <summary>
	/// FluentMigrator applies migrations in ascending version order, so this runs before 4857, and
	/// the procedure bodies it writes are later replaced whole by 4872.
	/// </summary>
	[Migration(4856, "#15318: Capture RDS collection membership when a user is deleted (Restore User epic #15211, enabler C7)")]
	public class Migration4856 : Migration
	{
		public override void Up()
		{
			// The column batch must come before the ALTER PROCEDURE batches, because SQL Server
			// checks the insert and select column lists against the existing table when the
			// procedure is altered. GO splits the script into batches, which also puts each ALTER
			// PROCEDURE at the start of its own batch, as SQL Server requires. The new parameter
			// defaults to null, so callers that do not pass it keep working and store NULL. The
			// procedure deletes any earlier row for the account before inserting, so repeated
			// deletes of one account leave only the latest row; @ID returns SCOPE_IDENTITY() of
			// that insert.
			this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ExchangeDeletedAccounts' AND COLUMN_NAME = 'RDSCollectionIds')
BEGIN
	ALTER TABLE [dbo].[ExchangeDeletedAccounts] ADD [RDSCollectionIds] VARCHAR(max) NULL
END
GO

ALTER PROCEDURE [dbo].[AddOrganizationDeletedUser]
(
	@ID int OUTPUT,
	@AccountID int,
	@OriginAT int,
	@DeletedOn datetime,
	@DeletedBy int,
	@IsAzureADUser bit,
	@KindOfLicenses VARCHAR(max),
	@LicenseId int,
	@ServiceLevelId int,
	@EmailAliases VARCHAR(max),
	@EnableEmailSecurity bit,
	@EnableEmailProtectionReport bit,
	@EmailSignatureId int,
	@GroupsAndDistributionLists VARCHAR(max),
	@AccessToRDS VARCHAR(max),
	@AccessToCloudFolder VARCHAR(max),
	@HavePersonalFolderWithInformation bit,
	@IsOneDriveExists bit = 0,
	@OneDriveRetentionDays int = null,
	@OneDriveNewOwner VARCHAR(max) = null,
	@RDSCollectionIds VARCHAR(max) = null
)
AS

DELETE FROM ExchangeDeletedAccounts
WHERE AccountID = @AccountID

INSERT INTO ExchangeDeletedAccounts
(
	AccountID,
	OriginAT,
	DeletedOn,
	DeletedBy,
	IsAzureADUser,
	KindOfLicenses,
	LicenseId,
	ServiceLevelId,
	EmailAliases,
	EnableEmailSecurity,
	EnableEmailProtectionReport,
	EmailSignatureId,
	GroupsAndDistributionLists,
	AccessToRDS,
	AccessToCloudFolder,
	HavePersonalFolderWithInformation,
	IsOneDriveExists,
	OneDriveRetentionDays,
	OneDriveNewOwner,
	RDSCollectionIds
)
VALUES
(
	@AccountID,
	@OriginAT,
	@DeletedOn,
	@DeletedBy,
	@IsAzureADUser,
	@KindOfLicenses,
	@LicenseId,
	@ServiceLevelId,
	@EmailAliases,
	@EnableEmailSecurity,
	@EnableEmailProtectionReport,
	@EmailSignatureId,
	@GroupsAndDistributionLists,
	@AccessToRDS,
	@AccessToCloudFolder,
	@HavePersonalFolderWithInformation,
	@IsOneDriveExists,
	@OneDriveRetentionDays,
	@OneDriveNewOwner,
	@RDSCollectionIds
)

SET @ID = SCOPE_IDENTITY()
RETURN
GO

ALTER PROCEDURE [dbo].[GetOrganizationDeletedUser]
(
	@AccountID int
)
AS
SELECT
	EDA.AccountID,
	EDA.OriginAT,
	EDA.DeletedOn,
	EDA.DeletedBy,
	EDA.IsAzureADUser,
	EDA.KindOfLicenses,
	EDA.LicenseId,
	EDA.ServiceLevelId,
	EDA.EmailAliases,
	EDA.EnableEmailSecurity,
	EDA.EnableEmailProtectionReport,
	EDA.EmailSignatureId,
	EDA.GroupsAndDistributionLists,
	EDA.AccessToRDS,
	EDA.AccessToCloudFolder,
	EDA.HavePersonalFolderWithInformation,
	EDA.IsOneDriveExists,
	EDA.OneDriveRetentionDays,
	EDA.OneDriveNewOwner,
	EDA.RDSCollectionIds
FROM
	ExchangeDeletedAccounts AS EDA
WHERE
	EDA.AccountID = @AccountID
RETURN
GO
");
		}

		public override void Down()
		{
			// This undoes Up in the opposite order. The procedures are redefined without
			// RDSCollectionIds first, so no procedure names the column when it is dropped. The
			// drop is guarded, so rolling back a database without the column does nothing. Any
			// values held in the column are lost.
			this.Execute.Sql(@"
ALTER PROCEDURE [dbo].[AddOrganizationDeletedUser]
(
	@ID int OUTPUT,
	@AccountID int,
	@OriginAT int,
	@DeletedOn datetime,
	@DeletedBy int,
	@IsAzureADUser bit,
	@KindOfLicenses VARCHAR(max),
	@LicenseId int,
	@ServiceLevelId int,
	@EmailAliases VARCHAR(max),
	@EnableEmailSecurity bit,
	@EnableEmailProtectionReport bit,
	@EmailSignatureId int,
	@GroupsAndDistributionLists VARCHAR(max),
	@AccessToRDS VARCHAR(max),
	@AccessToCloudFolder VARCHAR(max),
	@HavePersonalFolderWithInformation bit,
	@IsOneDriveExists bit = 0,
	@OneDriveRetentionDays int = null,
	@OneDriveNewOwner VARCHAR(max) = null
)
AS

DELETE FROM ExchangeDeletedAccounts
WHERE AccountID = @AccountID

INSERT INTO ExchangeDeletedAccounts
(
	AccountID,
	OriginAT,
	DeletedOn,
	DeletedBy,
	IsAzureADUser,
	KindOfLicenses,
	LicenseId,
	ServiceLevelId,
	EmailAliases,
	EnableEmailSecurity,
	EnableEmailProtectionReport,
	EmailSignatureId,
	GroupsAndDistributionLists,
	AccessToRDS,
	AccessToCloudFolder,
	HavePersonalFolderWithInformation,
	IsOneDriveExists,
	OneDriveRetentionDays,
	OneDriveNewOwner
)
VALUES
(
	@AccountID,
	@OriginAT,
	@DeletedOn,
	@DeletedBy,
	@IsAzureADUser,
	@KindOfLicenses,
	@LicenseId,
	@ServiceLevelId,
	@EmailAliases,
	@EnableEmailSecurity,
	@EnableEmailProtectionReport,
	@EmailSignatureId,
	@GroupsAndDistributionLists,
	@AccessToRDS,
	@AccessToCloudFolder,
	@HavePersonalFolderWithInformation,
	@IsOneDriveExists,
	@OneDriveRetentionDays,
	@OneDriveNewOwner
)

SET @ID = SCOPE_IDENTITY()
RETURN
GO

ALTER PROCEDURE [dbo].[GetOrganizationDeletedUser]
(
	@AccountID int
)
AS
SELECT
	EDA.AccountID,
	EDA.OriginAT,
	EDA.DeletedOn,
	EDA.DeletedBy,
	EDA.IsAzureADUser,
	EDA.KindOfLicenses,
	EDA.LicenseId,
	EDA.ServiceLevelId,
	EDA.EmailAliases,
	EDA.EnableEmailSecurity,
	EDA.EnableEmailProtectionReport,
	EDA.EmailSignatureId,
	EDA.GroupsAndDistributionLists,
	EDA.AccessToRDS,
	EDA.AccessToCloudFolder,
	EDA.HavePersonalFolderWithInformation,
	EDA.IsOneDriveExists,
	EDA.OneDriveRetentionDays,
	EDA.OneDriveNewOwner
FROM
	ExchangeDeletedAccounts AS EDA
WHERE
	EDA.AccountID = @AccountID
RETURN
GO

IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ExchangeDeletedAccounts' AND COLUMN_NAME = 'RDSCollectionIds')
BEGIN
	ALTER TABLE [dbo].[ExchangeDeletedAccounts] DROP COLUMN [RDSCollectionIds]
END
");
		}
	}
}
