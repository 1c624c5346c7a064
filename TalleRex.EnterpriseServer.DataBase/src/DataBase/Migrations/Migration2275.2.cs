/*
 * Changes the MailEnable provider's display name so it covers versions up to 10.x, in one SQL
 * statement run from Up.
 */
using FluentMigrator;


namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2275, "MailEnable - Update versions in Providers")]
    public class Migration2275 : Migration
    {
        public override void Up()
        {
            // The update matches the old display name as well as the IDs, so it changes nothing
            // once applied or if the row was renamed some other way.
            this.Execute.Sql(@"
IF EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderID] = 4 AND [GroupID] = 4 AND [ProviderName] = N'MailEnable' AND [DisplayName] = N'MailEnable Server 1.x - 7.x')
	BEGIN
		UPDATE [dbo].[Providers] SET 
		[DisplayName] = N'MailEnable Server 1.x - 10.x'
		WHERE [ProviderID] = 4 AND [GroupID] = 4 AND [ProviderName] = N'MailEnable' AND [DisplayName] = N'MailEnable Server 1.x - 7.x'
	END
GO
");
        }

        public override void Down()
        {
        }
    }
}
