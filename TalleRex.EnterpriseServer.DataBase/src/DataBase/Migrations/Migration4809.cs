/*
 * Seeds the settings for a team-member activation notice letter into dbo.UserSettings for user 1.
 * Up runs a single MERGE, and Down does nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator orders and records migrations by this number, 4809.
    /// </summary>
    [Migration(4809, "Add New Team Member Activation Notice mail template")]
    public class Migration4809 : Migration
    {
        public override void Up()
        {
            // Matching on UserID, SettingsName and PropertyName lets a rerun overwrite values
            // instead of adding duplicate rows. For example, an existing Priority row for user 1
            // is reset to Normal.
            Execute.Sql(@"MERGE dbo.UserSettings AS target
USING (VALUES
(1,N'NewTeamMemberActivationNoticeLetter',N'CC',N'support@HostingCompany.com'),
(1,N'NewTeamMemberActivationNoticeLetter',N'From',N'support@HostingCompany.com'),
(1,N'NewTeamMemberActivationNoticeLetter',N'EnableLetter',N'True'),
(1,N'NewTeamMemberActivationNoticeLetter',N'ResellerReport',N'False'),
(1,N'NewTeamMemberActivationNoticeLetter',N'Priority',N'Normal'),
(1,N'NewTeamMemberActivationNoticeLetter',N'AipLabelId',N''),
(1,N'NewTeamMemberActivationNoticeLetter',N'Subject',N'Your team member #FirstName# #LastName# is now active')
) AS source(UserID,SettingsName,PropertyName,PropertyValue)

ON target.UserID = source.UserID
AND target.SettingsName = source.SettingsName
AND target.PropertyName = source.PropertyName

WHEN MATCHED THEN
UPDATE SET PropertyValue = source.PropertyValue

WHEN NOT MATCHED THEN
INSERT (UserID,SettingsName,PropertyName,PropertyValue)
VALUES (source.UserID,source.SettingsName,source.PropertyName,source.PropertyValue);");
        }

        /// <summary>
        /// Rolling back leaves the seeded rows in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
