/*
 * Alters CanUpdateUserDetails, the check of whether one user may update another.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2242, "#1804 Edit Peer Account page. Impossible to save the changes..")]
	public class Migration2242 : Migration
	{
		public override void Up()
		{
			// An actor of -1, or one acting on itself, gets 1. A peer gets 0 for its owner, and
			// for a sibling peer unless the owner is 1 or it has RoleId 3 and PeerRoleId 0;
			// otherwise it acts as its owner. The loop walks OwnerID up from the target, returning
			// 1 on reaching the actor and 0 at the chain's end; e.g. target 9 owned by 5 owned by
			// 2 lets actor 2 through on the second step.
			base.Execute.Sql("ALTER FUNCTION [dbo].[CanUpdateUserDetails]\n(\n\t@ActorID int,\n\t@UserID int\n)\nRETURNS bit\nAS\nBEGIN\n\nIF @ActorID = -1\n\tRETURN 1\n\n-- check if the user requests himself\nIF @ActorID = @UserID\n\tRETURN 1\n\nDECLARE @IsPeer bit\nDECLARE @OwnerID int\nDECLARE @RoleId int;\nDECLARE @PeerRoleId int;\n\nSELECT @IsPeer = IsPeer, @OwnerID = OwnerID, @RoleId=RoleId, @PeerRoleId=PeerRoleId FROM Users\nWHERE UserID = @ActorID\n\nIF @IsPeer = 1\nBEGIN\n\t-- check if the peer is trying to update his owner\n\tIF @UserID = @OwnerID\n\t\tRETURN 0\n\n\t-- check if the peer is trying to update his peers\n\tIF EXISTS (SELECT UserID FROM Users\tWHERE IsPeer = 1 AND OwnerID = @OwnerID AND UserID = @UserID)\n\t\tIF @OwnerID != 1 /* Peer of serveradmin can update sibling peers*/ AND NOT (@RoleId=3 AND @PeerRoleId=0) /*customer admin can update sibling peers*/\n\t\t\tRETURN 0\n\n\tSET @ActorID = @OwnerID\nEND\n\nDECLARE @ParentUserID int, @TmpUserID int\nSET @TmpUserID = @UserID\n\nWHILE 10 = 10\nBEGIN\n\n\tSET @ParentUserID = NULL --reset var\n\n\t-- get owner\n\tSELECT\n\t\t@ParentUserID = OwnerID\n\tFROM Users\n\tWHERE UserID = @TmpUserID\n\n\tIF @ParentUserID IS NULL -- the last parent\n\t\tBREAK\n\n\tIF @ParentUserID = @ActorID\n\tRETURN 1\n\n\tSET @TmpUserID = @ParentUserID\nEND\n\nRETURN 0\nEND\nGO");
		}

		public override void Down()
		{
			throw new System.NotImplementedException();
		}
	}
}
