/*
 * Adds an Integer USER_ID parameter, default '0' at order 2, to the SCHEDULE_TASK_WORDPRESS_REPORT
 * task unless that pair already exists. The insert lists no columns, so its values fill the
 * table's columns in declared order.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3330, "#7157. USER_ID parameter for Wordpress State Report Task")]
    public class Migration3330 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_WORDPRESS_REPORT' AND ParameterID = 'USER_ID')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_WORDPRESS_REPORT', 'USER_ID', 'Integer', '0', 2)
END
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
