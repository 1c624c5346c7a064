/*
 * Prepares the database for moving audit-log rows into a separate database. It creates a
 * single-row state table that tracks the copy task's progress. It registers that task as an
 * administrator-only scheduled task with four default parameters, and seeds matching
 * AuditLogSettings rows in SystemSettings. Each step is guarded by an existence check, so running
 * the script again inserts nothing twice. No Schedule row is created, so nothing runs until one is
 * added. Down removes the table and the scheduler rows keyed by the task's TaskID.
 */
using TalleRex.EnterpriseServer.DataBase.Migrations;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// FluentMigrator orders migrations by this number and records it once applied, so Up runs after
/// 4770 and only once per database.
/// </summary>
[FluentMigrator.Migration(4771, "Add AuditLogMigrationState table, register and auto-schedule SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB (enabled on new installs, disabled on upgrades)")]
public class Migration4771 : FluentMigrator.Migration
{
	/// <summary>
	/// Steps run in script order, so the view-configuration row inserted in step 3 is deleted again
	/// by the DELETE near the end. After Up, the task has a ScheduleTasks row and parameters but no
	/// ScheduleTaskViewConfiguration row. The seed INSERT of Id 1 sits inside the table-creation
	/// block, so an existing table is left as found, with or without its control row. Rerunning Up
	/// after an admin has deleted a parameter or setting row puts that row back with its default.
	/// </summary>
	public override void Up()
	{
		// The batch size (5000), pause (2000 ms) and suffix defaults are written twice: once as
		// task parameters and once as AuditLogSettings values. ParameterOrder 1 to 3 keeps the
		// editable parameters in sequence, and 99 places _COMPLETED after them. The TaskType
		// string is an assembly-qualified name, with the class before the comma and the assembly
		// after it. It must match the class's real namespace, name and assembly for Type.GetType
		// to resolve it. The guards check TaskID and ParameterID only, so an existing row keeps
		// its RoleID or default value.
		base.Execute.Sql(@"

-- ============================================================
-- 1. AuditLogMigrationState tracking table
--    Idempotent: only created if it does not already exist.
-- ============================================================
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AuditLogMigrationState')
BEGIN
    CREATE TABLE [dbo].[AuditLogMigrationState]
    (
        -- Always a single row (Id = 1).
        [Id]                      INT           NOT NULL DEFAULT 1,

        -- State machine values:
        --   NotStarted   - task registered but never run
        --   Initialising - first run: creating new database, updating view/SP
        --   InProgress   - batch copy → verify → delete → shrink loop running
        --   Cutover      - all rows copied; synonym swap in progress
        --   Completed    - synonyms in place; TalleRex compacted; done
        --   Error        - batch verification failed; source rows safe; manual review needed
        [State]                   NVARCHAR(20)  NOT NULL DEFAULT 'NotStarted',

        -- Target database name, e.g. 'TalleRex_Audit_Log'.
        -- Derived on first run from the connection string + DB_SUFFIX parameter.
        -- Stored here so subsequent runs use the same name even if the parameter changes.
        [AuditLogDbName]          NVARCHAR(200) NULL,

        -- Highest AuditLog.Id successfully copied AND deleted from TalleRex
        -- during the current migration run. The next batch starts at Id > this value.
        [LastCopiedAuditLogId]    BIGINT        NOT NULL DEFAULT 0,

        -- Approximate rows remaining; updated after each batch for progress display.
        [AuditLogRowsRemaining]   BIGINT        NULL,

        [StartedUtc]              DATETIME2     NULL,
        [CompletedUtc]            DATETIME2     NULL,
        [LastErrorUtc]            DATETIME2     NULL,
        [LastErrorMessage]        NVARCHAR(MAX) NULL,

        CONSTRAINT [PK_AuditLogMigrationState] PRIMARY KEY ([Id])
    )

    -- Seed the single control row.
    INSERT INTO [dbo].[AuditLogMigrationState] ([Id]) VALUES (1)
END
GO

-- ============================================================
-- 2. Register the scheduled task.
--    TaskType uses the full .NET namespace required by
--    ServiceProviderExtensions.CreateInstance (Type.GetType).
--    The task is registered WITHOUT a Schedule row so it appears
--    in the UI as available but does not run until an admin
--    creates a schedule for it.
-- ============================================================
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTasks]
               WHERE [TaskID] = N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB')
BEGIN
    INSERT INTO [dbo].[ScheduleTasks] ([TaskID], [TaskType], [RoleID])
    VALUES (
        N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB',
        N'TalleRex.EnterpriseServer.Code.SchedulerTasks.MigrateAuditLogTask, TalleRex.EnterpriseServer.Code',
        1  -- Administrator only
    )
END
GO

-- ============================================================
-- 3. Task view configuration (Blazor discovers the razor
--    component by matching TaskId at runtime; this row keeps
--    the task visible in the scheduler task dropdown).
-- ============================================================
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskViewConfiguration]
               WHERE [TaskID] = N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskViewConfiguration]
        ([TaskID], [ConfigurationID], [Environment], [Description])
    VALUES (
        N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB',
        N'ASP_NET',
        N'ASP.NET',
        N'Migrate Audit Log to Separate Database'
    )
