/*
 * Sets up storage for Azure backup reporting: two quotas in the MicrosoftOnlineServices group,
 * three per-user report settings on Users, a table of protected items with a child table of their
 * recovery points, and an import task with its view row. Every step is guarded by an existence
 * check, so a rerun adds only what is missing. The recovery point table is created after the
 * protected item table because its foreign key references that table.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3039, "#1903: Azure Backups")]
	public class Migration3039 : Migration
	{
		/// <summary>
		/// Each quota takes the next QuotaOrder after the highest among quotas named like 'Mos%'.
		/// If that highest is 40, the first insert gets 41, and the second, which now sees 41, gets
		/// 42. With no such quota, MAX yields NULL and so does the order. GroupId is looked up by
		/// group name and is NULL when no group matches.
		/// </summary>
		public override void Up()
		{
			// Repeating DECLARE @QuotaName is legal only because GO starts a new batch, ending the
			// earlier variable's scope. Adding a NOT NULL column with a DEFAULT fills existing
			// Users rows with that value, 1 for the enabled flag and 15 for the result flag, while
			// the nullable e-mail column stays NULL. ON DELETE CASCADE removes a protected item's
			// recovery points along with it. A ServiceItems row cannot be deleted while protected
			// items reference its ItemId.
			Execute.Sql(
@"DECLARE @QuotaName nvarchar(100)= 'Mos.AzureBackupReportEnabled'
IF NOT EXISTS(SELECT TOP 1 1 FROM Quotas WHERE QuotaName=@QuotaName)
BEGIN
	DECLARE @QuotaId int = 1100
	DECLARE @QuotaTypeId int =1
	DECLARE @QuotaOrder int = (SELECT MAX(QuotaOrder)+1 FROM Quotas WHERE quotaName like 'Mos%')
	DECLARE @GroupId int = (SELECT GroupId FROM ResourceGroups WHERE GroupName = 'MicrosoftOnlineServices')

	INSERT INTO [dbo].[Quotas]
           ([QuotaID]
           ,[GroupID]
           ,[QuotaOrder]
           ,[QuotaName]
           ,[QuotaDescription]
           ,[QuotaTypeID]
           ,[ServiceQuota]
           ,[ItemTypeID]
           ,[HideQuota]
           ,[Editor])
     VALUES
           (@QuotaId
           ,@GroupId
           ,@QuotaOrder
           ,@QuotaName
           ,'Transport Rules per Organization'
           ,@QuotaTypeId
           ,0
           ,NULL
           ,NULL
           ,NULL)
END
GO

DECLARE @QuotaName nvarchar(100)= 'Mos.AzureBackupSettingsOverride'
IF NOT EXISTS(SELECT TOP 1 1 FROM Quotas WHERE QuotaName=@QuotaName)
BEGIN
	DECLARE @QuotaId int = 1110
	DECLARE @QuotaTypeId int =1
	DECLARE @QuotaOrder int = (SELECT MAX(QuotaOrder)+1 FROM Quotas WHERE quotaName like 'Mos%')
	DECLARE @GroupId int = (SELECT GroupId FROM ResourceGroups WHERE GroupName = 'MicrosoftOnlineServices')

	INSERT INTO [dbo].[Quotas]
           ([QuotaID]
           ,[GroupID]
           ,[QuotaOrder]
           ,[QuotaName]
           ,[QuotaDescription]
           ,[QuotaTypeID]
           ,[ServiceQuota]
           ,[ItemTypeID]
           ,[HideQuota]
           ,[Editor])
     VALUES
           (@QuotaId
           ,@GroupId
           ,@QuotaOrder
           ,@QuotaName
           ,'Transport Rules per Organization'
           ,@QuotaTypeId
           ,0
           ,NULL
           ,NULL
           ,NULL)
END
GO

IF NOT EXISTS(SELECT * FROM sys.columns 
        WHERE [name] = N'AzureBackupReportNotificationEmail' AND [object_id] = OBJECT_ID(N'Users'))
BEGIN
	ALTER TABLE [dbo].[Users] ADD [AzureBackupReportNotificationEmail] nvarchar(max);
END
GO

IF NOT EXISTS(SELECT * FROM sys.columns 
        WHERE [name] = N'AzureBackupReportNotificationEnabled' AND [object_id] = OBJECT_ID(N'Users'))
BEGIN
	ALTER TABLE [dbo].[Users] ADD [AzureBackupReportNotificationEnabled] bit NOT NULL DEFAULT(1);
END
GO


IF NOT EXISTS(SELECT * FROM sys.columns 
        WHERE [name] = N'AzureBackupReportResultFlag' AND [object_id] = OBJECT_ID(N'Users'))
BEGIN
	ALTER TABLE [dbo].[Users] ADD [AzureBackupReportResultFlag] int NOT NULL DEFAULT(15);
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureBackupsProtectedItems')
BEGIN
	CREATE TABLE [dbo].[AzureBackupsProtectedItems](
        [Id] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
        [ItemId] int NOT NULL,
        [AzureId] nvarchar(1024) NOT NULL,
        [AzureVaultId] nvarchar(1024) NOT NULL,
        [Name] nvarchar(1024) NOT NULL,
        [Type] [int] NOT NULL,
        [RecoveryPointLatest] datetime NULL,
        [RecoveryPointOldest] datetime NULL,
        [RecoveryPointTotal] int NULL,
        [DiskRecoveryPointLatest] datetime NULL,
        [DiskRecoveryPointOldest] datetime NULL,
        [DiskRecoveryPointTotal] int NULL,
        [CreatedAt] datetime NOT NULL,
        [LastBackupStatus] int NOT NULL,
        [LastBackupTime] DateTime NULL,
        [Result] int NOT NULL,
        [Category] int NOT NULL,
        [StatusCode] int NOT NULL,
        [MaxLastSeenDaysCount] int NOT NULL,
        [MinCopiesCount] int NOT NULL,
        [MinRestorePointsCount] int NOT NULL,
        FOREIGN KEY (ItemId) REFERENCES ServiceItems(ItemId)
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureBackupsProtectedItemRecoveryPoints')
BEGIN
	CREATE TABLE [dbo].[AzureBackupsProtectedItemRecoveryPoints](
        [Id] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
        [ProtectedItemId] int NOT NULL,
        [Date] datetime NOT NULL,
        [Consistency] bit NOT NULL,
        FOREIGN KEY (ProtectedItemId) REFERENCES AzureBackupsProtectedItems(Id) ON DELETE CASCADE
	)
END
GO

IF NOT EXISTS (SELECT * FROM ScheduleTasks WHERE TaskId='SCHEDULE_TASK_AZURE_BACKUPS_IMPORT')
BEGIN
	INSERT INTO ScheduleTasks
	VALUES('SCHEDULE_TASK_AZURE_BACKUPS_IMPORT', 'TalleRex.EnterpriseServer.AzureBackupsImportTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM ScheduleTaskViewConfiguration WHERE TaskId='SCHEDULE_TASK_AZURE_BACKUPS_IMPORT')
BEGIN
	INSERT INTO ScheduleTaskViewConfiguration
	VALUES('SCHEDULE_TASK_AZURE_BACKUPS_IMPORT', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/EmptyView.ascx')
END
GO
");
		}
		/// <summary>
		/// Down is empty, so a rollback leaves the quotas, columns, tables and task rows.
		/// </summary>
		public override void Down()
		{
		}
	}
}
