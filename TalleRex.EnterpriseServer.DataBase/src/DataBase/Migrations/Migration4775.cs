/*
 * Registers a scheduler task that reapplies the global spam filtering policy, then seeds default
 * values for the GlobalExchangeOnlineSecurityPolicy settings group, all through one SQL script run
 * from Up. Every insert is guarded by an IF NOT EXISTS check on that row's key, so only missing
 * rows are written and rows already present are left untouched. The task is keyed on TaskID and
 * its parameter on TaskID plus ParameterID. Each setting is a name/value text row under UserID 1,
 * and the property-name prefixes AntiMalware, AntiPhish and AntiSpam sort the settings into three
 * groups. Down is empty, so rolling back changes nothing in the database.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending order of the version number given here and
    /// records each applied version, so Up runs once per database unless that record is removed.
    /// The IF NOT EXISTS guards in the script cover the other case, where some of these rows
    /// already exist. In that case running Up again inserts nothing new. The description string is
    /// stored only as migration metadata and has no effect on what the script does.
    /// </summary>
    [Migration(4775, "#10900. Seed default Global Exchange Online Security Policy settings and register Reapply Spam Filtering scheduler task")]
    public class Migration4775 : Migration
    {
        /// <summary>
        /// Sends the whole script in a single Execute.Sql call. GO is a batch separator used by SQL
        /// Server tools and is not a T-SQL statement, so the script relies on the migration runner
        /// splitting it into batches at each GO line. The task row and its parameter row each end
        /// with a GO. All the setting inserts after them form one batch. Because every statement
        /// checks for its own row first, the script can run again after a partial failure and will
        /// only add the rows that are still missing.
        /// </summary>
        public override void Up()
        {
            // The two scheduler inserts give no column list, so their values are matched to
            // columns by position. They depend on the current column count and order of
            // ScheduleTasks and ScheduleTaskParameters. The task's second value is an
            // assembly-qualified type name in the form "Namespace.Type, Assembly". The parameter
            // row stores the Boolean as the text 'true'. In the settings, booleans are the text
            // 'True' or 'False' and numbers are digit strings. Inside this verbatim C# string, ""
            // becomes ", so the file-type value is stored as a JSON-style array such as
            // ["ani","apk",...]. An existing row is never overwritten, even when its value differs
            // from these defaults.
            Execute.Sql(@"
-----------------------------------------------------------------------------------
-- Register Reapply Global Spam Filtering Policy scheduler task
-----------------------------------------------------------------------------------

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTasks] WHERE TaskID = 'SCHEDULE_TASK_REAPPLY_GLOBAL_SPAM_FILTERING_POLICY')
BEGIN
    INSERT INTO [dbo].[ScheduleTasks]
    VALUES('SCHEDULE_TASK_REAPPLY_GLOBAL_SPAM_FILTERING_POLICY', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.ReapplyGlobalSpamFilteringTask, TalleRex.EnterpriseServer.Code', 1, 0)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_REAPPLY_GLOBAL_SPAM_FILTERING_POLICY' AND ParameterID = 'REMOVE_SCHEDULE_AFTER_EXECUTION')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
    VALUES('SCHEDULE_TASK_REAPPLY_GLOBAL_SPAM_FILTERING_POLICY', 'REMOVE_SCHEDULE_AFTER_EXECUTION', 'Boolean', 'true', 1)
END
GO

-----------------------------------------------------------------------------------
-- Seed default Anti-Malware policy settings
-----------------------------------------------------------------------------------

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareZapEnabled')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareZapEnabled', 'True');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareEnableFileFilter')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareEnableFileFilter', 'True');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareFileTypes')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareFileTypes', '[""ani"",""apk"",""app"",""appx"",""arj"",""bat"",""cab"",""cmd"",""com"",""deb"",""dex"",""dll"",""docm"",""elf"",""exe"",""hta"",""img"",""iso"",""jar"",""jnlp"",""kext"",""lha"",""lib"",""library"",""lnk"",""lzh"",""macho"",""msc"",""msi"",""msix"",""brilalin"",""mst"",""pif"",""ppa"",""ppam"",""reg"",""rev"",""scf"",""scr"",""sct"",""sys"",""uif"",""vb"",""vbe"",""vbs"",""vxd"",""wsc"",""wsf"",""wsh"",""xll"",""xz"",""z"",""ace""]');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareFileTypeAction')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareFileTypeAction', '0');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareQuarantineTag')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareQuarantineTag', 'AdminOnlyAccessPolicy');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareEnableInternalSenderAdminNotifications')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareEnableInternalSenderAdminNotifications', 'False');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareInternalSenderAdminAddress')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareInternalSenderAdminAddress', '');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareEnableExternalSenderAdminNotifications')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareEnableExternalSenderAdminNotifications', 'False');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareExternalSenderAdminAddress')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareExternalSenderAdminAddress', '');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareCustomNotifications')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareCustomNotifications', 'False');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareCustomFromName')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareCustomFromName', '');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareCustomFromAddress')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareCustomFromAddress', '');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareCustomInternalSubject')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareCustomInternalSubject', '');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareCustomInternalBody')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareCustomInternalBody', '');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareCustomExternalSubject')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareCustomExternalSubject', '');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiMalwareCustomExternalBody')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiMalwareCustomExternalBody', '');

-----------------------------------------------------------------------------------
-- Seed default Anti-Phish policy settings
-----------------------------------------------------------------------------------

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishPhishThresholdLevel')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishPhishThresholdLevel', '2');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishAuthenticationFailAction')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishAuthenticationFailAction', '0');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishDmarcQuarantineAction')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishDmarcQuarantineAction', '1');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishDmarcRejectAction')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishDmarcRejectAction', '0');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishImpersonationProtectionState')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishImpersonationProtectionState', '1');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishMailboxIntelligenceProtectionAction')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishMailboxIntelligenceProtectionAction', '3');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishTargetedDomainProtectionAction')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishTargetedDomainProtectionAction', '3');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishTargetedUserProtectionAction')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishTargetedUserProtectionAction', '0');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishMailboxIntelligenceQuarantineTag')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishMailboxIntelligenceQuarantineTag', 'DefaultFullAccessPolicy');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishSpoofQuarantineTag')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishSpoofQuarantineTag', 'DefaultFullAccessPolicy');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishTargetedDomainQuarantineTag')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishTargetedDomainQuarantineTag', 'DefaultFullAccessPolicy');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishTargetedUserQuarantineTag')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishTargetedUserQuarantineTag', 'DefaultFullAccessPolicy');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishEnableFirstContactSafetyTips')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishEnableFirstContactSafetyTips', 'True');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishEnableMailboxIntelligence')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishEnableMailboxIntelligence', 'True');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishEnableMailboxIntelligenceProtection')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishEnableMailboxIntelligenceProtection', 'True');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishEnableOrganizationDomainsProtection')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishEnableOrganizationDomainsProtection', 'True');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishEnableSimilarDomainsSafetyTips')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishEnableSimilarDomainsSafetyTips', 'True');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishEnableSimilarUsersSafetyTips')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishEnableSimilarUsersSafetyTips', 'False');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishEnableSpoofIntelligence')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishEnableSpoofIntelligence', 'True');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishEnableTargetedDomainsProtection')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishEnableTargetedDomainsProtection', 'False');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishEnableTargetedUserProtection')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishEnableTargetedUserProtection', 'False');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishEnableUnauthenticatedSender')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishEnableUnauthenticatedSender', 'True');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishEnableUnusualCharactersSafetyTips')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishEnableUnusualCharactersSafetyTips', 'True');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishEnableViaTag')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishEnableViaTag', 'True');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiPhishHonorDmarcPolicy')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiPhishHonorDmarcPolicy', 'False');

-----------------------------------------------------------------------------------
-- Seed default Anti-Spam policy settings
-----------------------------------------------------------------------------------

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamBulkThreshold')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamBulkThreshold', '7');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamQuarantineRetentionPeriod')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamQuarantineRetentionPeriod', '15');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamSpamZapEnabled')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamSpamZapEnabled', 'True');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamPhishZapEnabled')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamPhishZapEnabled', 'True');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamInlineSafetyTipsEnabled')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamInlineSafetyTipsEnabled', 'True');

-- Action enums stored as int (MoveToJmf = 3 for Spam/HcSpam/Phish/Bulk; Quarantine = 2 for HcPhish; AddXHeader = 1 for TestMode)
IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamSpamAction')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamSpamAction', '3');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamHighConfidenceSpamAction')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamHighConfidenceSpamAction', '3');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamPhishSpamAction')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamPhishSpamAction', '3');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamBulkSpamAction')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamBulkSpamAction', '3');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamHighConfidencePhishAction')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamHighConfidencePhishAction', '2');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamTestModeAction')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamTestModeAction', '1');

-- Quarantine tags stored as string enum name
IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamSpamQuarantineTag')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamSpamQuarantineTag', 'DefaultFullAccessPolicy');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamHighConfidenceSpamQuarantineTag')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamHighConfidenceSpamQuarantineTag', 'DefaultFullAccessPolicy');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamPhishQuarantineTag')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamPhishQuarantineTag', 'DefaultFullAccessPolicy');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamHighConfidencePhishQuarantineTag')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamHighConfidencePhishQuarantineTag', 'AdminOnlyAccessPolicy');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamBulkQuarantineTag')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamBulkQuarantineTag', 'DefaultFullAccessPolicy');

-- SpamFilteringOption fields stored as int (Off = 0, On = 1, Test = 2)
IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamIncreaseScoreWithBizOrInfoUrls')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamIncreaseScoreWithBizOrInfoUrls', '1');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamIncreaseScoreWithImageLinks')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamIncreaseScoreWithImageLinks', '0');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamIncreaseScoreWithNumericIps')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamIncreaseScoreWithNumericIps', '1');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamIncreaseScoreWithRedirectToOtherPort')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamIncreaseScoreWithRedirectToOtherPort', '1');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamMarkAsSpamBulkMail')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamMarkAsSpamBulkMail', '1');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamMarkAsSpamEmbedTagsInHtml')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamMarkAsSpamEmbedTagsInHtml', '0');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamMarkAsSpamEmptyMessages')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamMarkAsSpamEmptyMessages', '1');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamMarkAsSpamFormTagsInHtml')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamMarkAsSpamFormTagsInHtml', '0');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamMarkAsSpamFramesInHtml')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamMarkAsSpamFramesInHtml', '0');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamMarkAsSpamFromAddressAuthFail')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamMarkAsSpamFromAddressAuthFail', '1');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamMarkAsSpamJavaScriptInHtml')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamMarkAsSpamJavaScriptInHtml', '1');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamMarkAsSpamNdrBackscatter')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamMarkAsSpamNdrBackscatter', '1');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamMarkAsSpamObjectTagsInHtml')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamMarkAsSpamObjectTagsInHtml', '1');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamMarkAsSpamSensitiveWordList')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamMarkAsSpamSensitiveWordList', '0');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamMarkAsSpamSpfRecordHardFail')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamMarkAsSpamSpfRecordHardFail', '0');

IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'GlobalExchangeOnlineSecurityPolicy' AND PropertyName = 'AntiSpamMarkAsSpamWebBugsInHtml')
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'GlobalExchangeOnlineSecurityPolicy', 'AntiSpamMarkAsSpamWebBugsInHtml', '1');

");
        }

        /// <summary>
        /// Makes no changes to the database. Rolling back this migration leaves in place the
        /// registered task, its REMOVE_SCHEDULE_AFTER_EXECUTION parameter and every seeded
        /// GlobalExchangeOnlineSecurityPolicy row. If the migration is reapplied later, the IF NOT
        /// EXISTS guards in Up skip all of those rows that still exist, so no duplicates are
        /// created.
        /// </summary>
        public override void Down()
        {
        }
    }
}
