/*
 * Adds an off-by-default Boolean parameter to the scheduled MFA auto-enforce task, only if it is
 * missing; rolling back leaves it in place.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3123L, "#3397: Auto-Enforce MFA - new option to include all users. Additional error handling")]
public class Migration3123: Migration
{
    public override void Up()
    {
        // The existence check makes a rerun insert nothing; VALUES has no column list, so the
        // values follow the table's column order.
        Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS' AND ParameterID = 'INCLUDE_ALL_ENFORCED_USERS')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS', 'INCLUDE_ALL_ENFORCED_USERS', 'Boolean', 'false', 2)
END
GO
");
    }

    public override void Down()
    {
    }
}
