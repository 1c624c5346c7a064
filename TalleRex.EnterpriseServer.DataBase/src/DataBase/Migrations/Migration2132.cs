/*
 * Registers the settings that the scheduled task with ID SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT
 * reads, as rows in dbo.ScheduleTaskParameters. Up sends one SQL script. For each (TaskID,
 * ParameterID) pair the script checks whether a row exists and inserts one only when it is absent,
 * so a parameter that is already present keeps its current type and default. The first group adds
 * 11 Int and 3 Boolean settings. The second group, after the dashed SQL comment, adds 12
 * String-typed _IS_MORE rows: one for each Int setting of the first group, plus
 * MAX_PASSWORD_AGE_IS_MORE.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// FluentMigrator applies migrations in ascending version order and records each applied version,
/// so Up runs once per database, after every lower-numbered migration. The number 2132 must stay
/// unique among the migrations it scans.
/// </summary>
[Migration(2132, "#1215 Max Password Age report")]
public class Migration2132 : Migration
{
    public override void Down()
    {
    }

    /// <summary>
    /// Execute.Sql only queues the script, and FluentMigrator runs it when the migration is
    /// applied. FluentMigrator's SQL Server processor splits the script on the GO lines and sends
    /// each piece as its own batch. Blocks with no GO between them, such as the MAXIMUM_LENGTH and
    /// ENFORCE_PASSWORD_HISTORY pairs, share a batch, which these standalone IF/INSERT statements
    /// allow. All twelve _IS_MORE inserts share one default literal, so changing it means editing
    /// each of them.
    /// </summary>
    public override void Up()
    {
        // Every block has the same shape: an IF NOT EXISTS lookup on TaskID and ParameterID, then
        // an INSERT of TaskID, ParameterID, DataTypeID, DefaultValue and ParameterOrder. For
        // example, on a database that already holds MINIMUM_LENGTH for this task, the first check
        // skips its insert and the remaining 25 blocks add their rows, so reruns never duplicate a
        // pair. Int settings default to 0, Boolean ones to the string 'false', and every row uses
        // ParameterOrder 1. The task ID literal is repeated in each lookup and insert, so a rename
        // must change all 52 places.
        Execute.Sql(@"IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='MINIMUM_LENGTH')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'MINIMUM_LENGTH', 'Int', 0, 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='MAXIMUM_LENGTH')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'MAXIMUM_LENGTH', 'Int', 0, 1);
            END
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='ENFORCE_PASSWORD_HISTORY')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'ENFORCE_PASSWORD_HISTORY', 'Int', 0, 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='NOTIFICATION_DAYS')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'NOTIFICATION_DAYS', 'Int', 0, 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='MIN_PASSWORD_AGE')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'MIN_PASSWORD_AGE', 'Int', 0, 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='SEND_PASSWORD_CHANGE_NOTIFICATION')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'SEND_PASSWORD_CHANGE_NOTIFICATION', 'Boolean', 'false', 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='ENABLE_LOCKOUT_SETTINGS')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'ENABLE_LOCKOUT_SETTINGS', 'Boolean', 'false', 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='ACCOUNT_LOCKOUT_DURATION')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'ACCOUNT_LOCKOUT_DURATION', 'Int', 0, 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='ACCOUNT_LOCKOUT_THRESHOLD')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'ACCOUNT_LOCKOUT_THRESHOLD', 'Int', 0, 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='RESET_ACCOUNT_LOCKOUT_COUNTER_AFTER')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'RESET_ACCOUNT_LOCKOUT_COUNTER_AFTER', 'Int', 0, 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='ENABLE_PASSWORD_COMPLEXITY')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'ENABLE_PASSWORD_COMPLEXITY', 'Boolean', 'false', 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='UPPERCASE_LETTERS')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'UPPERCASE_LETTERS', 'Int', 0, 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='NUMBERS')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'NUMBERS', 'Int', 0, 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='NON_ALPHANUMERIC_SYMBOLS')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'NON_ALPHANUMERIC_SYMBOLS', 'Int', 0, 1);
            END
            GO

            ---------------------------------------------
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='MINIMUM_LENGTH_IS_MORE')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'MINIMUM_LENGTH_IS_MORE', 'String', '<=<;>=>', 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='MAXIMUM_LENGTH_IS_MORE')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'MAXIMUM_LENGTH_IS_MORE', 'String', '<=<;>=>', 1);
            END
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='ENFORCE_PASSWORD_HISTORY_IS_MORE')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'ENFORCE_PASSWORD_HISTORY_IS_MORE', 'String', '<=<;>=>', 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='NOTIFICATION_DAYS_IS_MORE')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'NOTIFICATION_DAYS_IS_MORE', 'String', '<=<;>=>', 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='MAX_PASSWORD_AGE_IS_MORE')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'MAX_PASSWORD_AGE_IS_MORE', 'String', '<=<;>=>', 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='MIN_PASSWORD_AGE_IS_MORE')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'MIN_PASSWORD_AGE_IS_MORE', 'String', '<=<;>=>', 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='ACCOUNT_LOCKOUT_DURATION_IS_MORE')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'ACCOUNT_LOCKOUT_DURATION_IS_MORE', 'String', '<=<;>=>', 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='ACCOUNT_LOCKOUT_THRESHOLD_IS_MORE')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'ACCOUNT_LOCKOUT_THRESHOLD_IS_MORE', 'String', '<=<;>=>', 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='RESET_ACCOUNT_LOCKOUT_COUNTER_AFTER_IS_MORE')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'RESET_ACCOUNT_LOCKOUT_COUNTER_AFTER_IS_MORE', 'String', '<=<;>=>', 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='UPPERCASE_LETTERS_IS_MORE')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'UPPERCASE_LETTERS_IS_MORE', 'String', '<=<;>=>', 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='NUMBERS_IS_MORE')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'NUMBERS_IS_MORE', 'String', '<=<;>=>', 1);
            END
            GO
            IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT' AND ParameterID='NON_ALPHANUMERIC_SYMBOLS_IS_MORE')
            BEGIN
	            INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	            VALUES ('SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', 'NON_ALPHANUMERIC_SYMBOLS_IS_MORE', 'String', '<=<;>=>', 1);
            END
            GO ");
    }
}
