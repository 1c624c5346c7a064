/*
 * Moves stored user settings by renaming UserSettings rows from
 * BotPolicy/BotPolicyClosedTicketStatus to ConnectWisePolicy/ConnectWiseClosedTicketStatuses; the
 * stored values stay, and a second run matches no rows.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4120, "#11609: Connect Wise - Move Closed Tickets setting from Telrivan to ConnectWise Policy")]
    public class Migration4120 : Migration
    {
        public override void Up()
        {
            this.Execute.Sql(@"
UPDATE [dbo].[UserSettings]
SET SettingsName = 'ConnectWisePolicy', PropertyName = 'ConnectWiseClosedTicketStatuses'
WHERE SettingsName = 'BotPolicy' AND PropertyName = 'BotPolicyClosedTicketStatus'
");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
