/*
 * Rebuilds the WinAgentSettingsValuesExpandedDecrypted view. The view turns key-named rows of
 * WinAgentSettingsValuesFullDecrypted into one typed row per WinAgentSettings Id. Up adds a
 * CloudUpdateMode column read from its own key and five columns read from JSON properties of the
 * CloudUpdateSettings key. Down restores the earlier six columns. Both directions drop and
 * recreate the view instead of altering it, guarded by a sys.objects check, so each runs whether
 * or not the view exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4987, "#14976: Cloud update columns in WinAgentSettingsValuesExpandedDecrypted for the SLA rules")]
    public class Migration4987 : Migration
    {
        /// <summary>
        /// The two cloud-update keys use LEFT JOIN, so a setting without them still gets a row,
        /// with every new int column set to 0 and QualityUpdatesPaused to 0. The five older keys
        /// use inner JOIN, so a setting missing any one of them gets no row at all.
        /// </summary>
        public override void Up()
        {
            // For every key the value used is Value when AllowUserControl is 1 and ParentValue
            // otherwise; for example, AllowUserControl 0, Value '5' and ParentValue '2' give 2.
            // Boolean columns are 1 only when the text is exactly 'true'; NULL or anything else
            // gives 0. The new int columns go through TRY_CAST, so text that is not a number
            // becomes NULL and then 0. For example, '{"FallbackMode":"2"}' gives 2, while a
            // missing property or a NULL settings value gives 0.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'WinAgentSettingsValuesExpandedDecrypted')
	DROP VIEW WinAgentSettingsValuesExpandedDecrypted
GO
CREATE VIEW dbo.WinAgentSettingsValuesExpandedDecrypted
AS
SELECT
	s.Id as SettingId,
	CAST(CASE WHEN (CASE WHEN vScIntegration.AllowUserControl =1 THEN vScIntegration.Value ELSE vScIntegration.ParentValue END) = 'true' THEN 1 ELSE 0 END as bit) as ScreenConnectIntegration,
	CAST(ISNULL((CASE WHEN vDaysOrphaned.AllowUserControl =1 THEN vDaysOrphaned.Value ELSE vDaysOrphaned.ParentValue END), '0') as int) as NumberOfDaysBeforeOrphaned,
	CAST(ISNULL((CASE WHEN vLowSpaceAlert.AllowUserControl =1 THEN vLowSpaceAlert.Value ELSE vLowSpaceAlert.ParentValue END), '20') as int) as LowSpaceAlert,
	CAST(ISNULL(JSON_VALUE(ISNULL(vWindowsPatchManagement.ParentValue, '{""SLAForNumberOfDays"": 30}'), '$.SLAForNumberOfDays'), '30') as int) as SLAForNumberOfDays,
	CAST(CASE WHEN JSON_VALUE(ISNULL((CASE WHEN vWindowsUpdateSettings.AllowUserControl =1 THEN vWindowsUpdateSettings.Value ELSE vWindowsUpdateSettings.ParentValue END), '{}'), '$.CheckOSVersion')  = 'true' THEN 1 ELSE 0 END as bit) as CheckOSVersion,
	CAST(ISNULL(TRY_CAST((CASE WHEN vCloudUpdateMode.AllowUserControl =1 THEN vCloudUpdateMode.Value ELSE vCloudUpdateMode.ParentValue END) as int), 0) as int) as CloudUpdateMode,
	CAST(ISNULL(TRY_CAST(JSON_VALUE(ISNULL((CASE WHEN vCloudUpdateSettings.AllowUserControl =1 THEN vCloudUpdateSettings.Value ELSE vCloudUpdateSettings.ParentValue END), '{}'), '$.FallbackMode') as int), 0) as int) as CloudUpdateFallbackMode,
	CAST(ISNULL(TRY_CAST(JSON_VALUE(ISNULL((CASE WHEN vCloudUpdateSettings.AllowUserControl =1 THEN vCloudUpdateSettings.Value ELSE vCloudUpdateSettings.ParentValue END), '{}'), '$.QualityUpdatesDeferralPeriodInDays') as int), 0) as int) as QualityUpdatesDeferralPeriodInDays,
	CAST(ISNULL(TRY_CAST(JSON_VALUE(ISNULL((CASE WHEN vCloudUpdateSettings.AllowUserControl =1 THEN vCloudUpdateSettings.Value ELSE vCloudUpdateSettings.ParentValue END), '{}'), '$.DeadlineForQualityUpdatesInDays') as int), 0) as int) as DeadlineForQualityUpdatesInDays,
	CAST(ISNULL(TRY_CAST(JSON_VALUE(ISNULL((CASE WHEN vCloudUpdateSettings.AllowUserControl =1 THEN vCloudUpdateSettings.Value ELSE vCloudUpdateSettings.ParentValue END), '{}'), '$.DeadlineGracePeriodInDays') as int), 0) as int) as DeadlineGracePeriodInDays,
	CAST(CASE WHEN JSON_VALUE(ISNULL((CASE WHEN vCloudUpdateSettings.AllowUserControl =1 THEN vCloudUpdateSettings.Value ELSE vCloudUpdateSettings.ParentValue END), '{}'), '$.QualityUpdatesPaused') = 'true' THEN 1 ELSE 0 END as bit) as QualityUpdatesPaused
FROM WinAgentSettings s
JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='ScreenConnect Integration') as vScIntegration ON vScIntegration.SettingId=s.Id
JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='Number of Days before Orphaned') as vDaysOrphaned ON vDaysOrphaned.SettingId=s.Id
JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='Low Space Alert') as vLowSpaceAlert ON vLowSpaceAlert.SettingId=s.Id
JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='WindowsPatchManagement') as vWindowsPatchManagement ON vWindowsPatchManagement.SettingId=s.Id
JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='WindowsUpdateSettings') as vWindowsUpdateSettings ON vWindowsUpdateSettings.SettingId=s.Id
LEFT JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='CloudUpdateMode') as vCloudUpdateMode ON vCloudUpdateMode.SettingId=s.Id
LEFT JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='CloudUpdateSettings') as vCloudUpdateSettings ON vCloudUpdateSettings.SettingId=s.Id
GO
");
        }

        /// <summary>
        /// Down leaves out both cloud-update joins, so the view returns to six columns.
        /// </summary>
        public override void Down()
        {
            // SLAForNumberOfDays always reads ParentValue, ignoring AllowUserControl, and yields
            // 30 both when ParentValue is NULL and when its JSON lacks the property.
            // NumberOfDaysBeforeOrphaned defaults to 0 and LowSpaceAlert to 20. These columns use
            // plain CAST, so text that is not a number raises a conversion error instead of
            // becoming a default.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'WinAgentSettingsValuesExpandedDecrypted')
	DROP VIEW WinAgentSettingsValuesExpandedDecrypted
GO
CREATE VIEW dbo.WinAgentSettingsValuesExpandedDecrypted
AS
SELECT
	s.Id as SettingId,
	CAST(CASE WHEN (CASE WHEN vScIntegration.AllowUserControl =1 THEN vScIntegration.Value ELSE vScIntegration.ParentValue END) = 'true' THEN 1 ELSE 0 END as bit) as ScreenConnectIntegration,
	CAST(ISNULL((CASE WHEN vDaysOrphaned.AllowUserControl =1 THEN vDaysOrphaned.Value ELSE vDaysOrphaned.ParentValue END), '0') as int) as NumberOfDaysBeforeOrphaned,
	CAST(ISNULL((CASE WHEN vLowSpaceAlert.AllowUserControl =1 THEN vLowSpaceAlert.Value ELSE vLowSpaceAlert.ParentValue END), '20') as int) as LowSpaceAlert,
	CAST(ISNULL(JSON_VALUE(ISNULL(vWindowsPatchManagement.ParentValue, '{""SLAForNumberOfDays"": 30}'), '$.SLAForNumberOfDays'), '30') as int) as SLAForNumberOfDays,
	CAST(CASE WHEN JSON_VALUE(ISNULL((CASE WHEN vWindowsUpdateSettings.AllowUserControl =1 THEN vWindowsUpdateSettings.Value ELSE vWindowsUpdateSettings.ParentValue END), '{}'), '$.CheckOSVersion')  = 'true' THEN 1 ELSE 0 END as bit) as CheckOSVersion
FROM WinAgentSettings s
JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='ScreenConnect Integration') as vScIntegration ON vScIntegration.SettingId=s.Id
JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='Number of Days before Orphaned') as vDaysOrphaned ON vDaysOrphaned.SettingId=s.Id
JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='Low Space Alert') as vLowSpaceAlert ON vLowSpaceAlert.SettingId=s.Id
JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='WindowsPatchManagement') as vWindowsPatchManagement ON vWindowsPatchManagement.SettingId=s.Id
JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='WindowsUpdateSettings') as vWindowsUpdateSettings ON vWindowsUpdateSettings.SettingId=s.Id
GO
");
        }
    }
}
