/*
 * Deletes every stored user setting whose property name contains GridSettings, for all users whose
 * RoleID is 2.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4472, "[#12689]: Reset grid settings for Resellers")]
    public class Migration4472 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
DELETE FROM [dbo].[UserSettings] 
WHERE [PropertyName] LIKE '%GridSettings%' AND [UserID] IN (SELECT UserID FROM Users WHERE RoleID = 2)
        ");
        }

        public override void Down()
        {
        }
    }
}
