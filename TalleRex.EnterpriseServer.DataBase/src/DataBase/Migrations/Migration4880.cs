using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Grant customer-scoped Bandwidth Dashboard permission to existing peer roles.
    ///
    /// Copied from migration 4879 (the 15430 Disk Space Dashboard) for the add-on module's
    /// own Bandwidth Dashboard page: copy the ScopeType.None grants to scope 'customer',
    /// then grant full-access (AccessView) to every role with neither. Idempotent.
    /// </summary>
    [Migration(4880, "#15431: Grant customer-scoped Bandwidth Dashboard permission to existing peer roles")]
    public class Migration4880 : Migration
    {
        /// <summary>
        /// Same delete, copy, fill order as 4879, for the BandwidthReport page. The first delete
        /// makes re-runs rebuild the rows rather than duplicate them.
        /// </summary>
        public override void Up()
        {
            // NULL and empty Control are both treated as the None grant. Roles left without a
            // 'customer' row receive AccessType 0.
            Execute.Sql(
@"
DELETE FROM [dbo].[PeerRoleModules] WHERE [Page] = N'BandwidthReport' AND ([Control] = N'customer');

INSERT INTO [dbo].[PeerRoleModules] (PeerRoleId, Page, Control, AccessType)
SELECT PeerRoleId, N'BandwidthReport', N'customer', AccessType
FROM [dbo].[PeerRoleModules]
WHERE [Page] = N'BandwidthReport' AND ([Control] IS NULL OR [Control] = N'');

INSERT INTO [dbo].[PeerRoleModules] (PeerRoleId, Page, Control, AccessType)
SELECT [Id], N'BandwidthReport', N'customer', 0
FROM [dbo].[PeerRoles]
WHERE [Id] NOT IN (SELECT PeerRoleId FROM [dbo].[PeerRoleModules] WHERE [Page] = N'BandwidthReport' AND [Control] = N'customer');
");
        }

        /// <summary>
        /// Down is empty, so rollback does not remove the granted rows.
        /// </summary>
        public override void Down()
        {
        }
    }
}
