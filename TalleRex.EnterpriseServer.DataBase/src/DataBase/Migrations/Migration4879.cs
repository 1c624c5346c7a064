using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Grant customer-scoped Disk Space Dashboard permission to existing peer roles.
    ///
    /// The DiskspaceReport page is scope-gated (ScopeType.Customer) so it can be granted
    /// singly per role/customer, but the existing ScopeType.None grants must convert so
    /// no role loses access: copy the None grants to scope 'customer', then grant
    /// full-access (AccessView) to every role that has neither. Idempotent - safe re-run.
    /// </summary>
    [Migration(4879, "#15430: Grant customer-scoped Disk Space Dashboard permission to existing peer roles")]
    public class Migration4879 : Migration
    {
        /// <summary>
        /// The steps must run in this order. Deleting the 'customer' rows first makes a re-run
        /// rebuild them from the None grants instead of adding duplicates. The copy then keeps each
        /// role's AccessType, and the last insert only reaches roles that still have no 'customer'
        /// row.
        /// </summary>
        public override void Up()
        {
            // A NULL or empty Control counts as the None-scope grant. Roles with no grant at all
            // get AccessType 0.
            Execute.Sql(
@"
DELETE FROM [dbo].[PeerRoleModules] WHERE [Page] = N'DiskspaceReport' AND ([Control] = N'customer');

INSERT INTO [dbo].[PeerRoleModules] (PeerRoleId, Page, Control, AccessType)
SELECT PeerRoleId, N'DiskspaceReport', N'customer', AccessType
FROM [dbo].[PeerRoleModules]
WHERE [Page] = N'DiskspaceReport' AND ([Control] IS NULL OR [Control] = N'');

INSERT INTO [dbo].[PeerRoleModules] (PeerRoleId, Page, Control, AccessType)
SELECT [Id], N'DiskspaceReport', N'customer', 0
FROM [dbo].[PeerRoles]
WHERE [Id] NOT IN (SELECT PeerRoleId FROM [dbo].[PeerRoleModules] WHERE [Page] = N'DiskspaceReport' AND [Control] = N'customer');
");
        }

        /// <summary>
        /// Down is empty, so the customer-scoped rows stay after a rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
