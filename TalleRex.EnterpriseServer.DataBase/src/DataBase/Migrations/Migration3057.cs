/*
 * Adds one Boolean parameter, defaulting to false, to task SCHEDULE_TASK_DOMAIN_EXPIRATION at
 * ParameterOrder 5.
 */
using System;
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3057, "#2092: Domain expiration notification - new section")]

    public class Migration3057 : Migration
    {
        public override void Up()
        {
            // The guard matches both TaskID and ParameterID, so a rerun does not insert a
            // duplicate parameter row.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID] = N'SCHEDULE_TASK_DOMAIN_EXPIRATION' AND [ParameterID]= N'INCLUDE_EXTERNAL_NS_DOMAINS' )
BEGIN
INSERT [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES (N'SCHEDULE_TASK_DOMAIN_EXPIRATION', N'INCLUDE_EXTERNAL_NS_DOMAINS', N'Boolean', N'false', 5)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
