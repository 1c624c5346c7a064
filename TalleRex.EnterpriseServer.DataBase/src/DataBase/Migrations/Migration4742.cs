/*
 * Up adds an int column MinRpoDaysAllowed to dbo.DeviceBackupReportObject and
 * dbo.VeeamO365Reports, fills it from each row's MaxLastSeenDaysCount and then makes it NOT NULL.
 * On the second table it also adds LastBackupDate and LastBackupDaysCount, copied from the
 * LastSeen columns. It then overwrites the stored HTML and text bodies of the backup report email
 * template with a summary-only layout. Down writes back the per-record table templates and drops
 * the four columns. Each schema change is guarded by a COL_LENGTH or COLUMNPROPERTY check, so a
 * step whose effect is already present is skipped.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// FluentMigrator runs migrations in ascending version order and records version 4742 once Up
/// completes, so this one follows every lower-numbered migration.
/// </summary>
[Migration(4742, "#12092. Add MinRpoDaysAllowed setting and update Veeam Backup Report email template to summary-only format")]
public class Migration4742 : Migration
{
    /// <summary>
    /// Schema changes run before the template rewrite. On the second table a single IS NULL test on
    /// MinRpoDaysAllowed governs all three copies, so LastBackupDate and LastBackupDaysCount are
    /// filled only for rows not yet seeded. Unlike MinRpoDaysAllowed, those two columns remain
    /// nullable.
    /// </summary>
    public override void Up()
    {
        // Each column is added as NULL, backfilled, then tightened to NOT NULL, because adding a
        // NOT NULL column without a default fails on a table that already has rows. GO splits the
        // script into batches, so an UPDATE naming a new column is compiled only after its ADD has
        // run. The tightening succeeds only if every row ends up non-null; for example, a row with
        // MaxLastSeenDaysCount 7 gets MinRpoDaysAllowed 7. The IS NULL filter leaves values set on
        // an earlier run untouched.
        this.Execute.Sql(@"
IF COL_LENGTH('dbo.DeviceBackupReportObject', 'MinRpoDaysAllowed') IS NULL
BEGIN
    ALTER TABLE [dbo].[DeviceBackupReportObject]
        ADD [MinRpoDaysAllowed] [int] NULL;
END
GO

UPDATE [dbo].[DeviceBackupReportObject]
SET [MinRpoDaysAllowed] = [MaxLastSeenDaysCount]
WHERE [MinRpoDaysAllowed] IS NULL;
GO

IF COLUMNPROPERTY(OBJECT_ID('dbo.DeviceBackupReportObject'), 'MinRpoDaysAllowed', 'AllowsNull') = 1
BEGIN
    ALTER TABLE [dbo].[DeviceBackupReportObject]
        ALTER COLUMN [MinRpoDaysAllowed] [int] NOT NULL;
END
GO

IF COL_LENGTH('dbo.VeeamO365Reports', 'MinRpoDaysAllowed') IS NULL
BEGIN
    ALTER TABLE [dbo].[VeeamO365Reports]
        ADD [MinRpoDaysAllowed] [int] NULL;
END
GO

IF COL_LENGTH('dbo.VeeamO365Reports', 'LastBackupDate') IS NULL
BEGIN
    ALTER TABLE [dbo].[VeeamO365Reports]
        ADD [LastBackupDate] [datetime] NULL;
END
GO

IF COL_LENGTH('dbo.VeeamO365Reports', 'LastBackupDaysCount') IS NULL
BEGIN
    ALTER TABLE [dbo].[VeeamO365Reports]
        ADD [LastBackupDaysCount] [int] NULL;
END
GO

UPDATE [dbo].[VeeamO365Reports]
SET
    [MinRpoDaysAllowed] = [MaxLastSeenDaysCount],
    [LastBackupDate] = [LastSeenDate],
    [LastBackupDaysCount] = [LastSeenDaysCount]
WHERE [MinRpoDaysAllowed] IS NULL;
GO

IF COLUMNPROPERTY(OBJECT_ID('dbo.VeeamO365Reports'), 'MinRpoDaysAllowed', 'AllowsNull') = 1
BEGIN
    ALTER TABLE [dbo].[VeeamO365Reports]
        ALTER COLUMN [MinRpoDaysAllowed] [int] NOT NULL;
END
GO
");

        // Replaces the templates with per-user totals and a pointer to the attached workbook
        // instead of one entry per record, keeping the #Name# placeholders and ad:foreach and
        // ad:if tags. Doubled quotes in the C# verbatim string become plain double-quote
        // characters in the SQL, which need no escaping inside the N'...' literal. The UPDATEs
        // only change existing UserSettings rows matched by SettingsName and PropertyName; if no
        // row matches, nothing is inserted.
        this.Execute.Sql(@"
DECLARE @backupReportTemplateText nvarchar(max) = N'=====================================
  Veeam Backup Report
=====================================
Date: #Date#
Overall Result: #Result#

<ad:foreach collection=""#Users#"" var=""User"" index=""i"">
=== #User.Name# ===
<ad:if test=""#User.Records#"">
  VMs
    Total VMs: #User.TotalVms#
    Oldest Backup Copy RPO (days): #User.OldestBackupCopyRpo#
    Backup Copy - Success: #User.VmSuccessBackupCopyCountStr#
    Backup Copy - Warning: #User.VmWarningBackupCopyCountStr#
    Backup Copy - Failed: #User.VmFailedBackupCopyCountStr#
</ad:if>
<ad:if test=""#User.O365Records#"">
  Office 365
    Total O365 Accounts: #User.TotalO365Accounts#
    Backup - Success: #User.O365SuccessBackupCountStr#
    Backup - Warning: #User.O365WarningBackupCountStr#
    Backup - Failed: #User.O365FailedBackupCountStr#
</ad:if>
</ad:foreach>

See the attached Report.xlsx for full per-VM and per-account details.

#GlobalFooter#
';

DECLARE @backupReportTemplateHtml nvarchar(max) = N'<div class=""Summary"">
<h1>Veeam Backup Report</h1>
<p>Date: #Date#</p>
<p>Overall Result: #Result#</p>
<ad:foreach collection=""#Users#"" var=""User"" index=""i"">
<h2>#User.Name#</h2>
<ad:if test=""#User.Records#"">
<h3>VMs</h3>
<ul>
  <li>Total VMs: #User.TotalVms#</li>
  <li>Oldest Backup Copy RPO (days): #User.OldestBackupCopyRpo#</li>
  <li>Backup Copy &mdash; Success: #User.VmSuccessBackupCopyCountStr#</li>
  <li>Backup Copy &mdash; Warning: #User.VmWarningBackupCopyCountStr#</li>
  <li>Backup Copy &mdash; Failed: #User.VmFailedBackupCopyCountStr#</li>
</ul>
</ad:if>
<ad:if test=""#User.O365Records#"">
<h3>Office 365</h3>
<ul>
  <li>Total O365 Accounts: #User.TotalO365Accounts#</li>
  <li>Backup &mdash; Success: #User.O365SuccessBackupCountStr#</li>
  <li>Backup &mdash; Warning: #User.O365WarningBackupCountStr#</li>
  <li>Backup &mdash; Failed: #User.O365FailedBackupCountStr#</li>
</ul>
</ad:if>
</ad:foreach>
<p>See the attached Report.xlsx for full per-VM and per-account details.</p>
#GlobalFooter#
</div>';

UPDATE UserSettings SET PropertyValue=@backupReportTemplateHtml WHERE SettingsName='SettingsBackupReportEmailTemplate' AND PropertyName='HtmlBody';
UPDATE UserSettings SET PropertyValue=@backupReportTemplateText WHERE SettingsName='SettingsBackupReportEmailTemplate' AND PropertyName='TextBody';
");
    }

    /// <summary>
    /// Reverses Up: templates first, then columns in the reverse of the order they were added.
    /// Values in the dropped columns are lost, and a later Up reseeds them from
    /// MaxLastSeenDaysCount and the LastSeen columns.
    /// </summary>
    public override void Down()
    {
        // Restores layouts that loop over User.Records and User.O365Records and print one line or
        // table row per record, rather than the summary counts that Up writes.
        this.Execute.Sql(@"
DECLARE @backupReportTemplateText nvarchar(max) = N'=====================================
  Veeam Backup Report
=====================================
Date: #Date#
Overall Result: #Result#

<ad:foreach collection=""#Users#"" var=""User"" index=""i"">
=== #User.Name# ===
<ad:if test=""#User.Records#"">
  Backup Records:
<ad:foreach collection=""#User.Records#"" var=""Record"" index=""j"">
  Device: #Record.DeviceName# | VM: #Record.ObjectName# | Success: #Record.SuccessCopiesCount# | Warnings: #Record.WarningCopiesCount# | Errors: #Record.ErrorCopiesCount# | Last Backup: #Record.LastBackupDate# | Days Since Seen: #Record.NumberOfDaysSinceLastSeen# | Result: #Record.Result# | Reason: #Record.Reason# | Notes: #Record.Notes# | Status: #Record.Status#
</ad:foreach>
</ad:if>
<ad:if test=""#User.O365Records#"">
  Office 365 Records:
<ad:foreach collection=""#User.O365Records#"" var=""Record"" index=""j"">
  Device: #Record.DeviceName# | Type: #Record.ObjectType# | Object: #Record.ObjectName# | Result: #Record.ResultStr# | Result Reason: #Record.CategoryStr# | Last Backup: #Record.LastBackupDate# | Last Seen Days: #Record.LastSeenDaysCountStr#
</ad:foreach>
</ad:if>
</ad:foreach>
#GlobalFooter#
';

DECLARE @backupReportTemplateHtml nvarchar(max) = N'<div class=""Summary"">
<h1>Veeam Backup Report</h1>
<p>Date: #Date#</p>
<p>Overall Result: #Result#</p>
<ad:foreach collection=""#Users#"" var=""User"" index=""i"">
<h2>#User.Name#</h2>
<ad:if test=""#User.Records#"">
<table style=""border-collapse: collapse; width: 100%;"" cellspacing=""0"" cellpadding=""0"">
  <thead>
    <tr>
      <th>Device</th>
      <th>VM</th>
      <th>Success Copies Count</th>
      <th>Warning Copies Count</th>
      <th>Error Copies Count</th>
      <th>Last Backup Date</th>
      <th>Number Of Days Since Last Seen</th>
      <th>Result</th>
      <th>Reason</th>
      <th>Notes</th>
      <th>Status</th>
    </tr>
  </thead>
  <tbody>
    <ad:foreach collection=""#User.Records#"" var=""Record"" index=""j"">
    <tr>
      <td>#Record.DeviceName#</td>
      <td>#Record.ObjectName#</td>
      <td>#Record.SuccessCopiesCount#</td>
      <td>#Record.WarningCopiesCount#</td>
      <td>#Record.ErrorCopiesCount#</td>
      <td>#Record.LastBackupDate#</td>
      <td>#Record.NumberOfDaysSinceLastSeen#</td>
      <td title=""#Record.ResultReason#"">#Record.Result#</td>
      <td>#Record.Reason#</td>
      <td>#Record.Notes#</td>
      <td>#Record.Status#</td>
    </tr>
    </ad:foreach>
  </tbody>
</table>
</ad:if>
<ad:if test=""#User.O365Records#"">
<h2>#User.Name# O365 objects:</h2>
<table style=""border-collapse: collapse; width: 100%;"" cellspacing=""0"" cellpadding=""0"">
  <thead>
    <tr>
      <th>Device</th>
      <th>Object Type</th>
      <th>Object Name</th>
      <th>Result</th>
      <th>Result Reason</th>
      <th>Last Backup Date</th>
      <th>Last Seen Days</th>
    </tr>
  </thead>
  <tbody>
    <ad:foreach collection=""#User.O365Records#"" var=""Record"" index=""j"">
    <tr>
      <td>#Record.DeviceName#</td>
      <td>#Record.ObjectType#</td>
      <td>#Record.ObjectName#</td>
      <td>#Record.ResultStr#</td>
      <td>#Record.CategoryStr#</td>
      <td>#Record.LastBackupDate#</td>
      <td>#Record.LastSeenDaysCountStr#</td>
    </tr>
    </ad:foreach>
  </tbody>
</table>
</ad:if>
</ad:foreach>
#GlobalFooter#
</div>';

UPDATE UserSettings SET PropertyValue=@backupReportTemplateHtml WHERE SettingsName='SettingsBackupReportEmailTemplate' AND PropertyName='HtmlBody';
UPDATE UserSettings SET PropertyValue=@backupReportTemplateText WHERE SettingsName='SettingsBackupReportEmailTemplate' AND PropertyName='TextBody';
");

        // Each DROP is guarded by COL_LENGTH IS NOT NULL, so Down also completes when a column is
        // already gone.
        this.Execute.Sql(@"
IF COL_LENGTH('dbo.VeeamO365Reports', 'LastBackupDaysCount') IS NOT NULL
BEGIN
    ALTER TABLE [dbo].[VeeamO365Reports] DROP COLUMN [LastBackupDaysCount];
END
GO

IF COL_LENGTH('dbo.VeeamO365Reports', 'LastBackupDate') IS NOT NULL
BEGIN
    ALTER TABLE [dbo].[VeeamO365Reports] DROP COLUMN [LastBackupDate];
END
GO

IF COL_LENGTH('dbo.VeeamO365Reports', 'MinRpoDaysAllowed') IS NOT NULL
BEGIN
    ALTER TABLE [dbo].[VeeamO365Reports] DROP COLUMN [MinRpoDaysAllowed];
END
GO

IF COL_LENGTH('dbo.DeviceBackupReportObject', 'MinRpoDaysAllowed') IS NOT NULL
BEGIN
    ALTER TABLE [dbo].[DeviceBackupReportObject] DROP COLUMN [MinRpoDaysAllowed];
END
GO
");
    }
}
