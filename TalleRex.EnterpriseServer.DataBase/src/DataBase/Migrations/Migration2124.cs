/*
 * Adds a nullable DisplayName column to dbo.EmailSecurityRoute and recreates the four route
 * procedures so each one writes or returns it: AddEmailSecurityRoute inserts a row and hands back
 * its new ID, UpdateEmailSecurityRoute overwrites a row by ID, GetEmailSecurityRoute reads one
 * row, and GetEmailSecurityRoutes reads a filtered list. The column is added in its own batch
 * ahead of the procedures that name it. Each CREATE PROCEDURE starts a fresh batch after GO, as
 * SQL Server requires.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator runs migrations in order of this number, so this one runs after lower numbers
    /// and before 2125.
    /// </summary>
    [Migration(2124, "Email Security Route. Extended by Display Name")]
    public class Migration2124 : Migration
    {
        /// <summary>
        /// Down throws, so migrating down past 2124 fails instead of removing the column or
        /// procedures.
        /// </summary>
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // Every step checks before it drops or adds, so running the script again on a database
            // that already has DisplayName or these procedures does no harm.
            // GetEmailSecurityRoutes returns every route when @UserID is negative. With
            // @IncludeSystemLevel = 1 it also returns routes whose UserID is NULL or 0. The
            // credential columns are encrypted and decrypted only between OpenCYNEDEXKey and
            // CloseCYNEDEXKey.
            Execute.Sql(@"IF NOT EXISTS(SELECT 1 FROM sys.columns 
          WHERE Name = N'DisplayName'
          AND Object_ID = Object_ID(N'dbo.EmailSecurityRoute'))
BEGIN
    ALTER TABLE dbo.EmailSecurityRoute
	ADD DisplayName nvarchar(255) NULL
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddEmailSecurityRoute')
	DROP PROCEDURE [dbo].[AddEmailSecurityRoute]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[AddEmailSecurityRoute]
(
	@ID INT OUTPUT,
	@UserID INT,
	@Name NVARCHAR(255),
	@DisplayName NVARCHAR(255),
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
		[DisplayName],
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
		@DisplayName,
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


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateEmailSecurityRoute')
	DROP PROCEDURE [dbo].[UpdateEmailSecurityRoute]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[UpdateEmailSecurityRoute]
(
	@ID INT,
	@UserID INT,
	@Name NVARCHAR(255),
	@DisplayName NVARCHAR(255),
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
		[DisplayName] = @DisplayName,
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



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEmailSecurityRoute')
	DROP PROCEDURE [dbo].[GetEmailSecurityRoute]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetEmailSecurityRoute]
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
		R.DisplayName,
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



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEmailSecurityRoutes')
	DROP PROCEDURE [dbo].[GetEmailSecurityRoutes]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetEmailSecurityRoutes]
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
		R.DisplayName, 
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
GO");
        }
    }
}
