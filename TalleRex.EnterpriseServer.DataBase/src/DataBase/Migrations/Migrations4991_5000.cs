/*
 * Schema and seed-data migrations that FluentMigrator runs in version order, each Up emitting
 * T-SQL through Execute.Sql, with one migration also running C# code on the migration connection.
 * Most steps are wrapped in existence checks (IF NOT EXISTS, COL_LENGTH, a row count), so
 * rerunning an Up against a partly upgraded database skips work already done. Together they add a
 * hashed lookup column for public links, indexes, and permission rows. They also register
 * scheduled tasks with parameters and schedules, create a public suffix list table seeded from an
 * embedded copy, and create tables that record approvals and runs of guarded email actions. GO
 * splits the scripts into batches where a later statement depends on a schema change made by an
 * earlier one.
 */
using System;
using System.Data;
using FluentMigrator;
using TalleRex.EnterpriseServer.Code.DnsServers.External;

namespace TalleRex.EnterpriseServer.DataBase.Migrations {
    /// <summary>
    /// Adds LinkHash to PublicLinks, indexes it, and fills it with a hash of the decrypted Link
    /// value, so a link can be matched by its hash through the index.
    /// </summary>
    [Migration(4991, "#17500: PublicLinks.LinkHash - find a public link without decrypting every row")]
    public class Migration4991 : Migration {
        public override void Up() {
            // SQL Server compiles each batch before running it, so the index and the UPDATE must
            // sit in batches after the one that adds LinkHash, or they would fail to compile.
            // HASHBYTES with SHA2_256 yields 32 bytes, and CONVERT style 2 writes them as hex with
            // no 0x prefix: exactly 64 characters, the column width. The decrypting UPDATE sits
            // between OpenCYNEDEXKey and CloseCYNEDEXKey. The IS NULL filter makes a rerun hash
            // only rows still missing a value, and a NULL decrypted value leaves a NULL hash.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns
               WHERE [object_id] = OBJECT_ID(N'[dbo].[PublicLinks]')
                 AND [name] = N'LinkHash')
BEGIN
    ALTER TABLE [dbo].[PublicLinks]
        ADD [LinkHash] NVARCHAR(64) NULL
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes
               WHERE [object_id] = OBJECT_ID(N'[dbo].[PublicLinks]')
                 AND [name] = N'IX_PublicLinks_LinkHash')
BEGIN
    CREATE NONCLUSTERED INDEX [IX_PublicLinks_LinkHash] ON [dbo].[PublicLinks] ([LinkHash])
END
GO

EXEC dbo.OpenCYNEDEXKey

UPDATE [dbo].[PublicLinks]
SET [LinkHash] = CONVERT(NVARCHAR(64), HASHBYTES('SHA2_256', dbo.NewFieldDecrypt([Link])), 2)
WHERE [LinkHash] IS NULL

EXEC dbo.CloseCYNEDEXKey
");
        }

        public override void Down() {
            // Drops the index before the column because SQL Server refuses to drop a column that
            // an index still uses. Each step checks for existence, so Down also runs on a database
            // where only part of Up took effect.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.indexes
           WHERE [object_id] = OBJECT_ID(N'[dbo].[PublicLinks]')
             AND [name] = N'IX_PublicLinks_LinkHash')
BEGIN
    DROP INDEX [IX_PublicLinks_LinkHash] ON [dbo].[PublicLinks]
END
GO

IF EXISTS (SELECT * FROM sys.columns
           WHERE [object_id] = OBJECT_ID(N'[dbo].[PublicLinks]')
             AND [name] = N'LinkHash')
BEGIN
    ALTER TABLE [dbo].[PublicLinks]
        DROP COLUMN [LinkHash]
