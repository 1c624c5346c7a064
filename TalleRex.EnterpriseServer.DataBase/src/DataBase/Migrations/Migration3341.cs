/*
 * Sets up storage and defaults for a compliance baseline feature through one raw SQL script run by
 * FluentMigrator. The script adds two Boolean scheduled-task parameters and seeds eight default
 * EMSCompliancePolicy properties under UserID 1. It then creates two tables tied to
 * ExchangeOrganizations: one holds the match state of each setting, and one links settings to
 * external ticket IDs. Every statement has an existence check, so on a database that already has
 * some of these rows or tables, only the missing ones are added.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator orders migrations by this version number and applies 3341 after every
    /// lower-numbered migration not yet recorded as applied.
    /// </summary>
    [Migration(3341, "#10242: Security Compliance Baseline Policy and Ticket Creation.")]
    public class Migration3341 : Migration
    {
        /// <summary>
        /// Both new tables use an IDENTITY Id as the clustered primary key and an ItemId that
        /// references ExchangeOrganizations with ON DELETE CASCADE, so deleting an organization
        /// also removes its state and ticket rows. SettingId is tinyint, which limits setting
        /// identifiers to 0–255, and LastResolveDate is the only nullable column. The table checks
        /// look in INFORMATION_SCHEMA.TABLES for schema dbo and the exact name, so a table with the
        /// same name in another schema does not block creation.
        /// </summary>
        public override void Up()
        {
            // Each IF NOT EXISTS tests the exact key it is about to insert: TaskID with
            // ParameterID, or UserID, SettingsName and PropertyName. A value that is already
            // present, even one changed since, is kept rather than overwritten or duplicated. The
            // ScheduleTaskParameters inserts give no column list, so their five values must follow
            // the table's column order. The EMSCompliancePolicy defaults are stored as text such
            // as 'True', 'False' or a free-text name, not as typed values. GO splits the script
            // into separate batches.
            Execute.Sql(@"-----------------------------------------------------------------------------------
-- ConnectWise Scheduler updates
-----------------------------------------------------------------------------------
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC' AND ParameterID = 'DISABLE_SYNC_SECURITY_COMPLIANCE_BASELINE_POLICY')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', 'DISABLE_SYNC_SECURITY_COMPLIANCE_BASELINE_POLICY', 'Boolean', 'true', 8)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID = 'BASELINE_POLICY_SYNC_ENABLED')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_USERS_MFA_REPORT', 'BASELINE_POLICY_SYNC_ENABLED', 'Boolean', 'false', 12)
END
GO


-----------------------------------------------------------------------------------
-- Populate default parameters for Security Compliance Policy
-----------------------------------------------------------------------------------
IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' AND PropertyName = 'BaselineAutoRemediateEnabled')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
    VALUES (1, 'EMSCompliancePolicy', 'BaselineAutoRemediateEnabled', 'False')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' AND PropertyName = 'BaselineAzureAdLicense')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
    VALUES (1, 'EMSCompliancePolicy', 'BaselineAzureAdLicense', 'Azure AD Premium P2')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' AND PropertyName = 'BaselineDiagnosticSettingsEnabled')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
    VALUES (1, 'EMSCompliancePolicy', 'BaselineDiagnosticSettingsEnabled', 'True')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' AND PropertyName = 'BaselineMfaEnforcedByConditionalAccess')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
    VALUES (1, 'EMSCompliancePolicy', 'BaselineMfaEnforcedByConditionalAccess', 'True')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' AND PropertyName = 'BaselineRequireMfaAuthToJoinDevices')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
    VALUES (1, 'EMSCompliancePolicy', 'BaselineRequireMfaAuthToJoinDevices', 'True')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' AND PropertyName = 'BaselineRestrictAccessToAzureADPortal')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
    VALUES (1, 'EMSCompliancePolicy', 'BaselineRestrictAccessToAzureADPortal', 'True')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' AND PropertyName = 'BaselineSafeLinksEnabled')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
    VALUES (1, 'EMSCompliancePolicy', 'BaselineSafeLinksEnabled', 'True')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' AND PropertyName = 'BaselineUsersCanRegisterApplications')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
    VALUES (1, 'EMSCompliancePolicy', 'BaselineUsersCanRegisterApplications', 'False')
END
GO

-----------------------------------------------------------------------------------
-- Security Compliance Baseline Policy Settings State and stored procedures
-----------------------------------------------------------------------------------
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'SecurityComplianceBaselinePolicySettingState')
BEGIN
	CREATE TABLE [dbo].[SecurityComplianceBaselinePolicySettingState](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[ItemId] [int] NOT NULL,
	[SettingId] [tinyint] NOT NULL,
	[IsMatch] [bit] NOT NULL,
	[IsAutoRemediation] [bit] NOT NULL,
	[LastResolveDate] [datetime] NULL,
	[UpdatedDate] [datetime] NOT NULL,
	 CONSTRAINT [PK_SecurityComplianceBaselinePolicySettingState] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[SecurityComplianceBaselinePolicySettingState]  WITH CHECK ADD  CONSTRAINT [FK_SecurityComplianceBaselinePolicySettingState_SecurityComplianceBaselinePolicySettingState] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[SecurityComplianceBaselinePolicySettingState] CHECK CONSTRAINT [FK_SecurityComplianceBaselinePolicySettingState_SecurityComplianceBaselinePolicySettingState]
END
GO

-----------------------------------------------------------------------------------
-- ConnectWise Security Compliance Baseline Policy and stored procedures
-----------------------------------------------------------------------------------
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ConnectWiseSecurityComplianceBaselinePolicyTicket')
BEGIN
	CREATE TABLE [dbo].[ConnectWiseSecurityComplianceBaselinePolicyTicket](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ItemId] [int] NOT NULL,
		[TicketId] [int] NOT NULL,
		[SettingId] [tinyint] NOT NULL,
		[IsTicketClosed] [bit] NOT NULL,
		[CreatedDate] [datetime] NOT NULL,
		[UpdatedDate] [datetime] NOT NULL,
	 CONSTRAINT [PK_ConnectWiseSecurityComplianceBaselinePolicyTicket] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[ConnectWiseSecurityComplianceBaselinePolicyTicket]  WITH CHECK ADD  CONSTRAINT [FK_ConnectWiseSecurityComplianceBaselinePolicyTicket_ExchangeOrganizations] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[ConnectWiseSecurityComplianceBaselinePolicyTicket] CHECK CONSTRAINT [FK_ConnectWiseSecurityComplianceBaselinePolicyTicket_ExchangeOrganizations]
END
GO");
        }

        /// <summary>
        /// Reverting is not supported: the seeded rows and both tables stay in place, and a down
        /// run stops with the exception below.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
