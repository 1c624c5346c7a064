/*
 * Seeds the overdue report mail template's defaults as six property rows under UserID 1 and one
 * SettingsName in UserSettings.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(5010, "#16468 Add Skillset Self-Assessment Overdue Report mail template")]
public class Migration5010 : Migration
{
	public override void Up()
	{
		// MERGE matches on UserID, SettingsName and PropertyName and inserts only when there is no
		// match, so a property that already exists keeps its stored value. For example, an
		// existing From row stays as it is, while a missing Priority row is added as Normal.
		Execute.Sql(
			"MERGE dbo.UserSettings AS target\r\n" +
			"USING (VALUES\r\n" +
			"(1,N'SkillsetSelfAssessmentOverdueReportLetter',N'CC',N''),\r\n" +
			"(1,N'SkillsetSelfAssessmentOverdueReportLetter',N'From',N'help@vendor.example'),\r\n" +
			"(1,N'SkillsetSelfAssessmentOverdueReportLetter',N'EnableLetter',N'True'),\r\n" +
			"(1,N'SkillsetSelfAssessmentOverdueReportLetter',N'ResellerReport',N'False'),\r\n" +
			"(1,N'SkillsetSelfAssessmentOverdueReportLetter',N'Priority',N'Normal'),\r\n" +
			"(1,N'SkillsetSelfAssessmentOverdueReportLetter',N'AipLabelId',N'')\r\n" +
			") AS source(UserID,SettingsName,PropertyName,PropertyValue)\r\n" +
			"ON target.UserID = source.UserID AND target.SettingsName = source.SettingsName AND target.PropertyName = source.PropertyName\r\n" +
			"WHEN NOT MATCHED THEN INSERT (UserID,SettingsName,PropertyName,PropertyValue) VALUES (source.UserID,source.SettingsName,source.PropertyName,source.PropertyValue);");
	}

	public override void Down() => throw new System.NotSupportedException();
}
