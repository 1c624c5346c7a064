/*
 * Rebuilds the PeerRoleModules rows for the self_assess and approve_requests controls on the
 * SkillsetSelfService page. Roles with AccessType 2 or higher on the page-level
 * UserAccountPolicySettings row get 50, and every other peer role gets 0.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4946, "#16758: Seed Skillset Self-Assessment and Approve Skillset Update Requests peer permissions")]
	public class Migration4946 : Migration
	{
		public override void Up()
		{
			foreach (var control in new[] { "self_assess", "approve_requests" })
			{
				// Deleting first lets a rerun start over without making duplicates. DISTINCT gives
				// a single row to a role with several qualifying entries. For example, AccessType
				// 1 there yields 0 and AccessType 2 yields 50.
				Execute.Sql($@"
DELETE FROM [dbo].[PeerRoleModules] WHERE [Page] = N'SkillsetSelfService' AND [Control] = N'{control}';

INSERT INTO [dbo].[PeerRoleModules] (PeerRoleId, Page, Control, AccessType)
SELECT DISTINCT PeerRoleId, N'SkillsetSelfService', N'{control}', 50
FROM [dbo].[PeerRoleModules]
WHERE [Page] = N'UserAccountPolicySettings' AND ([Control] IS NULL OR [Control] = N'') AND [AccessType] >= 2;

INSERT INTO [dbo].[PeerRoleModules] (PeerRoleId, Page, Control, AccessType)
SELECT [Id], N'SkillsetSelfService', N'{control}', 0
FROM [dbo].[PeerRoles]
WHERE [Id] NOT IN (SELECT PeerRoleId FROM [dbo].[PeerRoleModules] WHERE [Page] = N'SkillsetSelfService' AND [Control] = N'{control}');
");
			}
		}

		public override void Down() => throw new NotImplementedException();
	}
}
