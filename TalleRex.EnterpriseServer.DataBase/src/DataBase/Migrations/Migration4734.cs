/*
 * Renames two UserSettings keys from upper snake case to camel case, and Down applies the reverse
 * renames. Only SettingsName is changed, so each row keeps its other values.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(4734, "Rename CREATE_USER_SUCCESS_LETTER and CREATE_USER_FINISHED_WITH_ERRORS_LETTER UserSettings keys to CamelCase")]
    public class Migration4734 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // Rows are matched by exact name, so each update renames every user's row with the old
            // key at once. A second run finds no old-key rows and changes nothing.
            Execute.Sql(@"
                UPDATE [dbo].[UserSettings]
                SET [SettingsName] = 'CreateUserSuccessLetter'
                WHERE [SettingsName] = 'CREATE_USER_SUCCESS_LETTER';

                UPDATE [dbo].[UserSettings]
                SET [SettingsName] = 'CreateUserFinishedWithErrorsLetter'
                WHERE [SettingsName] = 'CREATE_USER_FINISHED_WITH_ERRORS_LETTER';
            ");
        }

        public override void Down()
        {
            Execute.Sql(@"
                UPDATE [dbo].[UserSettings]
                SET [SettingsName] = 'CREATE_USER_SUCCESS_LETTER'
                WHERE [SettingsName] = 'CreateUserSuccessLetter';

                UPDATE [dbo].[UserSettings]
                SET [SettingsName] = 'CREATE_USER_FINISHED_WITH_ERRORS_LETTER'
                WHERE [SettingsName] = 'CreateUserFinishedWithErrorsLetter';
            ");
        }
    }
}
