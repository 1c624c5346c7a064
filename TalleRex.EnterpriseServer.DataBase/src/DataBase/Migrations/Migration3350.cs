/*
 * Renames EmailSecurityRoute.DisplayName to Type and redefines the four procedures that add, read,
 * list and update routes so they use [Type]. The rename runs first in its own batch, and every
 * ALTER PROCEDURE after it refers to the new name. Route credentials are written with
 * dbo.NewFieldEncrypt and read back with dbo.NewFieldDecrypt, each inside an OpenCYNEDEXKey and
 * CloseCYNEDEXKey pair.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3350, "#9990: Rename 'DisplayName' column to 'Type' for EmailSecurityRoute table + procedures")]
    public class Migration3350 : Migration
    {
        public override void Up()
        {
            // GetEmailSecurityRoutes returns every route when @UserID is negative. Otherwise a
            // route matches when its UserID, with NULL read as 0, equals @UserID, and
            // @IncludeSystemLevel = 1 also adds routes with no user. For example, @UserID 5 with
            // @IncludeSystemLevel 1 yields user 5's routes plus the NULL or 0 ones, while @UserID
            // 0 yields only those. UpdateEmailSecurityRoute re-encrypts both credentials on every
            // call, so callers pass the plain values each time.
            Execute.Sql(
                @"
EXEC sp_rename 'EmailSecurityRoute.DisplayName', 'Type';
GO

ALTER PROCEDURE [dbo].[AddEmailSecurityRoute]
(
	@ID INT OUTPUT,
	@UserID INT,
	@Name NVARCHAR(255),
	@Type NVARCHAR(255),
	@Route NVARCHAR(MAX),
	@RouteType INT,
	@SmartHostAuthMechanism INT,
	@RequireTls BIT,
	@AuthUsername NVARCHAR(1500),
	@AuthPassword NVARCHAR(1500),
	@Port INT,
	@MaxMessageSize INT
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	INSERT INTO EmailSecurityRoute 
		([UserID],
		[Name],
		[Type],
		[Route],
		RouteType,
		SmartHostAuthMechanism,
		RequireTls,
		AuthUsername,
		AuthPassword,
		Port,
		MaxMessageSize)
	VALUES 
		(@UserID, 
		@Name, 
		@Type,
		@Route,
		@RouteType,
		@SmartHostAuthMechanism,
		@RequireTls,
		dbo.NewFieldEncrypt(@AuthUsername),
		dbo.NewFieldEncrypt(@AuthPassword),
		@Port,
		@MaxMessageSize)
	SET @ID = SCOPE_IDENTITY()

	EXEC CloseCYNEDEXKey
	RETURN @ID
END
GO

ALTER PROCEDURE [dbo].[GetEmailSecurityRoute]
(
	@ID INT
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT TOP 1 
		R.ID, 
		R.UserID, 
		R.Name, 
		R.Type,
		R.Route, 
		U.Username,
		R.RouteType,
		R.SmartHostAuthMechanism,
		R.RequireTls,
		AuthUsername = dbo.NewFieldDecrypt(R.AuthUsername),
		AuthPassword = dbo.NewFieldDecrypt(R.AuthPassword),
		R.Port,
		R.MaxMessageSize
	FROM EmailSecurityRoute AS R
	LEFT JOIN Users U ON R.UserID = U.UserID
	WHERE R.ID = @ID 

	EXEC CloseCYNEDEXKey
END
GO

ALTER PROCEDURE [dbo].[GetEmailSecurityRoutes]
(
	@UserID INT,
	@IncludeSystemLevel BIT
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT 
		R.ID, 
		R.UserID, 
		R.Name,
		R.Type, 
		R.Route, 
		U.Username,
		R.RouteType,
		R.SmartHostAuthMechanism,
		R.RequireTls,
		AuthUsername = dbo.NewFieldDecrypt(R.AuthUsername),
		AuthPassword = dbo.NewFieldDecrypt(R.AuthPassword),
		R.Port,
		R.MaxMessageSize
	FROM EmailSecurityRoute AS R
	LEFT JOIN Users U ON R.UserID = U.UserID
	WHERE (@UserID < 0 OR ISNULL(R.UserID,0) = @UserID) OR (@IncludeSystemLevel = 1 AND ISNULL(R.UserID,0) = 0)

	EXEC CloseCYNEDEXKey
END
GO

ALTER PROCEDURE [dbo].[UpdateEmailSecurityRoute]
(
	@ID INT,
	@UserID INT,
	@Name NVARCHAR(255),
	@Type NVARCHAR(255),
	@Route NVARCHAR(MAX),
	@RouteType INT,
	@SmartHostAuthMechanism INT,
	@RequireTls BIT,
	@AuthUsername NVARCHAR(1500),
	@AuthPassword NVARCHAR(1500),
	@Port INT,
	@MaxMessageSize INT
)
AS
BEGIN

	EXEC OpenCYNEDEXKey

	UPDATE EmailSecurityRoute
	SET
		[UserID] = @UserID, 
		[Name] = @Name, 
		[Type] = @Type,
		[Route] = @Route,
		RouteType = @RouteType,
		SmartHostAuthMechanism = @SmartHostAuthMechanism,
		RequireTls = @RequireTls,
		AuthUsername = dbo.NewFieldEncrypt(@AuthUsername),
		AuthPassword = dbo.NewFieldEncrypt(@AuthPassword),
		Port = @Port,
		MaxMessageSize = @MaxMessageSize
	WHERE [ID] = @ID

	EXEC CloseCYNEDEXKey
END
GO
            "
            );
        }

        /// <summary>
        /// Down throws NotSupportedException, so migrating down cannot reverse the column rename.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
