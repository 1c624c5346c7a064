/*
 * Copies three severity thresholds from the MFA-report schedule of package 1 into user 1's
 * EMSCompliancePolicy settings, then removes those parameter definitions from that task. Red
 * becomes the High threshold, orange becomes Medium and yellow becomes Low. Up runs the whole step
 * as one SQL script: it looks up the schedule, reads the three parameter values into variables,
 * upserts one UserSettings row per threshold, and then deletes the three ScheduleTaskParameters
 * rows.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Security Compliance Report - Move Recommendations Severity to policy.
    /// </summary>
    [Migration(3271, "#7089: Security Compliance Report - Move Recommendations Severity to policy.")]
    public class Migration3271 : Migration
    {
        /// <summary>
        /// The script has no GO separators, so it runs as one batch, and the DECLAREd variables
        /// stay in scope for all three upserts and the delete.
        /// </summary>
        public override void Up()
        {
            // If no schedule matches, @ScheduleId is NULL and every threshold lookup returns
            // nothing. Each variable then stays NULL, and NULL values are written rather than an
            // error raised. TOP 1 without ORDER BY takes an arbitrary row when several match. Each
            // IF NOT EXISTS / ELSE pair inserts the setting the first time and overwrites its
            // value on a rerun, so there is still one row per property name.
            Execute.Sql(@"DECLARE @ScheduleId INT = (SELECT TOP 1 ScheduleID FROM [dbo].[Schedule] WHERE TaskID = 'SCHEDULE_TASK_USERS_MFA_REPORT' and PackageID = 1)
DECLARE @HighTreshold nvarchar(max) = (SELECT TOP 1 ParameterValue FROM [dbo].[ScheduleParameters] WHERE ScheduleID = @ScheduleId and ParameterID ='SECURITY_RECOMMENDATIONS_SEVERITY_RED_THRESHOLD')
DECLARE @MediumTreshold nvarchar(max) = (SELECT TOP 1 ParameterValue FROM [dbo].[ScheduleParameters] WHERE ScheduleID = @ScheduleId and ParameterID ='SECURITY_RECOMMENDATIONS_SEVERITY_ORANGE_THRESHOLD')
DECLARE @LowTreshold nvarchar(max) = (SELECT TOP 1 ParameterValue FROM [dbo].[ScheduleParameters] WHERE ScheduleID = @ScheduleId and ParameterID ='SECURITY_RECOMMENDATIONS_SEVERITY_YELLOW_THRESHOLD')

IF NOT EXISTS (SELECT * FROM UserSettings WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' 
	AND PropertyName ='RecommendationsSeverityHighThreshold')
BEGIN
	INSERT INTO [dbo].[UserSettings]
           ([UserID]
           ,[SettingsName]
           ,[PropertyName]
           ,[PropertyValue])
     VALUES
           (1
           ,'EMSCompliancePolicy'
           ,'RecommendationsSeverityHighThreshold'
           ,@HighTreshold)
END
ELSE
BEGIN
	Update [dbo].[UserSettings]
	SET PropertyValue = @HighTreshold
	WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' 
	AND PropertyName ='RecommendationsSeverityHighThreshold'
END


IF NOT EXISTS (SELECT * FROM UserSettings WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' 
	AND PropertyName ='RecommendationsSeverityMediumThreshold')
BEGIN
	INSERT INTO [dbo].[UserSettings]
           ([UserID]
           ,[SettingsName]
           ,[PropertyName]
           ,[PropertyValue])
     VALUES
           (1
           ,'EMSCompliancePolicy'
           ,'RecommendationsSeverityMediumThreshold'
           ,@MediumTreshold)
END
ELSE
BEGIN
	Update [dbo].[UserSettings]
	SET PropertyValue = @MediumTreshold
	WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' 
	AND PropertyName ='RecommendationsSeverityMediumThreshold'
END


IF NOT EXISTS (SELECT * FROM UserSettings WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' 
	AND PropertyName ='RecommendationsSeverityLowThreshold')
BEGIN
	INSERT INTO [dbo].[UserSettings]
           ([UserID]
           ,[SettingsName]
           ,[PropertyName]
           ,[PropertyValue])
     VALUES
           (1
           ,'EMSCompliancePolicy'
           ,'RecommendationsSeverityLowThreshold'
           ,@LowTreshold)
END
ELSE
BEGIN
	Update [dbo].[UserSettings]
	SET PropertyValue = @LowTreshold
	WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' 
	AND PropertyName ='RecommendationsSeverityLowThreshold'
END

DELETE FROM ScheduleTaskParameters
WHERE TaskId='SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID IN
(
	'SECURITY_RECOMMENDATIONS_SEVERITY_RED_THRESHOLD',
	'SECURITY_RECOMMENDATIONS_SEVERITY_ORANGE_THRESHOLD',
	'SECURITY_RECOMMENDATIONS_SEVERITY_YELLOW_THRESHOLD'
)

");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
