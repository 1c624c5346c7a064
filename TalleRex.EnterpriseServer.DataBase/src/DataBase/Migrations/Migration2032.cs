/*
 * Recreates the ChangeUserCreatedAndChangedDates procedure, which overwrites a user's Created and
 * Changed columns with the values passed in once CanUpdateUserDetails allows the actor.
 */
using System;
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2032, "Created and Changed Dates of users records")]
    public class Migration2032 : Migration
    {
        public override void Up()
        {
            // The drop ends with GO because CREATE PROCEDURE must start its own batch. A denied
            // actor gets a silent return, not an error.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'ChangeUserCreatedAndChangedDates')
DROP PROCEDURE ChangeUserCreatedAndChangedDates
GO


/****** Object:  StoredProcedure [dbo].[ChangeUserCreatedAndChangedDates]    Script Date: 2/17/2019 12:41:44 PM ******/
SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[ChangeUserCreatedAndChangedDates]
(
	@ActorID int,
	@UserID int,
	@CreatedDate datetime,
	@ChangedDate datetime
)
AS


IF dbo.CanUpdateUserDetails(@ActorID, @UserID) = 0
RETURN

UPDATE Users
SET Created = @CreatedDate, Changed = @ChangedDate
WHERE UserID = @UserID

RETURN
GO
                ");
        }

        public override void Down()
        {
        }
    }
}
