/*
 * Creates tables for Microsoft 365 backup data and replaces the backup report mail templates. The
 * tables hold jobs per device, their sessions, session logs, backed-up objects, per-session object
 * results and per-device reports. Each table is created only if missing, in an order where every
 * foreign key points at a table already made, and Device must already exist. Deleting a device
 * cascades through its jobs and their sessions, logs and objects, and removes its reports. The
 * templates only overwrite existing UserSettings rows, and Down refuses to roll back.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Cascades run from Device to VeeamO365Jobs, then to VeeamO365JobSessions and on to
	/// VeeamO365JobSessionLogs. A second chain runs from VeeamO365Jobs to VeeamO365Objects and on
	/// to VeeamO365JobSessionObjects through ObjectId. VeeamO365Reports hangs off Device alone,
	/// with no link to jobs. So deleting one job removes its objects and, through them, the
	/// session-object rows linked to those objects.
	/// </summary>
	[Migration(3361, "#10457: Integrate Microsoft 365 Backups into Veeam Dashboard - 2")]
	public class Migration3361 : Migration
	{
		/// <summary>
		/// Both templates fill #Name# placeholders and repeat blocks inside ad:foreach, per user
		/// and per record. The HTML gives each user a VM table of 11 columns at 9.09% width each
		/// (11 × 9.09 ≈ 100) and an O365 table of 7 columns at 14.28% each (7 × 14.28 ≈ 100). The
		/// final UPDATEs have no UserId filter, so every SettingsBackupReportEmailTemplate row with
		/// those property names gets the new body. Where no such row exists, nothing is written.
		/// </summary>
		public override void Up()
		{
			// GO puts each CREATE in its own batch. The DECLAREs and both UPDATEs come after the
			// last GO because T-SQL variables live for one batch only. In
			// VeeamO365JobSessionObjects, ObjectId may be null, so a result row can exist without
			// an object row and keeps its own type, name and Veeam id. Its SessionId key has no ON
			// DELETE CASCADE, so a session cannot be deleted while such rows point at it. Quotes
			// are unescaped twice: C# turns "" into " and SQL turns '' into ', so
			// title=''#Record.ResultReason#'' is stored as title='#Record.ResultReason#'.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'VeeamO365Jobs')
BEGIN
	CREATE TABLE [dbo].[VeeamO365Jobs](
		[Id] [int] IDENTITY(1, 1) NOT NULL PRIMARY KEY,
		[DeviceId] [int] NOT NULL,
		[VeeamId] [uniqueidentifier] NOT NULL,
		[Name] nvarchar(512) NOT NULL,
		[DeltedAt] datetime NULL,
		FOREIGN KEY (DeviceId) REFERENCES Device (Id) ON DELETE CASCADE
	);
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'VeeamO365JobSessions')
BEGIN
	CREATE TABLE [dbo].[VeeamO365JobSessions](
		[Id] [int] IDENTITY(1, 1) NOT NULL PRIMARY KEY,
		[VeeamId] [uniqueidentifier] NOT NULL,
		[StartDateUtc] datetime NULL,
		[EndDateUtc] datetime NULL,
		[Status] [int] NOT NULL,
		[JobId] [int] NOT NULL,
		FOREIGN KEY (JobId) REFERENCES VeeamO365Jobs (Id) ON DELETE CASCADE
	);
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'VeeamO365JobSessionLogs')
BEGIN
	CREATE TABLE [dbo].VeeamO365JobSessionLogs(
		[Id] [int] IDENTITY(1, 1) NOT NULL PRIMARY KEY,
		[VeeamId] [uniqueidentifier] NOT NULL,
		[StartDateUtc] datetime NULL,
		[EndDateUtc] datetime NULL,
		[Title] nvarchar(1024) NOT NULL,
		[SessionId] [int] NOT NULL,
		FOREIGN KEY (SessionId) REFERENCES VeeamO365JobSessions (Id) ON DELETE CASCADE
	);
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'VeeamO365Objects')
BEGIN
	CREATE TABLE [dbo].VeeamO365Objects(
		[Id] [int] IDENTITY(1, 1) NOT NULL PRIMARY KEY,
		[VeeamId] nvarchar(2048) NOT NULL,
		[Type] [int] NOT NULL,
		[Name] nvarchar(512) NOT NULL,
		[JobId] [int] NOT NULL,
		[DeltedAt] datetime NULL,
		FOREIGN KEY (JobId) REFERENCES VeeamO365Jobs (Id) ON DELETE CASCADE
	);
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'VeeamO365JobSessionObjects')
BEGIN
	CREATE TABLE [dbo].VeeamO365JobSessionObjects(
		[Id] [int] IDENTITY(1, 1) NOT NULL PRIMARY KEY,
		[ObjectId] int NULL,
		[SessionId] [int] NOT NULL,
		[Status] [int] NOT NULL,
		[ObjectType] int NOT NULL,
		[ObjectName] nvarchar(512) NOT NULL,
		[VeeamObjectId] nvarchar(2048) NOT NULL,
		FOREIGN KEY (SessionId) REFERENCES VeeamO365JobSessions (Id),
		FOREIGN KEY (ObjectId) REFERENCES VeeamO365Objects (Id) ON DELETE CASCADE
	);
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'VeeamO365Reports')
BEGIN
	CREATE TABLE [dbo].VeeamO365Reports(
		[Id] [int] IDENTITY(1, 1) NOT NULL PRIMARY KEY,
		[CreatedAt] datetime NOT NULL,
		[ObjectType] int NOT NULL,
		[ObjectName] nvarchar(512) NOT NULL,
		[VeeamObjectId] nvarchar(2048) NOT NULL,
		[Category] int NOT NULL,
		[Result] [int] NOT NULL,
		[MaxLastSeenDaysCount] [int] NOT NULL,
		[LastSeenDate] datetime NULL,
		[DeviceId] [int] NOT NULL,
		[LastSeenDaysCount] [int] NULL,
		FOREIGN KEY (DeviceId) REFERENCES Device (Id) ON DELETE CASCADE
	);
END
GO

  DECLARE @failedChargesTemplateText nvarchar(max) = N'Veeam Backup Report
	Date: #Date#
	Result: #Result#
	<ad:foreach collection=""""#Users#"""" var=""""User"""" index=""""i"""">
	#User.Name# VM''s:
	Device, VM, Success Copies Count, Warning Copies Count, Error Copies Count, Last Backup Date, Number Of Days Since Last Seen, Result, Result Reason, Reason, Notes, Status
	<ad:foreach collection=""""#Records#"""" var=""""Record"""" index=""""j"""">
		#Record.DeviceName#, #Record.ObjectName#, #Record.SuccessCopiesCount#, #Record.WarningCopiesCount#, #Record.ErrorCopiesCount#, #Record.LastBackupDate#, #Record.NumberOfDaysSinceLastSeen#, #Record.Result#, #Record.ResultReason#, #Record.Reason#, #Record.Notes#, #Record.Status#
	</ad:foreach>
	#User.Name# O365 objects:
	Device, Object Type, Object Name, Result, Result Reason, Last Backup Date, Last Seen Days
	<ad:foreach collection=""""#Records#"""" var=""""Record"""" index=""""j"""">
		#Record.DeviceName#, #Record.ObjectType#, #Record.ObjectName#, #Record.ResultStr#, #Record.CategoryStr#, #Record.LastBackupDate#, #Record.LastSeenDaysCountStr#
	</ad:foreach>
	</ad:foreach>';

DECLARE @failedChargesTemplateHtml nvarchar(max) = N'<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
	<title>Failed Charges</title>
	<style type=""text/css"">
		.Summary { background-color: ##ffffff; padding: 5px; }
		.Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
		.Summary A { color: ##0153A4; }
		.Summary { font-family: Tahoma; font-size: 9pt; }
		.Summary H1 { font-size: 1.7em; color: ##1F4978; border-bottom: dotted 3px ##efefef; }
		.Summary H2 { font-size: 1.3em; color: ##1F4978; } 
		.Summary TABLE { border: solid 1px ##e5e5e5; }
		.Summary TH,
		.Summary TD.Label { padding: 5px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; }
		.Summary TD { padding: 8px; font-size: 9pt; }
		.Summary UL LI { font-size: 1.1em; font-weight: bold; }
		.Summary UL UL LI { font-size: 0.9em; font-weight: normal; }
	</style>
</head>
<body>
<div class=""Summary"">
<a name=""top""></a>
<div class=""Header"">
	<p>
		<h1>Veeam Backup Report</h1>
		Date: #Date# <br/>
		Result: #Result#
	</p>
	<ad:foreach collection=""#Users#"" var=""User"" index=""i"">
		<h2>#User.Name#:</h2>
		<table style=""width:90%;"">
			<tbody>
				<tr>
					<td style=""width:9.09%""><b>Device</b></td>
					<td style=""width:9.09%""><b>VM</b></td>
					<td style=""width:9.09%""><b>Success Copies Count</b></td>
					<td style=""width:9.09%""><b>Warning Copies Count</b></td>
					<td style=""width:9.09%""><b>Error Copies Count</b></td>
					<td style=""width:9.09%""><b>Last Backup Date</b></td>
					<td style=""width:9.09%""><b>Number Of Days Since Last Seen</b></td>
					<td style=""width:9.09%""><b>Result</b></td>
					<td style=""width:9.09%""><b>Reason</b></td>
					<td style=""width:9.09%""><b>Notes</b></td>
					<td style=""width:9.09%""><b>Status</b></td>
				</tr>
				<ad:foreach collection=""#User.Records#"" var=""Record"" index=""j"">
					<tr>
						<td>#Record.DeviceName#</td>
						<td>#Record.ObjectName#</td>
						<td>#Record.SuccessCopiesCount#</td>
						<td>#Record.WarningCopiesCount#</td>
						<td>#Record.ErrorCopiesCount#</td>
						<td>#Record.LastBackupDate#</td>
						<td>#Record.NumberOfDaysSinceLastSeen#</td>
						<td title=''#Record.ResultReason#''>#Record.Result#</td>
						<td>#Record.Reason#</td>
						<td>#Record.Notes#</td>
						<td>#Record.Status#</td>
					</tr>
				</ad:foreach>
			</tbody>
		</table>

		<h2>#User.Name# O365 objects:</h2>
		<table style=""width:90%;"">		
			<tbody>
					<tr>
						<td style=""width:14.28%""><b>Device</b></td>
						<td style=""width:14.28%""><b>Object Type</b></td>
						<td style=""width:14.28%""><b>Object Name</b></td>
						<td style=""width:14.28%""><b>Result</b></td>
						<td style=""width:14.28%""><b>Result Reason</b></td>
						<td style=""width:14.28%""><b>Last Backup Date</b></td>
						<td style=""width:14.28%""><b>Last Seen Days</b></td>
					</tr>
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
	</ad:foreach>
</div>
</div>
</body>';
UPDATE UserSettings SET PropertyValue=@failedChargesTemplateHtml WHERE SettingsName='SettingsBackupReportEmailTemplate' AND PropertyName='HtmlBody';
UPDATE UserSettings SET PropertyValue=@failedChargesTemplateText WHERE SettingsName='SettingsBackupReportEmailTemplate' AND PropertyName='TextBody';
");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
