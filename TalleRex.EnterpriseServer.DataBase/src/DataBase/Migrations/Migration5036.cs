using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The "Self-Assess Skillsets" permission rows and the
    /// "Exclude From Skillset Self-Assessment Reminder" setting are removed.
    /// </summary>
    [Migration(5036, "#18384: Retire the Self-Assess Skillsets permission and the Exclude From Skillset Self-Assessment Reminder setting")]
    public class Migration5036 : Migration
    {
        /// <summary>
        /// Only the self_assess control rows of the SkillsetSelfService page are removed; other
        /// controls of that page stay.
        /// </summary>
        public override void Up()
        {
            Execute.Sql(@"
DELETE FROM [dbo].[PeerRoleModules] WHERE [Page] = N'SkillsetSelfService' AND [Control] = N'self_assess';

DELETE FROM [dbo].[UserSettings] WHERE [SettingsName] = N'ExcludeFromSkillsetSelfAssessmentReminder';
");
        }

        /// <summary>
        /// Deleted rows cannot be rebuilt, so Down does nothing.
        /// </summary>
        public override void Down()
        {
        }
    }
}
