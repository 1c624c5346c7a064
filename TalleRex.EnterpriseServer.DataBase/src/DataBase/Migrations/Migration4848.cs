/*
 * Creates the storage for PST eDiscovery search requests and connects it to the scheduler: a
 * requests table, an index on account and status, a scheduled task type with one SEARCH_REQUEST_ID
 * parameter, and two policy defaults stored as user settings for UserID 1. Every step is guarded
 * by an existence check, so a second run inserts nothing new. Down cannot undo any of it.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4848, "#14204: [Active Users] Add PST eDiscovery Search for user archives in Control Panel")]
    public class Migration4848 : Migration
    {
        public override void Up()
        {
            // Each GO ends a batch. The table must exist before a later batch builds its index,
            // and @TaskId and @TaskType exist only in the batch that declares them, so both
            // schedule inserts share that batch. Those two inserts give no column list, so their
            // values must follow the tables' column order. Deleting an ExchangeAccounts row
            // deletes its requests. CreatedBy has no cascade, so a referenced Users row cannot be
            // deleted. The counters start at 0, and 168 hours is 7 days, stored as text.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'PstEDiscoverySearchRequests')
BEGIN
CREATE TABLE [dbo].[PstEDiscoverySearchRequests]
(
    [Id]                  INT           IDENTITY(1,1) NOT NULL,
    [OrgItemId]           INT           NOT NULL,
    [AccountId]           INT           NOT NULL,
    [ArchiveIds]          NVARCHAR(MAX) NOT NULL,
    [Filters]             NVARCHAR(MAX) NOT NULL,
    [SendReportTo]        NVARCHAR(500) NOT NULL,
    [Status]              INT           NOT NULL,
    [CurrentArchiveIndex] INT           NOT NULL DEFAULT (0),
    [ResultFileName]      NVARCHAR(500) NULL,
    [ItemsScanned]        INT           NOT NULL DEFAULT (0),
    [ItemsMatched]        INT           NOT NULL DEFAULT (0),
    [CreatedBy]           INT           NOT NULL,
    [CreatedDate]         DATETIME2     NOT NULL DEFAULT SYSUTCDATETIME(),
    CONSTRAINT [PK_PstEDiscoverySearchRequests] PRIMARY KEY CLUSTERED ([Id] ASC),
    CONSTRAINT [FK_PstEDiscoverySearchRequests_ExchangeAccounts] FOREIGN KEY ([AccountId])
        REFERENCES [dbo].[ExchangeAccounts] ([AccountID]) ON DELETE CASCADE,
    CONSTRAINT [FK_PstEDiscoverySearchRequests_Users] FOREIGN KEY ([CreatedBy])
        REFERENCES [dbo].[Users] ([UserID])
)
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_PstEDiscoverySearchRequests_AccountId_Status')
BEGIN
CREATE INDEX [IX_PstEDiscoverySearchRequests_AccountId_Status]
    ON [dbo].[PstEDiscoverySearchRequests] ([AccountId], [Status])
END
GO

DECLARE
	@TaskId nvarchar(100) = 'SCHEDULE_TASK_EDISCOVERY_SEARCH',
	@TaskType nvarchar(500) = 'TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks.EDiscoverySearchTask, TalleRex.EnterpriseServer.Code',
	@RoleId int = 0

IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTasks] WHERE TaskID = @TaskId)
BEGIN
	INSERT INTO [dbo].[ScheduleTasks]
	VALUES(@TaskId, @TaskType, @RoleId, 0)
END

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = @TaskId AND ParameterID = 'SEARCH_REQUEST_ID')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES(@TaskId, 'SEARCH_REQUEST_ID', 'String', NULL, 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'EDiscoveryPolicy' AND [PropertyName] = N'LinkExpirationHours')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
	VALUES (1, N'EDiscoveryPolicy', N'LinkExpirationHours', N'168')
END

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'EDiscoveryPolicy' AND [PropertyName] = N'ResultFolderName')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
	VALUES (1, N'EDiscoveryPolicy', N'ResultFolderName', N'ediscovery-results')
END
GO
");
        }

        /// <summary>
        /// Rolling the database back below this version fails here, and the table, task and
        /// settings stay in place.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
