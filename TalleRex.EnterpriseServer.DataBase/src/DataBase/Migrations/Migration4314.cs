/*
 * Drops and recreates the scalar function CheckIsUserAdmin. It returns 1 for UserID -1, and 1 for
 * a Users row with RoleID 1 whose PeerRoleId is null or 0. Every other ID, including one with no
 * row at all, gets 0.
 */
using FluentMigrator;
using System;
using System.Diagnostics.CodeAnalysis;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4314, "#12535: Unable to Add TalleRex Server in Portal on Fresh Installation")]
    public class Migration4314 : Migration
    {
        public override void Up()
        {
            // The GO separators are needed because CREATE FUNCTION must be the first statement in
            // its batch.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'CheckIsUserAdmin')
DROP FUNCTION [dbo].[CheckIsUserAdmin]
GO

CREATE FUNCTION [dbo].[CheckIsUserAdmin]
(
	@UserID int
)
RETURNS bit
AS
BEGIN

    IF @UserID = -1
    RETURN 1

    IF EXISTS (SELECT UserID FROM Users
    WHERE UserID = @UserID AND RoleID = 1 AND (PeerRoleId is null or PeerRoleId = 0)) -- administrator
    RETURN 1

    RETURN 0
END
GO
");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
