/*
 * Adds sixteen bit columns to OrganizationServiceLevels: fifteen CwTicket…Enabled flags plus
 * CwSyncContactsEnabled, all off by default. Each column is added only when sys.columns shows it
 * is missing, so the script also runs against a table that already has some or all of them. Each
 * column is NOT NULL with a default of 0, so existing rows get 0 as the column is added and the
 * ALTER does not fail on NULLs.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// The table must already exist. For a missing table, OBJECT_ID returns NULL, the existence
	/// check finds no column, and the ALTER TABLE that follows fails.
	/// </summary>
	[Migration(4982, "#15630: Organization Service Level - ConnectWise Default Sync Settings columns")]
	public class Migration4982 : Migration
	{
        /// <summary>
        /// Each default constraint is named DF_OrganizationServiceLevels_ followed by the column
        /// name, so a later script can drop it by a known name. SQL Server would give an unnamed
        /// default a generated name.
        /// </summary>
        public override void Up()
        {
            // Each ALTER sits behind its own check. If a run adds only some columns, a rerun skips
            // the ones already present and adds the rest. No statement in this batch reads a newly
            // added column, so all sixteen can be added in the single batch that ends at GO.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwTicketIncidentsEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwTicketIncidentsEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwTicketIncidentsEnabled] DEFAULT (0);
END

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwTicketRecsHighEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwTicketRecsHighEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwTicketRecsHighEnabled] DEFAULT (0);
END

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwTicketRecsMediumEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwTicketRecsMediumEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwTicketRecsMediumEnabled] DEFAULT (0);
END

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwTicketRecsLowEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwTicketRecsLowEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwTicketRecsLowEnabled] DEFAULT (0);
END

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwTicketRiskyUsersEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwTicketRiskyUsersEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwTicketRiskyUsersEnabled] DEFAULT (0);
END

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwTicketRiskySignInsEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwTicketRiskySignInsEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwTicketRiskySignInsEnabled] DEFAULT (0);
END

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwTicketRiskDetectionsEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwTicketRiskDetectionsEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwTicketRiskDetectionsEnabled] DEFAULT (0);
END

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwTicketAppleCertsEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwTicketAppleCertsEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwTicketAppleCertsEnabled] DEFAULT (0);
END

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwTicketAppleVppTokensEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwTicketAppleVppTokensEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwTicketAppleVppTokensEnabled] DEFAULT (0);
END

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwTicketBaselinePolicyEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwTicketBaselinePolicyEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwTicketBaselinePolicyEnabled] DEFAULT (0);
END

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwTicketBaselineUserConsentEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwTicketBaselineUserConsentEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwTicketBaselineUserConsentEnabled] DEFAULT (0);
END

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwTicketBaselineStdProtectionEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwTicketBaselineStdProtectionEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwTicketBaselineStdProtectionEnabled] DEFAULT (0);
END

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwTicketEmailSecurityAlertsEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwTicketEmailSecurityAlertsEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwTicketEmailSecurityAlertsEnabled] DEFAULT (0);
END

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwTicketDomainsDkimEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwTicketDomainsDkimEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwTicketDomainsDkimEnabled] DEFAULT (0);
END

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwTicketGlobalAdminsNoMfaEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwTicketGlobalAdminsNoMfaEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwTicketGlobalAdminsNoMfaEnabled] DEFAULT (0);
END

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'OrganizationServiceLevels') AND name = 'CwSyncContactsEnabled')
BEGIN
    ALTER TABLE [dbo].[OrganizationServiceLevels] ADD [CwSyncContactsEnabled] BIT NOT NULL CONSTRAINT [DF_OrganizationServiceLevels_CwSyncContactsEnabled] DEFAULT (0);
END
GO");
        }

        /// <summary>
        /// Down is empty. Rolling back this version leaves all sixteen columns and their defaults
        /// in place, and a later Up finds them and adds nothing.
        /// </summary>
        public override void Down()
		{
		}
	}
}
