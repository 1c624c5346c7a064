/*
 * Renames UserSettings rows that have settings name 'BotPolicy' and property
 * 'BotPolicyCurrentTicketCountBoard' to the new settings and property names given in the script,
 * keeping each row's stored value.
 */
using FluentMigrator;
using System;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{

    [Migration(4126, "#11639. [Settings > Policies > ConnectWise Integration Policy] Move \"Open Tickets\" setting to ConnectWise Integration Policy.")]
    public class Migration4126 : Migration
    {
        public override void Up()
        {
            // The WHERE clause matches only the old name pair, so rows already renamed are left
            // alone and a second run updates nothing.
            Execute.Sql(
@"
UPDATE [dbo].[UserSettings]
SET SettingsName = 'ConnectWisePolicy', PropertyName = 'ConnectWiseCurrentTicketCountBoard'
WHERE SettingsName = 'BotPolicy' AND PropertyName = 'BotPolicyCurrentTicketCountBoard'
");
        }

        /// <summary>
        /// Rolling back to before this version throws instead of restoring the old names.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
