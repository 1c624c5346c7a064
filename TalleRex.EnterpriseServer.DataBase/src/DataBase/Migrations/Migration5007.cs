using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// Adds the PeerPerm.SpaceExchangeServerAllLocationsIpAddressesManage permission.
/// Backfills every existing role, granting it to roles that already have IPAddresses
/// access of level 22 or higher.
/// </summary>
[Migration(5007, "#17767: PeerPerm.SpaceExchangeServerAllLocationsIpAddressesManage")]
public class Migration5007 : Migration
{
	/// <summary>
	/// Deleting first makes the insert rerunnable and gives every role exactly one row. A role
	/// whose page-level IPAddresses row (Control NULL or empty) has AccessType 22 or more gets 50,
	/// any other role gets 0; for example, 22 gives 50 and 21 gives 0.
	/// </summary>
	public override void Up()
	{
		Execute.Sql("""

DELETE FROM [dbo].[PeerRoleModules] WHERE [Page] = N'SpaceExchangeServer' AND [Control] = N'all_locations_ip_addresses_manage';

INSERT INTO [dbo].[PeerRoleModules] (PeerRoleId, Page, Control, AccessType)
SELECT R.[ID], N'SpaceExchangeServer', N'all_locations_ip_addresses_manage',
    CASE WHEN EXISTS (
        SELECT 1 FROM [dbo].[PeerRoleModules] M
        WHERE M.[PeerRoleId] = R.[ID] AND M.[Page] = N'IPAddresses' AND ISNULL(M.[Control], N'') = N'' AND M.[AccessType] >= 22)
    THEN 50 ELSE 0 END
FROM [dbo].[PeerRoles] R;

""");
	}

	/// <summary>
	/// Down throws, so this migration cannot be rolled back through the runner.
	/// </summary>
	public override void Down() => throw new System.NotSupportedException();
}
