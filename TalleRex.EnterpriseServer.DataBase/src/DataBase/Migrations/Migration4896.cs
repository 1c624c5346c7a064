/*
 * Gives every peer role a WindowsUpdateDashboardCustomer row whose access type is copied from the
 * role's page-level WindowsUpdateDashboard row, or 0 when there is none.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4896, "#15429: Grant customer-scoped Windows Update Dashboard permission to existing peer roles")]
    public class Migration4896 : Migration
    {
        public override void Up()
        {
            // Deleting first makes the copy repeatable. Only rows with a null or empty Control are
            // copied, so a role with AccessType 2 there gets 2, and the last insert gives 0 to
            // roles still missing a row.
            Execute.Sql(@"
DELETE FROM [dbo].[PeerRoleModules] WHERE [Page] = N'WindowsUpdateDashboardCustomer';

INSERT INTO [dbo].[PeerRoleModules] (PeerRoleId, Page, Control, AccessType)
SELECT PeerRoleId, N'WindowsUpdateDashboardCustomer', N'', AccessType
FROM [dbo].[PeerRoleModules]
WHERE [Page] = N'WindowsUpdateDashboard' AND ([Control] IS NULL OR [Control] = N'');

INSERT INTO [dbo].[PeerRoleModules] (PeerRoleId, Page, Control, AccessType)
SELECT [Id], N'WindowsUpdateDashboardCustomer', N'', 0
FROM [dbo].[PeerRoles]
WHERE [Id] NOT IN (SELECT PeerRoleId FROM [dbo].[PeerRoleModules] WHERE [Page] = N'WindowsUpdateDashboardCustomer');
");
        }

        public override void Down()
        {
        }
    }
}
