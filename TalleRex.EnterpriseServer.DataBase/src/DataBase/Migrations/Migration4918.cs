using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The mapping merges roles: 4 and 6 become 2, and 5 and 7 become 1. It can be rerun, because
    /// no user holds 4 to 7 afterwards.
    /// </summary>
    [Migration(4918, "#15121: Normalise legacy CSR/Helpdesk user roles")]
    public class Migration4918 : Migration
    {
        /// <summary>
        /// Only the RoleID column changes; nothing records which user held which legacy role.
        /// </summary>
        public override void Up()
        {
            // Normalise legacy CSR/Helpdesk user roles into Administrator/Reseller.
            // Non-reversible: rolling back to the pre-change state is impossible.
            Execute.Sql(@"
-- ResellerCSR (4) / ResellerHelpdesk (6) -> Reseller (2)
UPDATE [dbo].[Users] SET [RoleID] = 2 WHERE [RoleID] IN (4, 6);

-- PlatformCSR (5) / PlatformHelpdesk (7) -> Administrator (1)
UPDATE [dbo].[Users] SET [RoleID] = 1 WHERE [RoleID] IN (5, 7);");
        }

        public override void Down()
        {
            // Not reversible: role data mapping is not bijective (1 collides with existing Administrators,
            // 2 with existing Resellers). Restore from backup to undo.
        }
    }
}
