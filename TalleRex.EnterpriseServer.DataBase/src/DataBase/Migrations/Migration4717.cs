/*
 * Creates three SQL Server tables for enrollment status page profiles when version 4717 is
 * applied, and removes them on rollback. Profile rows hold the settings. Organization-profile rows
 * point to a profile and carry a GraphId. Assignment rows point to an organization-profile row and
 * carry a group id. Up creates the tables in that order so each foreign key finds its target, and
 * Down drops them in reverse.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The version number sets this migration's place in the runner's order, and the runner records
    /// it once applied; the text is only a description.
    /// </summary>
    [Migration(4717, "[Intune] Add Enrollment Status Page (ESP) profiles")]
    public class Migration4717 : Migration
    {
        /// <summary>
        /// Each table is created only if no table of that name is listed in sys.tables. A rerun
        /// therefore leaves an existing table untouched, even if its columns differ from these.
        /// Both foreign keys cascade, so deleting a profile also deletes its organization-profile
        /// rows and, through them, their assignment rows.
        /// </summary>
        public override void Up()
        {
            // Table: IntuneEspProfile
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'IntuneEspProfile')
BEGIN
    CREATE TABLE [dbo].[IntuneEspProfile](
        [Id] INT IDENTITY(1,1) NOT NULL,
        [OrgItemId] INT NULL,
        [DisplayName] NVARCHAR(255) NOT NULL,
        [Description] NVARCHAR(1000) NULL,
        [ShowInstallationProgress] BIT NOT NULL DEFAULT 0,
        [BlockDeviceSetupRetryByUser] BIT NOT NULL DEFAULT 0,
        [AllowDeviceResetOnInstallFailure] BIT NOT NULL DEFAULT 0,
        [AllowLogCollectionOnInstallFailure] BIT NOT NULL DEFAULT 0,
        [CustomErrorMessage] NVARCHAR(MAX) NULL,
        [InstallProgressTimeoutInMinutes] INT NOT NULL DEFAULT 60,
        [AllowDeviceUseOnInstallFailure] BIT NOT NULL DEFAULT 0,
        [SelectedMobileAppIds] NVARCHAR(MAX) NULL,
        [AllowNonBlockingAppInstallation] BIT NOT NULL DEFAULT 0,
        [InstallQualityUpdates] BIT NOT NULL DEFAULT 0,
        [TrackInstallProgressForAutopilotOnly] BIT NOT NULL DEFAULT 0,
        [DisableUserStatusTrackingAfterFirstUser] BIT NOT NULL DEFAULT 0,
        [IsDefault] BIT NOT NULL DEFAULT 0,
        [CreatedBy] NVARCHAR(255) NULL,
        [CreatedDate] DATETIME NOT NULL DEFAULT GETUTCDATE(),
        [ModifiedDate] DATETIME NULL
        CONSTRAINT [PK_IntuneEspProfile] PRIMARY KEY CLUSTERED ([Id] ASC)
    )
END
GO
");

            // Table: IntuneEspOrganizationProfile
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'IntuneEspOrganizationProfile')
BEGIN
    CREATE TABLE [dbo].[IntuneEspOrganizationProfile](
        [Id] INT IDENTITY(1,1) NOT NULL,
        [EspProfileId] INT NOT NULL,
        [GraphId] NVARCHAR(255) NULL,
        CONSTRAINT [PK_IntuneEspOrganizationProfile] PRIMARY KEY CLUSTERED ([Id] ASC),
        CONSTRAINT [FK_IntuneEspOrganizationProfile_IntuneEspProfile] FOREIGN KEY ([EspProfileId]) REFERENCES [dbo].[IntuneEspProfile]([Id]) ON DELETE CASCADE
    )
END
GO
");

            // Table: IntuneEspProfileAssignment
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'IntuneEspProfileAssignment')
BEGIN
    CREATE TABLE [dbo].[IntuneEspProfileAssignment](
        [Id] INT IDENTITY(1,1) NOT NULL,
        [EspOrganizationProfileId] INT NOT NULL,
        [GroupId] NVARCHAR(36) NOT NULL,
        CONSTRAINT [PK_IntuneEspProfileAssignment] PRIMARY KEY CLUSTERED ([Id] ASC),
        CONSTRAINT [FK_IntuneEspProfileAssignment_IntuneEspOrganizationProfile] FOREIGN KEY ([EspOrganizationProfileId]) REFERENCES [dbo].[IntuneEspOrganizationProfile]([Id]) ON DELETE CASCADE
    )
END
GO
");
        }

        /// <summary>
        /// Drops assignments first, then organization profiles, then profiles, because SQL Server
        /// refuses to drop a table that another table's foreign key still references. Each drop is
        /// skipped when its table is already absent, so the rollback can be repeated.
        /// </summary>
        public override void Down()
        {
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'IntuneEspProfileAssignment')
    DROP TABLE [dbo].[IntuneEspProfileAssignment];
GO
");

            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'IntuneEspOrganizationProfile')
    DROP TABLE [dbo].[IntuneEspOrganizationProfile];
GO
");

            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'IntuneEspProfile')
    DROP TABLE [dbo].[IntuneEspProfile];
GO
");
        }
    }
}
