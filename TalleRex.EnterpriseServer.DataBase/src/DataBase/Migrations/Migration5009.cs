/*
 * Registers the self-assessment reminder scheduled task under RoleID 1, with TaskType naming its
 * class by assembly-qualified name, together with its only parameter, the String EMAIL_FOR_SEND.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(5009, "#16466 Skillset Self-Assessment Reminder scheduled task")]
public class Migration5009 : Migration
{
	public override void Up()
	{
		// Both inserts sit inside one IF NOT EXISTS on the task row, so if the task is already
		// present, no parameter is added.
		Execute.Sql("""

IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_SKILLSET_SELF_ASSESSMENT_REMINDER')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_SKILLSET_SELF_ASSESSMENT_REMINDER', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.SkillsetSelfAssessmentReminderTask, TalleRex.EnterpriseServer.Code', 1);

    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_SKILLSET_SELF_ASSESSMENT_REMINDER', 'EMAIL_FOR_SEND', 'String', '', 1);
END
GO

""");
	}

	public override void Down() => throw new System.NotSupportedException();
}
