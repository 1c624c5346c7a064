using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Users.RoleID = 1 is treated as administrator here.
	/// </summary>
	[Migration(4954, "PeerPerm.AiApiKeys: ticked for administrator-owned peer roles, unticked for the rest")]
	public class Migration4954 : Migration
	{
		/// <summary>
		/// Inner join: a peer role whose owner has no Users row gets no row at all, not even the 0
		/// row.
		/// </summary>
		public override void Up()
		{
			// Every peer role gets one AiApiKeys row with an empty Control: full control (50) when
			// the owning user is an administrator (Users.RoleID = 1), no access (0) otherwise.
			Execute.Sql(@"
DELETE FROM [dbo].[PeerRoleModules] WHERE [Page] = N'AiApiKeys' AND [Control] = N'';

INSERT INTO [dbo].[PeerRoleModules] (PeerRoleId, Page, Control, AccessType)
SELECT R.[ID], N'AiApiKeys', N'', CASE WHEN U.[RoleID] = 1 THEN 50 ELSE 0 END
FROM [dbo].[PeerRoles] R
JOIN [dbo].[Users] U ON U.[UserID] = R.[OwnerUserId];
");
		}

		public override void Down() => throw new NotImplementedException();
	}
}