END
GO

-- ============================================================
-- 4. Task parameters (all have sensible defaults so the task
--    works immediately when an admin enables it without any
--    further configuration; all values are tunable per install).
-- ============================================================

-- BATCH_SIZE: rows copied per scheduler run.
-- Default 5000. Tune down for installs with very large
-- ExecutionLog blobs (up to 60 MB each) to avoid timeouts.
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters]
               WHERE [TaskID] = N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB'
                 AND [ParameterID] = N'BATCH_SIZE')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
        ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder])
    VALUES (N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB', N'BATCH_SIZE', N'Integer', N'5000', 1)
END
GO

-- BATCH_PAUSE_MS: milliseconds to pause between batches within
-- one scheduler run. Default 2000 (2 seconds). Increase on
-- heavily loaded servers to reduce I/O pressure.
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters]
               WHERE [TaskID] = N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB'
                 AND [ParameterID] = N'BATCH_PAUSE_MS')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
        ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder])
    VALUES (N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB', N'BATCH_PAUSE_MS', N'Integer', N'2000', 2)
END
GO

-- DB_SUFFIX: appended to the main database name to form the
-- target database name.  Default '_Audit_Log'.
-- Example: 'TalleRex' + '_Audit_Log' = 'TalleRex_Audit_Log'
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters]
               WHERE [TaskID] = N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB'
                 AND [ParameterID] = N'DB_SUFFIX')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
        ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder])
    VALUES (N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB', N'DB_SUFFIX', N'String', N'_Audit_Log', 3)
END
GO

-- _COMPLETED: managed exclusively by the task itself — never user-editable.
-- Set to 'true' when migration finishes.  The MigrateAuditLog Blazor component
-- reads this to show a danger banner and hide the parameter form.
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters]
               WHERE [TaskID] = N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB'
                 AND [ParameterID] = N'_COMPLETED')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
        ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder])
    VALUES (N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB', N'_COMPLETED', N'Boolean', N'false', 99)
END
GO

-- ============================================================
-- HOW TO QUERY AUDIT LOG AFTER MIGRATION
-- ============================================================
-- After migration completes, dbo.AuditLog in the TalleRex
-- database becomes a synonym pointing to the new database.
-- All application queries continue to work unchanged.
--
-- To read Audit Log records including decrypted ExecutionLog
-- (ALWAYS run this in the TalleRex database context —
-- the symmetric key and CYNEDEXDecryptBigData() function only
-- exist there; the synonym makes AuditLog accessible):
--
--   USE [TalleRex]
--   GO
--   EXEC dbo.OpenCYNEDEXKey
--   GO
--   SELECT  a.Id,
--           a.StartDate,
--           a.FinishDate,
--           a.SeverityId,
--           a.SourceName,
--           a.TaskName,
--           a.ItemName,
--           a.Username,
--           a.ExecutionLog        -- decrypted NVARCHAR(MAX)
--   FROM    dbo.AuditLogDecrypted AS a
--   WHERE   a.StartDate >= DATEADD(DAY, -7, GETUTCDATE())  -- example filter
--   ORDER BY a.Id DESC
--   GO
--   EXEC dbo.CloseCYNEDEXKey
--   GO
--
-- NOTE: Do NOT query TalleRex_Audit_Log directly for
-- ExecutionLog — the decryption key and CYNEDEXDecryptBigData()
-- only exist in the TalleRex database.  The AuditLogDecrypted
-- view (and the dbo.AuditLog synonym) handle the cross-database
-- access transparently.
-- ============================================================


-- 1. Remove the task from the Add-Schedule dropdown.
--    The task record itself stays so the new System Settings flow can still trigger it.
DELETE FROM [dbo].[ScheduleTaskViewConfiguration]
WHERE  [TaskID] = N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB'
GO

-- 2. Seed default AUDIT_LOG_SETTINGS rows so the new System Settings group has
--    sensible defaults the first time the page is loaded.  Each key is only
--    inserted if it does not already exist, so re-runs are safe.
IF NOT EXISTS (SELECT 1 FROM [dbo].[SystemSettings] WHERE [SettingsName] = N'AuditLogSettings' AND [PropertyName] = N'UseDedicatedAuditLogDb')
    INSERT INTO [dbo].[SystemSettings] ([SettingsName], [PropertyName], [PropertyValue])
    VALUES (N'AuditLogSettings', N'UseDedicatedAuditLogDb', N'False')

IF NOT EXISTS (SELECT 1 FROM [dbo].[SystemSettings] WHERE [SettingsName] = N'AuditLogSettings' AND [PropertyName] = N'AuditLogDbSuffix')
    INSERT INTO [dbo].[SystemSettings] ([SettingsName], [PropertyName], [PropertyValue])
    VALUES (N'AuditLogSettings', N'AuditLogDbSuffix', N'_Audit_Log')

IF NOT EXISTS (SELECT 1 FROM [dbo].[SystemSettings] WHERE [SettingsName] = N'AuditLogSettings' AND [PropertyName] = N'AuditLogBatchSize')
    INSERT INTO [dbo].[SystemSettings] ([SettingsName], [PropertyName], [PropertyValue])
    VALUES (N'AuditLogSettings', N'AuditLogBatchSize', N'5000')

IF NOT EXISTS (SELECT 1 FROM [dbo].[SystemSettings] WHERE [SettingsName] = N'AuditLogSettings' AND [PropertyName] = N'AuditLogBatchPauseMs')
    INSERT INTO [dbo].[SystemSettings] ([SettingsName], [PropertyName], [PropertyValue])
    VALUES (N'AuditLogSettings', N'AuditLogBatchPauseMs', N'2000')
GO
");
	}

	/// <summary>
	/// Rolls back by dropping the state table and deleting the task's Schedule, parameter,
	/// view-configuration and task rows, with the ScheduleTasks row deleted last. The
	/// AuditLogSettings rows in SystemSettings are not touched, so they survive a rollback, and a
	/// later Up leaves their values as they are.
	/// </summary>
	public override void Down()
	{
		// DROP TABLE IF EXISTS succeeds when the table is already gone, and a DELETE that matches
		// no rows just removes nothing, so Down also runs on a partly applied database. Deleting
		// from Schedule removes any schedules admins created for this task. Dropping the table
		// loses AuditLogDbName and LastCopiedAuditLogId, so rerunning Up recreates it with its
		// defaults: State NotStarted and LastCopiedAuditLogId 0.
		base.Execute.Sql(@"
DROP TABLE IF EXISTS [dbo].[AuditLogMigrationState]
GO
DELETE FROM [dbo].[Schedule]              WHERE [TaskID] = N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB'
GO
DELETE FROM [dbo].[ScheduleTaskParameters]  WHERE [TaskID] = N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB'
GO
DELETE FROM [dbo].[ScheduleTaskViewConfiguration] WHERE [TaskID] = N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB'
GO
DELETE FROM [dbo].[ScheduleTasks] WHERE [TaskID] = N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB'
GO
");
	}
}