END
");
        }
    }

    [Migration(4992, "#17196 Devices grid: index ApplicationsDevices by DeviceId")]
    public class Migration4992 : Migration {
        public override void Up() {
            // The check matches this index name on this table, so a rerun skips creation. An index
            // on DeviceId under a different name would not be detected.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = N'IX_ApplicationsDevices_DeviceId' AND object_id = OBJECT_ID(N'[dbo].[ApplicationsDevices]'))
BEGIN
    CREATE NONCLUSTERED INDEX [IX_ApplicationsDevices_DeviceId] ON [dbo].[ApplicationsDevices] ([DeviceId] ASC)
END
GO
");
        }

        public override void Down() { }
    }

    [Migration(4993, "#15364: PeerPerm.EcommerceSubscriptionsRemoveAzure and the suspend-Azure-plan-after-cancel task")]
    public class Migration4993 : Migration {
        public override void Up() {
            // Deleting the existing rows for this page and control first lets the INSERT run again
            // without duplicates. Each peer role gets one row: access 50 when the owning user's
            // RoleID is 1, otherwise 0. The inner join skips roles whose OwnerUserId has no
            // matching Users row.
            Execute.Sql(@"
DELETE FROM [dbo].[PeerRoleModules] WHERE [Page] = N'Ecommerce' AND [Control] = N'subscriptions_remove_azure';

INSERT INTO [dbo].[PeerRoleModules] (PeerRoleId, Page, Control, AccessType)
SELECT R.[ID], N'Ecommerce', N'subscriptions_remove_azure', CASE WHEN U.[RoleID] = 1 THEN 50 ELSE 0 END
FROM [dbo].[PeerRoles] R
JOIN [dbo].[Users] U ON U.[UserID] = R.[OwnerUserId];
");
            // The task row and each parameter are checked separately, so a rerun adds only what is
            // missing. TaskType is built by joining two literals into one assembly-qualified type
            // name. The defaults are an empty NOTIFY_EMAIL and an ORGANIZATION_ITEM_ID of 0. No
            // Schedule row is created here.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_AZURE_PLAN_SUSPEND_AFTER_CANCEL')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_AZURE_PLAN_SUSPEND_AFTER_CANCEL',
        'TalleRex.EnterpriseServer.Code.SchedulerTasks.' +
        'AzurePlanSuspendAfterCancelTask, TalleRex.EnterpriseServer.Code', 0);
END

IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters
               WHERE TaskID = 'SCHEDULE_TASK_AZURE_PLAN_SUSPEND_AFTER_CANCEL'
                 AND ParameterID = 'NOTIFY_EMAIL')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_AZURE_PLAN_SUSPEND_AFTER_CANCEL', 'NOTIFY_EMAIL', 'String', '', 1);
END

IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters
               WHERE TaskID = 'SCHEDULE_TASK_AZURE_PLAN_SUSPEND_AFTER_CANCEL'
                 AND ParameterID = 'ORGANIZATION_ITEM_ID')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_AZURE_PLAN_SUSPEND_AFTER_CANCEL', 'ORGANIZATION_ITEM_ID', 'Int', '0', 2);
