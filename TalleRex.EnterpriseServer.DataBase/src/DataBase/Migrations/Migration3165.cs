using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 3165 orders this change after 3164, so it runs once the PAM user link table exists.
    /// </summary>
    [Migration(3165, "#3758. Deleted User - Need to collect all info that User had attached and keep record in deleted user.")]
    public class Migration3165 : Migration
    {
        public override void Up()
        {
            // The new columns are nullable, so rows already in the table stay valid and read as
            // NULL for each of them. The GO after ALTER TABLE ends that batch before the
            // procedures that name the new columns are created. @ID comes from SCOPE_IDENTITY()
            // after the insert, so it reflects this procedure's own insert and not rows added by
            // triggers.
            Execute.Sql(@"
  ALTER TABLE dbo.ExchangeDeletedAccounts ADD IsAzureADUser BIT NULL, KindOfLicenses VARCHAR(max) NULL, LicenseId INT NULL, ServiceLevelId INT NULL, 
  EmailAliases VARCHAR(max) NULL, EnableEmailSecurity BIT NULL, EnableEmailProtectionReport BIT NULL, EmailSignatureId INT NULL, 
  GroupsAndDistributionLists VARCHAR(max) NULL, AccessToRDS BIT NULL, AccessToCloudFolder VARCHAR(max) NULL, HavePersonalFolderWithInformation BIT NULL;
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type_desc = N'SQL_STORED_PROCEDURE' AND name = N'GetOrganizationDeletedUser')
DROP PROCEDURE GetOrganizationDeletedUser
GO
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetOrganizationDeletedUser]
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
	EDA.HavePersonalFolderWithInformation
FROM
	ExchangeDeletedAccounts AS EDA
WHERE
	EDA.AccountID = @AccountID
RETURN
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type_desc = N'SQL_STORED_PROCEDURE' AND name = N'AddOrganizationDeletedUser')
DROP PROCEDURE AddOrganizationDeletedUser
GO
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[AddOrganizationDeletedUser] 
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
	@HavePersonalFolderWithInformation bit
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
	HavePersonalFolderWithInformation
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
	@HavePersonalFolderWithInformation
)

SET @ID = SCOPE_IDENTITY()

RETURN
GO
");
        }
        public override void Down()
        {
        }
    }
}
