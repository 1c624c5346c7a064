/*
 * Adds a nullable bit column, ADSslEnabled, to the Servers table and rewrites the server stored
 * procedures so that AddServer and UpdateServer write the flag and GetServer, GetServerByName and
 * GetServerInternal return it. All of the SQL runs as one script from Up, split into batches by
 * GO. The column must exist before the procedures that reference it are altered. Down does
 * nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// FluentMigrator orders migrations by the version number 2224 and records it once the
	/// migration is applied, so Up runs once per database.
	/// </summary>
	[Migration(2224, "#1637 LDAPs")]
	public class Migration2224 : Migration
	{
		public override void Up()
		{
			// ALTER PROCEDURE must be the first statement in its batch, which is why each one
			// follows a GO. The column is added only when sys.columns lacks it, so a database that
			// already has it skips the ALTER TABLE. AddServer and UpdateServer store a
			// PrimaryGroupID of 0 as NULL: 0 becomes NULL, while 5 stays 5. AddServer returns the
			// new key through SCOPE_IDENTITY. GetServer and GetServerByName return rows only when
			// CheckIsUserAdmin gives 1 for the actor, and an empty set otherwise.
			Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE Name = N'ADSslEnabled' AND Object_ID = Object_ID(N'Servers'))
BEGIN
	ALTER TABLE Servers ADD ADSslEnabled bit NULL;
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
		}
	}
}
