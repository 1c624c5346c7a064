/*
 * Replaces the CheckActorPackageRights function and the GetAuditLogCustomers procedure by running
 * one SQL script when the migration is applied. The function passes an actor of -1, a null or
 * non-positive package id, or a package with no Packages row. Package 1 also requires the actor to
 * be a user with RoleID 1. Otherwise the decision goes to CheckActorUserRights for the package
 * owner. The procedure returns two result sets: an IsAdmin flag, then the users the caller may
 * see.
 */
using System;
using System.ComponentModel;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4116, "#10823 Reseller can not look at Audit Log page")]
    public class Migration4116 : Migration
    {
        private const string Sql = @"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'CheckActorPackageRights')
DROP FUNCTION [dbo].[CheckActorPackageRights]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE FUNCTION [dbo].[CheckActorPackageRights]
(
	@ActorID int,
	@PackageID int
)
RETURNS bit
AS
BEGIN

IF @ActorID = -1 
    OR @PackageID IS NULL OR @PackageID < 1 -- unexisting package
RETURN 1

-- check if this is a 'system' package
IF @PackageID = 1
BEGIN
	IF NOT EXISTS (SELECT UserID FROM Users
	WHERE UserID = @ActorID AND RoleID = 1) -- The administrator's peer in the role must also have access to the package
	RETURN 0
END

-- get package owner
DECLARE @UserID int
SELECT @UserID = UserID FROM Packages
WHERE PackageID = @PackageID

IF @UserID IS NULL
RETURN 1 -- unexisting package

-- check user
RETURN dbo.CheckActorUserRights(@ActorID, @UserID)

RETURN 0
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAuditLogCustomers') DROP PROCEDURE [dbo].[GetAuditLogCustomers]
GO
CREATE PROCEDURE [dbo].[GetAuditLogCustomers]
(
	@UserID int
)
AS
EXEC OpenCYNEDEXKey

DECLARE @AdminUserID int
SELECT @AdminUserID = (SELECT TOP 1 UserID FROM UsersDecrypted WHERE RoleID = 1 AND IsPeer = 0)
DECLARE @IsAdminUser bit
SELECT @IsAdminUser = 0
IF @UserID = @AdminUserID SELECT @IsAdminUser = 1

SELECT @IsAdminUser AS IsAdmin;

IF @IsAdminUser = 1
BEGIN
	SELECT
		UserID,
		CASE ISNULL(FullName, '')
			WHEN '' THEN ISNULL(UserName, '')
			ELSE ISNULL(UserName, '') + ' - ' + FullName
		END DisplayName,
		IsPeer
	FROM dbo.UsersDecrypted
	ORDER BY IsPeer, DisplayName
END
ELSE
BEGIN
	SELECT
		U.UserID,
		CASE ISNULL(U.FullName, '')
			WHEN '' THEN ISNULL(U.UserName, '')
			ELSE ISNULL(U.UserName, '') + ' - ' + U.FullName
		END DisplayName,
		IsPeer
	FROM dbo.UsersDecrypted AS U
	INNER JOIN
	UsersTree(@UserID, 1) UsersTree ON UsersTree.UserId = U.UserId
	ORDER BY IsPeer, DisplayName
END

EXEC CloseCYNEDEXKey
RETURN
GO
";
        public override void Up()
        {
            this.Execute.Sql(Sql);
        }

        public override void Down()
        {
            // Down throws, so migrating below version 4116 fails and the previous definitions are
            // not restored.
            throw new NotImplementedException();
        }
    }
}
