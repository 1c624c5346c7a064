/*
 * Registers a scheduled task with two parameters, seeds default mail-letter settings for it, and
 * can remove them again. Up inserts each row only when it is not already present, so a database
 * that already holds some of the rows gets just the missing ones. Down deletes everything tied to
 * the task identifier, including schedules created for it later.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4924, "#15531: Register the Active User Roles Compliance Check task and its mail template")]
    public class Migration4924 : Migration
    {
        public override void Up()
        {
            // The task row gets RoleID 1. Its ORGANIZATION_ID parameter is an Integer defaulting
            // to 0 at position 0, and EMAIL is a String at position 1. The MERGE matches on user,
            // settings name and property name and inserts only when nothing matches, so values
            // already stored for user 1 stay as they are.
            Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTasks WHERE TaskID = N'ACTIVE_USER_ROLES_COMPLIANCE_CHECK')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES (N'ACTIVE_USER_ROLES_COMPLIANCE_CHECK',
        N'TalleRex.EnterpriseServer.Code.SchedulerTasks.ActiveUserRolesComplianceCheckTask, TalleRex.EnterpriseServer.Code',
        1);
END
GO

IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = N'ACTIVE_USER_ROLES_COMPLIANCE_CHECK' AND ParameterID = N'ORGANIZATION_ID')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES (N'ACTIVE_USER_ROLES_COMPLIANCE_CHECK', N'ORGANIZATION_ID', N'Integer', N'0', 0);
GO

IF NOT EXISTS (SELECT 1 FROM dbo.ScheduleTaskParameters WHERE TaskID = N'ACTIVE_USER_ROLES_COMPLIANCE_CHECK' AND ParameterID = N'EMAIL')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES (N'ACTIVE_USER_ROLES_COMPLIANCE_CHECK', N'EMAIL', N'String', N'', 1);
GO

MERGE dbo.UserSettings AS target
USING (VALUES
    (1, N'ActiveUserRolesComplianceReportLetter', N'From', N'support@HostingCompany.com'),
    (1, N'ActiveUserRolesComplianceReportLetter', N'EnableLetter', N'True'),
    (1, N'ActiveUserRolesComplianceReportLetter', N'ResellerReport', N'False'),
    (1, N'ActiveUserRolesComplianceReportLetter', N'Priority', N'Normal')
) AS source (UserID, SettingsName, PropertyName, PropertyValue)
ON target.UserID = source.UserID
    AND target.SettingsName = source.SettingsName
    AND target.PropertyName = source.PropertyName
WHEN NOT MATCHED THEN
    INSERT (UserID, SettingsName, PropertyName, PropertyValue)
    VALUES (source.UserID, source.SettingsName, source.PropertyName, source.PropertyValue);
GO
");
        }

        public override void Down()
        {
            // Schedule parameters are deleted first because they are found only by joining to this
            // task's Schedule rows. Once those rows are gone, the join would match nothing.
            Execute.Sql(@"
DELETE sp FROM dbo.ScheduleParameters sp
    JOIN dbo.Schedule s ON s.ScheduleID = sp.ScheduleID
    WHERE s.TaskID = N'ACTIVE_USER_ROLES_COMPLIANCE_CHECK';
DELETE FROM dbo.Schedule WHERE TaskID = N'ACTIVE_USER_ROLES_COMPLIANCE_CHECK';
DELETE FROM dbo.ScheduleTaskParameters WHERE TaskID = N'ACTIVE_USER_ROLES_COMPLIANCE_CHECK';
DELETE FROM dbo.ScheduleTasks WHERE TaskID = N'ACTIVE_USER_ROLES_COMPLIANCE_CHECK';
DELETE FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = N'ActiveUserRolesComplianceReportLetter';
GO
");
        }
    }
}
