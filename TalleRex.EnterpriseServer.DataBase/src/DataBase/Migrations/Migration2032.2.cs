/*
 * Replaces the stored procedure that lets an actor overwrite a user's Created and Changed
 * timestamps. It runs as a one-way FluentMigrator step.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2032, "Created and Changed Dates of users records")]
    public class Migration2032 : Migration
    {
        public override void Up()
        {
            // The existing procedure is dropped first so that CREATE can run, and the GO lines
            // split the script into batches because CREATE PROCEDURE must start its own batch.
            // When dbo.CanUpdateUserDetails returns 0 for the actor and user pair, the procedure
            // returns without changing anything. Otherwise it sets both dates on the matching
            // Users row.
            Execute.Sql("IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'ChangeUserCreatedAndChangedDates')\n" +
                "DROP PROCEDURE ChangeUserCreatedAndChangedDates\n" +
                "GO\n\n\n" +
                "/****** Object:  StoredProcedure [dbo].[ChangeUserCreatedAndChangedDates]    Script Date: 2/17/2019 12:41:44 PM ******/\n" +
                "SET ANSI_NULLS ON\n" +
                "GO\n\n" +
                "SET QUOTED_IDENTIFIER ON\n" +
                "GO\n\n" +
                "CREATE PROCEDURE [dbo].[ChangeUserCreatedAndChangedDates]\n" +
                "(\n" +
                "	@ActorID int,\n" +
                "	@UserID int,\n" +
                "	@CreatedDate datetime,\n" +
                "	@ChangedDate datetime\n" +
                ")\n" +
                "AS\n\n\n" +
                "IF dbo.CanUpdateUserDetails(@ActorID, @UserID) = 0\n" +
                "RETURN\n\n" +
                "UPDATE Users\n" +
                "SET Created = @CreatedDate, Changed = @ChangedDate\n" +
                "WHERE UserID = @UserID\n\n" +
                "RETURN\n" +
                "GO\n" +
                "                ");
        }

        public override void Down()
        {
            // There is no reverse script, so migrating below version 2032 throws.
            throw new System.NotSupportedException();
        }
    }
}
