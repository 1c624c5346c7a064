/*
 * Recreates the ChangeUserUsername procedure, which renames a user only when CanUpdateUserDetails
 * returns nonzero for the acting user and the target.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2039, "Update username for Users")]
	public class Migration2039 : Migration
	{

		public override void Up()
		{
			// Dropping first lets the script rerun; GO splits it into batches because CREATE
			// PROCEDURE must begin its own batch.
			Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'ChangeUserUsername')
DROP PROCEDURE ChangeUserUsername
GO


SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[ChangeUserUsername]
(
	@ActorID int,
	@UserID int,
	@Username nvarchar(50)
)
AS

IF dbo.CanUpdateUserDetails(@ActorID, @UserID) = 0
RETURN

UPDATE Users
SET Username = @Username
WHERE UserID = @UserID

RETURN
GO");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
