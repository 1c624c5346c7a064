/*
 * Adds six parameters to the SCHEDULE_TASK_NOTIFY_OVERUSED_DATABASES schedule task, all with
 * ParameterOrder 1. They form a warning set and an overused set, and each set has an on/off flag,
 * a usage threshold and a mail body.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2107, "#1055.SQL Database Quota. Added DB Server parameters")]
    public class Migration2107 : Migration
    {
        public override void Up()
        {
            // Each insert has its own existence test on TaskID and ParameterID, so a rerun adds
            // only the rows still missing and never a duplicate. Both flags are typed Boolean with
            // default 'false'. The thresholds are typed String, so '100' for the warning and '80'
            // for the overused case are stored as text, not numbers. GO splits the script into one
            // batch per parameter.
            Execute.Sql(@"IF(NOT EXISTS(SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID]='SCHEDULE_TASK_NOTIFY_OVERUSED_DATABASES' AND [ParameterID]='SEND_WARNING_DBSERVER'))
INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_NOTIFY_OVERUSED_DATABASES', N'SEND_WARNING_DBSERVER', N'Boolean', N'false', 1)
GO

IF(NOT EXISTS(SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID]='SCHEDULE_TASK_NOTIFY_OVERUSED_DATABASES' AND [ParameterID]='WARNING_DBSERVER_USAGE_THRESHOLD'))
INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_NOTIFY_OVERUSED_DATABASES', N'WARNING_DBSERVER_USAGE_THRESHOLD', N'String', N'100', 1)
GO

IF(NOT EXISTS(SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID]='SCHEDULE_TASK_NOTIFY_OVERUSED_DATABASES' AND [ParameterID]='WARNING_DBSERVER_MAIL_BODY'))
INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_NOTIFY_OVERUSED_DATABASES', N'WARNING_DBSERVER_MAIL_BODY', N'String', N'', 1)
GO

IF(NOT EXISTS(SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID]='SCHEDULE_TASK_NOTIFY_OVERUSED_DATABASES' AND [ParameterID]='SEND_OVERUSED_DBSERVER'))
INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_NOTIFY_OVERUSED_DATABASES', N'SEND_OVERUSED_DBSERVER', N'Boolean', N'false', 1)
GO

IF(NOT EXISTS(SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID]='SCHEDULE_TASK_NOTIFY_OVERUSED_DATABASES' AND [ParameterID]='OVERUSED_DBSERVER_USAGE_THRESHOLD'))
INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_NOTIFY_OVERUSED_DATABASES', N'OVERUSED_DBSERVER_USAGE_THRESHOLD', N'String', N'80', 1)
GO

IF(NOT EXISTS(SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID]='SCHEDULE_TASK_NOTIFY_OVERUSED_DATABASES' AND [ParameterID]='OVERUSED_DBSERVER_MAIL_BODY'))
INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_NOTIFY_OVERUSED_DATABASES', N'OVERUSED_DBSERVER_MAIL_BODY', N'String', N'', 1)
GO");
        }

        public override void Down()
        {
        }
    }
}
