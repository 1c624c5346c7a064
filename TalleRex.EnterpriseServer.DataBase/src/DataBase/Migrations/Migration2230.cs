/*
 * Adds two nullable nvarchar(200) columns, ADDomainControllers and ADPrimaryDomainController, to
 * Servers when they are absent. It then rewrites the five server procedures so that AddServer and
 * UpdateServer store the new columns and GetServer, GetServerByName and GetServerInternal return
 * them. These definitions replace the earlier server procedure bodies but keep the ADSslEnabled
 * parameter and column, so that column must already exist. Neither new parameter has a default, so
 * afterwards every caller of AddServer and UpdateServer must pass both.
 */
using System;
using FluentMigrator;
namespace TalleRex.EnterpriseServer.Database.Migrations
{
	/// <summary>
	/// FluentMigrator applies migrations in ascending version order, so this one runs after version
	/// 2224, which added ADSslEnabled.
	/// </summary>
	[Migration(2230,"#1657 Move Domain Controller settings to Server")]
	public class Migration2230 : Migration
	{
		public override void Up()
		{
			// Each column is added in its own batch, guarded by a sys.columns check, so the step
			// can rerun. The ALTERs come after both columns exist because their bodies reference
			// them. ALTER PROCEDURE needs the procedure to exist already and must open its own
			// batch, hence the GO lines. A value longer than 200 characters is cut to fit the
			// nvarchar(200) parameter before it is stored.
			Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE Name = N'ADDomainControllers' AND Object_ID = Object_ID(N'Servers'))
BEGIN
	ALTER TABLE Servers ADD ADDomainControllers nvarchar(200) NULL;
END
GO
IF NOT EXISTS(SELECT * FROM sys.columns WHERE Name = N'ADPrimaryDomainController' AND Object_ID = Object_ID(N'Servers'))
BEGIN
	ALTER TABLE Servers ADD ADPrimaryDomainController nvarchar(200) NULL;
END
GO

ALTER PROCEDURE [dbo].[AddServer]
(
	@ServerID int OUTPUT,
	@ServerName nvarchar(100),
	@ServerUrl nvarchar(100),
	@Password nvarchar(100),
	@Comments ntext,
	@VirtualServer bit,
	@InstantDomainAlias nvarchar(200),
	@PrimaryGroupID int,
	@ADEnabled bit,
	@ADRootDomain nvarchar(200),
	@ADDomainControllers nvarchar(200),
	@ADPrimaryDomainController nvarchar(200),
	@ADSslEnabled bit,
	@ADUsername nvarchar(100),
	@ADPassword nvarchar(100),
	@ADAuthenticationType varchar(50)
)
AS

IF @PrimaryGroupID = 0
SET @PrimaryGroupID = NULL

INSERT INTO Servers
(
	ServerName,
	ServerUrl,
	Password,
	Comments,
	VirtualServer,
	InstantDomainAlias,
	PrimaryGroupID,
	ADEnabled,
	ADRootDomain,
	ADDomainControllers,
	ADPrimaryDomainController,
	ADUsername,
	ADPassword,
	ADAuthenticationType,
	ADSslEnabled
)
VALUES
(
	@ServerName,
	@ServerUrl,
	@Password,
	@Comments,
	@VirtualServer,
	@InstantDomainAlias,
	@PrimaryGroupID,
	@ADEnabled,
	@ADRootDomain,
	@ADDomainControllers,
	@ADPrimaryDomainController,
	@ADUsername,
	@ADPassword,
	@ADAuthenticationType,
	@ADSslEnabled
)

SET @ServerID = SCOPE_IDENTITY()

RETURN
GO

ALTER PROCEDURE [dbo].[UpdateServer]
(
	@ServerID int,
	@ServerName nvarchar(100),
	@ServerUrl nvarchar(100),
	@Password nvarchar(MAX),
	@Comments ntext,
	@InstantDomainAlias nvarchar(200),
	@PrimaryGroupID int,
	@ADEnabled bit,
	@ADRootDomain nvarchar(200),
	@ADDomainControllers nvarchar(200),
	@ADPrimaryDomainController nvarchar(200),
	@ADSslEnabled bit,
	@ADUsername nvarchar(100),
	@ADPassword nvarchar(MAX),
	@ADAuthenticationType varchar(50)
)
AS

IF @PrimaryGroupID = 0
SET @PrimaryGroupID = NULL

UPDATE Servers SET
	ServerName = @ServerName,
	ServerUrl = @ServerUrl,
	Password = @Password,
	Comments = @Comments,
	InstantDomainAlias = @InstantDomainAlias,
	PrimaryGroupID = @PrimaryGroupID,
	ADEnabled = @ADEnabled,
	ADRootDomain = @ADRootDomain,
	ADDomainControllers = @ADDomainControllers,
	ADPrimaryDomainController = @ADPrimaryDomainController,
	ADUsername = @ADUsername,
	ADPassword = @ADPassword,
	ADAuthenticationType = @ADAuthenticationType,
	ADSslEnabled = @ADSslEnabled
WHERE ServerID = @ServerID
RETURN
GO



ALTER PROCEDURE [dbo].[GetServer]
(
	@ActorID int,
	@ServerID int
)
AS
-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorID)

SELECT
	ServerID,
	ServerName,
	ServerUrl,
	Password,
	Comments,
	VirtualServer,
	InstantDomainAlias,
	PrimaryGroupID,
	ADEnabled,
	ADRootDomain,
	ADDomainControllers,
	ADPrimaryDomainController,
	ADUsername,
	ADPassword,
	ADAuthenticationType,
	ADSslEnabled
FROM Servers
WHERE
	ServerID = @ServerID
	AND @IsAdmin = 1

RETURN
GO

ALTER PROCEDURE [dbo].[GetServerByName]
(
	@ActorID int,
	@ServerName nvarchar(100)
)
AS
-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorID)

SELECT
	ServerID,
	ServerName,
	ServerUrl,
	Password,
	Comments,
	VirtualServer,
	InstantDomainAlias,
	PrimaryGroupID,
	ADRootDomain,
	ADDomainControllers,
	ADPrimaryDomainController,
	ADUsername,
	ADPassword,
	ADAuthenticationType,
	ADSslEnabled
FROM Servers
WHERE
	ServerName = @ServerName
	AND @IsAdmin = 1

RETURN
GO



ALTER PROCEDURE [dbo].[GetServerInternal]
(
	@ServerID int
)
AS
SELECT
	ServerID,
	ServerName,
	ServerUrl,
	Password,
	Comments,
	VirtualServer,
	InstantDomainAlias,
	PrimaryGroupID,
	ADEnabled,
	ADRootDomain,
	ADDomainControllers,
	ADPrimaryDomainController,
	ADUsername,
	ADPassword,
	ADAuthenticationType,
	ADSslEnabled
FROM Servers
WHERE
	ServerID = @ServerID

RETURN
GO
");
        }

        /// <summary>
        /// Down throws, so a rollback restores neither the added columns nor the older procedure
        /// bodies.
        /// </summary>
        public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
