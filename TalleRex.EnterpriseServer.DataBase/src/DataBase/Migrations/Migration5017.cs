/*
 * Recreates the Devices/RebuildWmiRepository permission row for every peer role, copying the
 * access type the role has for Devices/RemediateWindowsUpdate.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(5017, "#12510: PeerPerm.DevicesRebuildWmiRepository")]
    public class Migration5017 : Migration
    {
        public override void Up()
        {
            // The DELETE lets a rerun start clean, so each role ends with exactly one row. MAX
            // picks a single value when a role has several source rows, and ISNULL gives 0 to a
            // role that has none.
            Execute.Sql(@"
DELETE FROM [dbo].[PeerRoleModules] WHERE [Page] = N'Devices' AND [Control] = N'RebuildWmiRepository';

INSERT INTO [dbo].[PeerRoleModules] (PeerRoleId, Page, Control, AccessType)
SELECT R.[ID], N'Devices', N'RebuildWmiRepository',
    ISNULL((
        SELECT MAX(M.[AccessType]) FROM [dbo].[PeerRoleModules] M
        WHERE M.[PeerRoleId] = R.[ID] AND M.[Page] = N'Devices' AND M.[Control] = N'RemediateWindowsUpdate'), 0)
FROM [dbo].[PeerRoles] R;
");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
