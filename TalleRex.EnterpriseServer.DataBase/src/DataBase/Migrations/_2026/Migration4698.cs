/*
 * For each peer role, raises the access level of its SpaceAddons page row (the row with no
 * Control) to match its SpaceHome edit_addon row when that level is higher. Down throws, so the
 * change cannot be rolled back.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    [Migration(4698, "#14153 [Space Add-ons] Consolidate duplicate Peer Role permissions for Space Add-ons")]
    public class Migration4698 : Migration
    {
        public override void Up()
        {
            // Example: sh.AccessType 2 and sa.AccessType 1 gives sa 2; if sa is already 3, the
            // AccessType > filter leaves it as it is.
            Execute.Sql(@"
                UPDATE sa
                SET sa.AccessType = sh.AccessType
                FROM [dbo].[PeerRoleModules] sa
                INNER JOIN [dbo].[PeerRoleModules] sh 
                    ON sa.PeerRoleId = sh.PeerRoleId
                WHERE sa.Page = 'SpaceAddons' AND (sa.[Control] IS NULL OR sa.[Control] = '')
                  AND sh.Page = 'SpaceHome' AND sh.[Control] = 'edit_addon'
                  AND sh.AccessType > sa.AccessType
            ");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
