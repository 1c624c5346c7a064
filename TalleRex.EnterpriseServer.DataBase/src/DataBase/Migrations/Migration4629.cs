using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Adds MxHosts and EnableSpamExperts to email security routes and redefines the four route
	/// procedures so they write and read both columns.
	/// </summary>
	[Migration(4629, "#13525: [Email Routes] Email Gateway Configuration and Reporting Enhancements (Task 1 – Overview & Email Routes))")]
    public class Migration4629 : Migration
    {
        /// <summary>
        /// The column adds must run before the procedure changes, because the procedures name
        /// MxHosts and EnableSpamExperts and would fail to compile without them.
        /// </summary>
        public override void Up()
        {
		    // Batches are split on GO: ALTER PROCEDURE must start its own batch, and each column
		    // add must commit before a later batch refers to it. The IF NOT EXISTS guards let the
		    // script run again on a database that already has the columns. The procedures must
		    // already exist, since ALTER fails otherwise. Existing routes get EnableSpamExperts =
		    // 0 from the default, and MxHosts stays NULL. In GetEmailSecurityRoutes, a negative
		    // @UserID returns every route, and a NULL UserID counts as 0 (system level).
		    // Credentials are encrypted and decrypted only between OpenCYNEDEXKey and CloseCYNEDEXKey.
		    Execute.Sql(@"
IF NOT EXISTS(SELECT 1 FROM sys.columns 
          WHERE Name = N'MxHosts'
          AND Object_ID = Object_ID(N'dbo.EmailSecurityRoute'))
BEGIN
    ALTER TABLE dbo.EmailSecurityRoute
    ADD MxHosts NVARCHAR(max) NULL
END
GO

IF NOT EXISTS(SELECT 1 FROM sys.columns 
          WHERE Name = N'EnableSpamExperts'
          AND Object_ID = Object_ID(N'dbo.EmailSecurityRoute'))
BEGIN
    ALTER TABLE dbo.EmailSecurityRoute
    ADD EnableSpamExperts BIT NOT NULL DEFAULT(0)
END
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
	@MaxMessageSize INT,
	@MxHosts NVARCHAR(MAX),
	@EnableSpamExperts BIT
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
		MaxMessageSize,
		MxHosts,
		EnableSpamExperts)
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
		@MaxMessageSize,
		@MxHosts,
		@EnableSpamExperts)
	SET @ID = SCOPE_IDENTITY()

	EXEC CloseCYNEDEXKey
	RETURN @ID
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
	@MaxMessageSize INT,
	@MxHosts NVARCHAR(MAX),
	@EnableSpamExperts BIT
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
		MaxMessageSize = @MaxMessageSize,
		MxHosts = @MxHosts,
		EnableSpamExperts = @EnableSpamExperts
	WHERE [ID] = @ID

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
		R.MaxMessageSize,
		R.MxHosts,
		R.EnableSpamExperts
	FROM EmailSecurityRoute AS R
	LEFT JOIN Users U ON R.UserID = U.UserID
	WHERE (@UserID < 0 OR ISNULL(R.UserID,0) = @UserID) OR (@IncludeSystemLevel = 1 AND ISNULL(R.UserID,0) = 0)

	EXEC CloseCYNEDEXKey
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
		R.MaxMessageSize,
		R.MxHosts,
		R.EnableSpamExperts
	FROM EmailSecurityRoute AS R
	LEFT JOIN Users U ON R.UserID = U.UserID
	WHERE R.ID = @ID 

	EXEC CloseCYNEDEXKey
END
GO
");
        }

        /// <summary>
        /// Rollback does nothing: the columns and the new procedure signatures stay in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
