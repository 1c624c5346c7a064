/*
 * Registers a scheduler task by its ID and .NET type name, with RoleID 1, and declares four
 * parameters for it in a fixed order. Each insert is guarded by IF NOT EXISTS on its key. The
 * script can therefore run on a database that already holds some or all of these rows without
 * duplicating them.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4727, "Add Cloudflare zone activation check scheduler task")]
    public class Migration4727 : Migration
    {
        public override void Up()
        {
            // TaskType is written in the 'type, assembly' form of an assembly-qualified .NET type
            // name. ParameterOrder runs from 1 to 4 for PACKAGE_ID, SERVICE_ID, DOMAIN_NAME and
            // ATTEMPT. Only ATTEMPT has a default, '0', stored as text because DefaultValue holds
            // text for every data type. The other three parameters default to NULL.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTasks] WHERE [TaskID] = N'SCHEDULE_TASK_CLOUDFLARE_ZONE_ACTIVATION_CHECK')
BEGIN
    INSERT [dbo].[ScheduleTasks] ([TaskID], [TaskType], [RoleID]) VALUES
    (
        N'SCHEDULE_TASK_CLOUDFLARE_ZONE_ACTIVATION_CHECK',
        N'TalleRex.EnterpriseServer.Code.SchedulerTasks.CloudflareZoneActivationCheckTask, TalleRex.EnterpriseServer.Code',
        1
    );
END

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLOUDFLARE_ZONE_ACTIVATION_CHECK' AND [ParameterID]= N'PACKAGE_ID')
BEGIN
    INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES
    (N'SCHEDULE_TASK_CLOUDFLARE_ZONE_ACTIVATION_CHECK', N'PACKAGE_ID', N'Integer', NULL, 1);
END

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLOUDFLARE_ZONE_ACTIVATION_CHECK' AND [ParameterID]= N'SERVICE_ID')
BEGIN
    INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES
    (N'SCHEDULE_TASK_CLOUDFLARE_ZONE_ACTIVATION_CHECK', N'SERVICE_ID', N'Integer', NULL, 2);
END

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLOUDFLARE_ZONE_ACTIVATION_CHECK' AND [ParameterID]= N'DOMAIN_NAME')
BEGIN
    INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES
    (N'SCHEDULE_TASK_CLOUDFLARE_ZONE_ACTIVATION_CHECK', N'DOMAIN_NAME', N'String', NULL, 3);
END

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_CLOUDFLARE_ZONE_ACTIVATION_CHECK' AND [ParameterID]= N'ATTEMPT')
BEGIN
    INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES
    (N'SCHEDULE_TASK_CLOUDFLARE_ZONE_ACTIVATION_CHECK', N'ATTEMPT', N'Integer', N'0', 4);
END
");
        }

        public override void Down()
        {
        }
    }
}
