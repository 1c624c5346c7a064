/*
 * Changes the display name of the MailEnable provider row with ProviderID 4 and GroupID 4 from the
 * 1.x - 7.x range to 1.x - 10.x.
 */
using System;
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2275, "MailEnable - Update versions in Providers")]
    public class Migration2275 : Migration
    {
        public override void Up()
        {
            // The same four-column match both guards and filters the update, so a row with any
            // other display name is left alone and a rerun does nothing.
            Execute.Sql("\r\n" +
						"IF EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderID] = 4 AND [GroupID] = 4 AND [ProviderName] = N'MailEnable' AND [DisplayName] = N'MailEnable Server 1.x - 7.x')\r\n" +
						"\tBEGIN\r\n" +
						"\t\tUPDATE [dbo].[Providers] SET \r\n" +
						"\t\t[DisplayName] = N'MailEnable Server 1.x - 10.x'\r\n" +
						"\t\tWHERE [ProviderID] = 4 AND [GroupID] = 4 AND [ProviderName] = N'MailEnable' AND [DisplayName] = N'MailEnable Server 1.x - 7.x'\r\n" +
						"\tEND\r\n" +
						"GO\r\n");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
