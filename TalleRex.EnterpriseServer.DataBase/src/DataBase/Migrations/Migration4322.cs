/*
 * Drops and recreates the WinAgentSettingsValuesExpandedDecrypted view, which turns five keyed
 * values from WinAgentSettingsValuesFullDecrypted into one typed row per WinAgentSettings entry.
 * For each key, the row's own Value is used when AllowUserControl is 1, and ParentValue otherwise.
 * Every key is joined with an inner JOIN, so a setting missing any of the five key rows does not
 * appear in the view.
 */
using FluentMigrator;
using System;
using System.Diagnostics.CodeAnalysis;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4322, "#12458, devices filtering json error fix")]
    public class Migration4322 : Migration
    {
        public override void Up()
        {
            // DROP VIEW and CREATE VIEW are in separate GO batches because CREATE VIEW must start
            // its batch. When the chosen value is NULL, NumberOfDaysBeforeOrphaned falls back to 0
            // and LowSpaceAlert to 20. SLAForNumberOfDays always reads ParentValue: a NULL
            // ParentValue is replaced by a JSON object holding 30 before JSON_VALUE runs, and a
            // missing property also yields 30. CheckOSVersion parses '{}' when its value is NULL,
            // which yields 0. Both bit flags are 1 only when the text equals 'true'.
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
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
