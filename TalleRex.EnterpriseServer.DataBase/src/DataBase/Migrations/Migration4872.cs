/*
 * Adds a nullable integer BoundPeerUserId column to ExchangeDeletedAccounts and redefines
 * AddOrganizationDeletedUser and GetOrganizationDeletedUser to write and return it. It follows the
 * same order as Migration4856: the column first and the procedures after, and on rollback the
 * procedures first and the column last. Each procedure body is a full replacement, so it repeats
 * every earlier column, including RDSCollectionIds from 4856. Leaving one out would stop that
 * value being saved or read.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	using FluentMigrator;

	/// <summary>
	/// Its version comes after 4856, whose procedure definitions it replaces, so the
	/// RDSCollectionIds column must already exist when this runs.
	/// </summary>
	[Migration(4872, "#15225: Capture bound-peer-user id when a user is deleted (Restore User epic #15211, C4)")]
	public class Migration4872 : Migration
	{
		public override void Up()
		{
			// The ADD COLUMN batch precedes the procedure batches because SQL Server validates the
			// column lists against the table when each procedure is altered. @BoundPeerUserId
			// defaults to null and is the last parameter, so callers that omit it still work and
			// store NULL. The insert still removes any earlier row for the account first, so rows
			// written through this procedure stay at one per AccountID.
			this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ExchangeDeletedAccounts' AND COLUMN_NAME = 'BoundPeerUserId')
BEGIN
	ALTER TABLE [dbo].[ExchangeDeletedAccounts] ADD [BoundPeerUserId] INT NULL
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
	@RDSCollectionIds VARCHAR(max) = null,
	@BoundPeerUserId int = null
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
	RDSCollectionIds,
	BoundPeerUserId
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
	@RDSCollectionIds,
	@BoundPeerUserId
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
	EDA.RDSCollectionIds,
	EDA.BoundPeerUserId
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
			// Puts both procedures back to the 4856 shape, which still includes RDSCollectionIds,
			// and then drops BoundPeerUserId only if it exists; values stored in that column are
			// lost. The procedures are reverted before the drop so that none of them references
			// the column afterwards.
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

IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ExchangeDeletedAccounts' AND COLUMN_NAME = 'BoundPeerUserId')
BEGIN
	ALTER TABLE [dbo].[ExchangeDeletedAccounts] DROP COLUMN [BoundPeerUserId]
END
");
		}
	}
}
