/*
 * Registers a statistics provider, its default service settings, and a log import scheduled task
 * with two parameters, using two Execute.Sql scripts. Every block is guarded by an existence
 * check, so running Up again inserts nothing new. The task guard checks only TaskID, so a task
 * that already exists gets neither parameter added. LOG_HOURS_OFFSET defaults to '-24', and both
 * parameters are typed String. Down throws, so there is no rollback.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Registers the Matomo Log Analytics statistics provider.
    ///
    /// Adds:
    /// - Provider row (GroupID=8)
    /// - 14 ServiceDefaultProperties (service settings panel fields + StatisticsURL)
    /// - ScheduleTask + 2 ScheduleTaskParameters (log import task)
    /// </summary>
    [Migration(4660, "Add Matomo Log Analytics statistics provider")]
    public class Migration4660 : Migration
    {
        /// <summary>
        /// The provider guard checks the name, but the insert uses the fixed ProviderID 162, which
        /// every property row then references. The property guard tests only MatomoUrl, so the
        /// fourteen defaults go in together or not at all. Those INSERTs name no columns, so their
        /// values depend on the table's column order of provider, property name and value.
        /// StatisticsURL is stored with its bracketed tokens, such as [MatomoUrl], [site_id] and
        /// [viewer_token_auth], left as literal text.
        /// </summary>
        public override void Up()
        {
            // Provider registration
            Execute.Sql(@"
IF NOT EXISTS (SELECT NULL FROM [dbo].[Providers] WHERE [ProviderName] = N'Matomo')
BEGIN
    INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery])
    VALUES (162, 8, N'Matomo', N'Matomo Log Analytics',
            N'TalleRex.Core.Providers.Statistics.Matomo.MatomoProvider, TalleRex.Core.Providers.Statistics.Matomo',
            N'MatomoStatistics', NULL)
END
GO

IF NOT EXISTS (SELECT NULL FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 162 AND [PropertyName] = N'MatomoUrl')
BEGIN
    INSERT [dbo].[ServiceDefaultProperties] VALUES (162, N'MatomoUrl',        N'https://matomo.example.com')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (162, N'TokenAuth',        N'')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (162, N'ViewerTokenAuth',  N'')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (162, N'PythonPath',       N'C:\Python313\python.exe')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (162, N'ImportLogScript',  N'C:\matomo-log-analytics\import_logs.py')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (162, N'LogWildcard',      N'u_ex*.log')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (162, N'LogDeleteDays',    N'0')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (162, N'BuildUncLogsPath', N'True')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (162, N'TimeZoneId',       N'27')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (162, N'Recorders',        N'2')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (162, N'EnableBots',       N'False')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (162, N'EnableHttpErrors', N'True')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (162, N'EnableStatic',     N'False')
    INSERT [dbo].[ServiceDefaultProperties] VALUES (162, N'StatisticsURL',    N'[MatomoUrl]/index.php?module=CoreHome&action=index&idSite=[site_id]&token_auth=[viewer_token_auth]&period=month&date=today')
END
GO
");

            // ScheduleTask registration
            Execute.Sql(@"
IF NOT EXISTS (SELECT NULL FROM [dbo].[ScheduleTasks] WHERE [TaskID] = N'SCHEDULE_TASK_IMPORT_MATOMO_LOGS')
BEGIN
    INSERT INTO [dbo].[ScheduleTasks] ([TaskID], [TaskType], [RoleID])
    VALUES (N'SCHEDULE_TASK_IMPORT_MATOMO_LOGS',
            N'TalleRex.EnterpriseServer.Code.SchedulerTasks.MatomoImportLogsTask, TalleRex.EnterpriseServer.Code',
            1)

    INSERT INTO [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder])
    VALUES (N'SCHEDULE_TASK_IMPORT_MATOMO_LOGS', N'MATOMO_SERVICE_ID', N'String', N'', 1)

    INSERT INTO [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder])
    VALUES (N'SCHEDULE_TASK_IMPORT_MATOMO_LOGS', N'LOG_HOURS_OFFSET',  N'String', N'-24', 2)
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
