/*
 * Drops the DestServerUrl column from Servers if it is there. It then redefines UpdateServer,
 * GetServer, GetServerByName and GetServerInternal with the same parameters and columns as
 * Migration3129 has, minus DestServerUrl. Down throws, so this version cannot be rolled back.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// The version number comes from the ReleaseDbVersion value Release3133 rather than from a
	/// literal.
	/// </summary>
	[Migration((long)ReleaseDbVersion.Release3133, "#3455: Installer - updating Server to .NET Core - fix1")]
	public class Migration3133 : Migration
	{

		public override void Up()
		{
			// The drop is guarded by an information_schema check, so it is skipped on a database
			// that never had the column. The procedures must be redefined in the same script,
			// because the versions that read or write DestServerUrl fail once the column is gone.
			// UpdateServer loses its @DestServerUrl parameter, so a caller that still passes it
			// gets an error from SQL Server. The PrimaryGroupID 0-to-NULL rule and the admin
			// filter stay as before.
			Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'Servers' AND COLUMN_NAME='DestServerUrl')
BEGIN
	ALTER TABLE Servers DROP COLUMN DestServerUrl;
END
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

		public override void Down()
		{
			// Migrating down below this version stops here with NotSupportedException.
			throw new System.NotSupportedException();
		}
	}
}