END
");
        }

        public override void Down() { }
    }

    [Migration(4994, "Story 17327: Public Suffix List table seeded from the shipped copy; Domain Policy options; weekly sync task")]
    public class Migration4994 : Migration {
        /// <summary>
        /// The three steps run in the order they are declared. Seeding has to come after table
        /// creation because it counts and inserts rows in that table.
        /// </summary>
        public override void Up() {
            // Content holds the full list text as nvarchar(max). Both rule counts default to 0,
            // and SyncedUtc defaults to the UTC time of the insert.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'PublicSuffixList')
BEGIN
	CREATE TABLE [dbo].[PublicSuffixList](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[Content] [nvarchar](max) NOT NULL,
		[ListVersion] [nvarchar](100) NULL,
		[ListCommit] [nvarchar](100) NULL,
		[IcannRuleCount] [int] NOT NULL CONSTRAINT [DF_PublicSuffixList_IcannRuleCount] DEFAULT ((0)),
		[PrivateRuleCount] [int] NOT NULL CONSTRAINT [DF_PublicSuffixList_PrivateRuleCount] DEFAULT ((0)),
		[SourceUrl] [nvarchar](500) NOT NULL,
		[IsEmbeddedSeed] [bit] NOT NULL CONSTRAINT [DF_PublicSuffixList_IsEmbeddedSeed] DEFAULT ((0)),
		[SyncedUtc] [datetime2](7) NOT NULL CONSTRAINT [DF_PublicSuffixList_SyncedUtc] DEFAULT (sysutcdatetime()),
		[SyncedBy] [nvarchar](256) NULL,
		CONSTRAINT [PK_PublicSuffixList] PRIMARY KEY CLUSTERED ([Id] ASC)
	)
END
GO");
            // Seed the embedded copy once, only while the table is still empty. The row is flagged IsEmbeddedSeed.
            Execute.WithConnection((connection, transaction) => SeedEmbeddedList(connection, transaction));

            // The three DomainPolicy settings are stored for UserID 1, and each insert is skipped
            // if that property already exists, so values changed since then are kept. The Schedule
            // row is inserted in the same block as the task row, so it is created only when the
            // task is first registered. If the task row already exists, no schedule is added.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DomainPolicy' AND [PropertyName] = N'PublicSuffixIncludePrivate')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
	VALUES (1, N'DomainPolicy', N'PublicSuffixIncludePrivate', N'True')
END
GO
IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DomainPolicy' AND [PropertyName] = N'PublicSuffixLocalAdditions')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
	VALUES (1, N'DomainPolicy', N'PublicSuffixLocalAdditions', N'')
END
GO
IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'DomainPolicy' AND [PropertyName] = N'PublicSuffixAutoSync')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
	VALUES (1, N'DomainPolicy', N'PublicSuffixAutoSync', N'False')
END
GO
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_PUBLIC_SUFFIX_LIST_SYNC')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
	VALUES ('SCHEDULE_TASK_PUBLIC_SUFFIX_LIST_SYNC', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.PublicSuffixListSyncTask, TalleRex.EnterpriseServer.Code', 1);

	INSERT INTO Schedule (
		TaskID, PackageID, ScheduleName, ScheduleTypeID,
		Interval, StartTime, LastRun, NextRun, Enabled, PriorityID,
		HistoriesNumber, MaxExecutionTime, MonthDay
	) VALUES (
		'SCHEDULE_TASK_PUBLIC_SUFFIX_LIST_SYNC',
		1,
		'Public Suffix List Sync',
		'Interval',
		86400,
		'03:00:00',
		NULL,
		DATEADD(HOUR, 1, GETDATE()),
		1,
		'Normal',
		10,
		30,
		0
	)
END
GO
");
        }

        /// <summary>
        /// Runs inside the migration's transaction, so the count and the insert see the table
        /// created just before. Any existing row, seeded or synced, stops the seed, so a database
        /// that already holds a list keeps it. Otherwise the embedded text is parsed for its
        /// version, commit and ICANN and private rule counts, and one row is stored with
        /// IsEmbeddedSeed set to 1.
        /// </summary>
        private static void SeedEmbeddedList(IDbConnection connection, IDbTransaction transaction) {
            using (var countCommand = connection.CreateCommand()) {
                // SqlClient rejects a command on a connection with a pending local transaction
                // unless the command is enlisted in that transaction.
                countCommand.Transaction = transaction;
                countCommand.CommandText = "SELECT COUNT(*) FROM [dbo].[PublicSuffixList]";

                // ExecuteScalar returns the count as an object, and Convert.ToInt32 turns it into
                // an int for the comparison.
                if (Convert.ToInt32(countCommand.ExecuteScalar()) > 0) {
                    return;
                }
            }

            var content = PublicSuffixRules.ReadEmbeddedList();
            var snapshot = PublicSuffixRules.Parse(content);

            using var command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText =
                "INSERT INTO [dbo].[PublicSuffixList] ([Content], [ListVersion], [ListCommit], [IcannRuleCount], [PrivateRuleCount], [SourceUrl], [IsEmbeddedSeed], [SyncedBy]) " +
                "VALUES (@Content, @ListVersion, @ListCommit, @IcannRuleCount, @PrivateRuleCount, @SourceUrl, 1, N'shipped with the product')";

            AddParameter(command, "@Content", DbType.String, content);
            AddParameter(command, "@ListVersion", DbType.String, snapshot.Version);
            AddParameter(command, "@ListCommit", DbType.String, snapshot.Commit);
            AddParameter(command, "@IcannRuleCount", DbType.Int32, snapshot.IcannRuleCount);
            AddParameter(command, "@PrivateRuleCount", DbType.Int32, snapshot.PrivateRuleCount);
            // Records the public list's download address as the row's source, even though the
            // stored content comes from the embedded copy.
            AddParameter(command, "@SourceUrl", DbType.String, "https://publicsuffix.org/list/public_suffix_list.dat");

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Builds a typed parameter through the IDbCommand interface, so no provider-specific type
        /// is needed. A null value becomes DBNull.Value, because ADO.NET treats a parameter whose
        /// Value is null as not supplied, while DBNull stores SQL NULL, which ListVersion and
        /// ListCommit allow.
        /// </summary>
        private static void AddParameter(IDbCommand command, string name, DbType type, object value) {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = type;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        public override void Down() { }
    }

    [Migration(4995, "#17341. [SOC Email] Guarded actions: approval records for high-tier email actions and the execution log (idempotency, before-state, audit)")]
    public class Migration4995 : Migration {
        /// <summary>
        /// Both tables are keyed for lookup on ItemId, Action and TargetHash. Target is
        /// nvarchar(max), which cannot be an index key, so the indexes use the 64-character
        /// TargetHash instead. Each table has a plain index plus a filtered unique index that
        /// covers only rows in the listed statuses, so a row that leaves those statuses stops
        /// blocking new ones. Both cascade-delete with their ExchangeOrganizations row. Approval
        /// requests default to Status 1. ExpiresAtUtc and the execution Status have no default and
        /// must be supplied.
        /// </summary>
        public override void Up() {
            Execute.Sql(@"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'EmailActionApprovalRequest')
BEGIN
	CREATE TABLE [dbo].[EmailActionApprovalRequest](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ItemId] [int] NOT NULL,
		[Action] [nvarchar](128) NOT NULL,
		[Target] [nvarchar](max) NOT NULL,
		[TargetHash] [nvarchar](64) NOT NULL,
		[Summary] [nvarchar](max) NOT NULL,
		[Status] [tinyint] NOT NULL CONSTRAINT [DF_EmailActionApprovalRequest_Status] DEFAULT ((1)),
		[RequestedBy] [nvarchar](256) NULL,
		[RequestedByUserId] [int] NULL,
		[CwTicketId] [int] NULL,
		[CreatedDateUtc] [datetime2](7) NOT NULL CONSTRAINT [DF_EmailActionApprovalRequest_CreatedDateUtc] DEFAULT (sysutcdatetime()),
		[UpdatedDateUtc] [datetime2](7) NOT NULL CONSTRAINT [DF_EmailActionApprovalRequest_UpdatedDateUtc] DEFAULT (sysutcdatetime()),
		[ExpiresAtUtc] [datetime2](7) NOT NULL,
		[DecidedByUserId] [int] NULL,
		[DecidedDateUtc] [datetime2](7) NULL,
		[DecisionComment] [nvarchar](max) NULL,
		[ConsumedAtUtc] [datetime2](7) NULL,
	 CONSTRAINT [PK_EmailActionApprovalRequest] PRIMARY KEY CLUSTERED
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[EmailActionApprovalRequest] WITH CHECK ADD CONSTRAINT [FK_EmailActionApprovalRequest_ExchangeOrganizations] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
	ON DELETE CASCADE
	ALTER TABLE [dbo].[EmailActionApprovalRequest] CHECK CONSTRAINT [FK_EmailActionApprovalRequest_ExchangeOrganizations]

	CREATE NONCLUSTERED INDEX [IX_EmailActionApprovalRequest_Item_Action_Target] ON [dbo].[EmailActionApprovalRequest]
	(
		[ItemId] ASC,
		[Action] ASC,
		[TargetHash] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]

	-- One pending request per (organization, action, target): a second ask for the same thing gets the first request back.
	CREATE UNIQUE NONCLUSTERED INDEX [UX_EmailActionApprovalRequest_Pending] ON [dbo].[EmailActionApprovalRequest]
	(
		[ItemId] ASC,
		[Action] ASC,
		[TargetHash] ASC
	) WHERE ([Status] = 1) ON [PRIMARY]
END
GO

IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'GuardedActionExecution')
BEGIN
	CREATE TABLE [dbo].[GuardedActionExecution](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ItemId] [int] NOT NULL,
		[Action] [nvarchar](128) NOT NULL,
		[Target] [nvarchar](max) NOT NULL,
		[TargetHash] [nvarchar](64) NOT NULL,
		[Status] [tinyint] NOT NULL,
		[Channel] [nvarchar](32) NOT NULL,
		[CallerUserId] [int] NOT NULL,
		[CallerName] [nvarchar](256) NULL,
		[CallerClientId] [nvarchar](256) NULL,
		[Tier] [tinyint] NOT NULL,
		[ApprovalId] [int] NULL,
		[CwTicketId] [int] NULL,
		[BeforeState] [nvarchar](max) NULL,
		[Result] [nvarchar](max) NULL,
		[CreatedDateUtc] [datetime2](7) NOT NULL CONSTRAINT [DF_GuardedActionExecution_CreatedDateUtc] DEFAULT (sysutcdatetime()),
		[CompletedDateUtc] [datetime2](7) NULL,
	 CONSTRAINT [PK_GuardedActionExecution] PRIMARY KEY CLUSTERED
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[GuardedActionExecution] WITH CHECK ADD CONSTRAINT [FK_GuardedActionExecution_ExchangeOrganizations] FOREIGN KEY([ItemId])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
	ON DELETE CASCADE
	ALTER TABLE [dbo].[GuardedActionExecution] CHECK CONSTRAINT [FK_GuardedActionExecution_ExchangeOrganizations]

	CREATE NONCLUSTERED INDEX [IX_GuardedActionExecution_Item_Action_Target] ON [dbo].[GuardedActionExecution]
	(
		[ItemId] ASC,
		[Action] ASC,
		[TargetHash] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]

	-- At most one live run (Started or Succeeded) per organization + action + target: the idempotency guarantee holds under concurrency.
	CREATE UNIQUE NONCLUSTERED INDEX [UX_GuardedActionExecution_Live] ON [dbo].[GuardedActionExecution]
	(
		[ItemId] ASC,
		[Action] ASC,
		[TargetHash] ASC
	) WHERE ([Status] IN (1, 2)) ON [PRIMARY]
END
GO");
        }

        public override void Down() { }
    }

    [Migration(4996, "Epic 17325: MCP server policy - IndicatorOnlyActions column (egress fence actions per server) on McpServers and OrganizationMcpServers")]
    public class Migration4996 : Migration {
        public override void Up() {
            // COL_LENGTH returns NULL when the column is absent, so a rerun skips a column already
            // added. The same column goes on both server tables.
            Execute.Sql(@"
IF COL_LENGTH('dbo.McpServers', 'IndicatorOnlyActions') IS NULL
    ALTER TABLE [dbo].[McpServers] ADD [IndicatorOnlyActions] NTEXT NULL
GO

IF COL_LENGTH('dbo.OrganizationMcpServers', 'IndicatorOnlyActions') IS NULL
    ALTER TABLE [dbo].[OrganizationMcpServers] ADD [IndicatorOnlyActions] NTEXT NULL
GO");
        }

        public override void Down() { }
    }

    [Migration(4997, "Epic 17325: daily retention purge of the guarded email action records (approvals 90 days, runs 90 days, succeeded runs 180 days)")]
    public class Migration4997 : Migration {
        public override void Up() {
            // The task, each parameter and the schedule are checked separately. The new schedule
            // gets its own ScheduleParameters rows with the same values as the task defaults (90,
            // 180 and 500). SCOPE_IDENTITY must be read directly after the Schedule insert,
            // because it returns the last identity created in this scope. Those rows are added
            // only together with a new schedule, so an existing schedule keeps its values.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_GUARDED_ACTION_RETENTION')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
	VALUES ('SCHEDULE_TASK_GUARDED_ACTION_RETENTION', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.GuardedActionRetentionTask, TalleRex.EnterpriseServer.Code', 1);
END
GO
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_GUARDED_ACTION_RETENTION' AND ParameterID = 'FAILED_RETENTION_DAYS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
	VALUES ('SCHEDULE_TASK_GUARDED_ACTION_RETENTION', 'FAILED_RETENTION_DAYS', 'Integer', '90', 1);
END
GO
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_GUARDED_ACTION_RETENTION' AND ParameterID = 'SUCCEEDED_RETENTION_DAYS')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
	VALUES ('SCHEDULE_TASK_GUARDED_ACTION_RETENTION', 'SUCCEEDED_RETENTION_DAYS', 'Integer', '180', 2);
END
GO
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_GUARDED_ACTION_RETENTION' AND ParameterID = 'BATCH_SIZE')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
	VALUES ('SCHEDULE_TASK_GUARDED_ACTION_RETENTION', 'BATCH_SIZE', 'Integer', '500', 3);
END
GO
IF NOT EXISTS (SELECT * FROM dbo.Schedule WHERE TaskID = 'SCHEDULE_TASK_GUARDED_ACTION_RETENTION')
BEGIN
	INSERT INTO Schedule (
		TaskID, PackageID, ScheduleName, ScheduleTypeID,
		Interval, StartTime, LastRun, NextRun, Enabled, PriorityID,
		HistoriesNumber, MaxExecutionTime, MonthDay
	) VALUES (
		'SCHEDULE_TASK_GUARDED_ACTION_RETENTION',
		1,
		'Guarded Action Records Retention',
		'Interval',
		86400,
		'03:30:00',
		NULL,
		DATEADD(HOUR, 1, GETDATE()),
		1,
		'Normal',
		10,
		30,
		0
	)

	DECLARE @ScheduleID int = SCOPE_IDENTITY()
	INSERT INTO ScheduleParameters (ScheduleID, ParameterID, ParameterValue)
	VALUES (@ScheduleID, 'FAILED_RETENTION_DAYS', '90'),
	       (@ScheduleID, 'SUCCEEDED_RETENTION_DAYS', '180'),
	       (@ScheduleID, 'BATCH_SIZE', '500')
END
GO
");
        }

        public override void Down() { }
    }

    [Migration(4998, "#16738 #16739 SharePoint Online Storage Monitor scheduled task")]
    public class Migration4998 : Migration {
        public override void Up() {
            // All three parameter inserts sit inside the task's IF block, so they are added only
            // when the task row is new. A database that already has the task gets none of the
            // missing parameters. The task is registered without a Schedule row. The defaults are
            // ITEM_ID 0, NOTIFICATION_PERCENTAGE 80 and an empty EMAIL.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_SHAREPOINT_ONLINE_STORAGE_MONITOR')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_SHAREPOINT_ONLINE_STORAGE_MONITOR', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.SharePointOnlineStorageMonitorTask, TalleRex.EnterpriseServer.Code', 1);

    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_SHAREPOINT_ONLINE_STORAGE_MONITOR', 'ITEM_ID', 'Integer', '0', 1);

    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_SHAREPOINT_ONLINE_STORAGE_MONITOR', 'NOTIFICATION_PERCENTAGE', 'Integer', '80', 2);

    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_SHAREPOINT_ONLINE_STORAGE_MONITOR', 'EMAIL', 'String', '', 3);
END
GO
");
        }

        public override void Down() { }
    }
}
