/*
 * Adds a nullable DestServerUrl column to the Servers table and redefines the UpdateServer,
 * GetServer, GetServerByName and GetServerInternal stored procedures so they store and return it.
 * Up sends all of this as one SQL script, with the column added before the procedures that name
 * it. Down refuses to roll back.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// FluentMigrator records 3129 as the applied version once Up succeeds, and the number sets
	/// where this migration runs among the others.
	/// </summary>
	[Migration(3129L, "#3455: Installer - updating Server to .NET Core")]
	public class Migration3129 : Migration
    {

        public override void Up()
        {
            // The column is added only when information_schema shows it missing, so a rerun skips
            // that step. GO ends each batch because ALTER PROCEDURE must be the first statement of
            // its batch, and the column has to exist before a procedure that names it is compiled.
            // UpdateServer turns a PrimaryGroupID of 0 into NULL, so passing 0 clears the group.
            // GetServer and GetServerByName return no row unless CheckIsUserAdmin yields 1 for the
            // actor, while GetServerInternal filters on ServerID alone.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'Servers' AND COLUMN_NAME='DestServerUrl')
BEGIN
	ALTER TABLE Servers ADD DestServerUrl nvarchar(100) NULL;
END
GO

ALTER PROCEDURE [dbo].[UpdateServer]
(
	@ServerID int,
	@ServerName nvarchar(100),
	@ServerUrl nvarchar(100),
	@DestServerUrl nvarchar(100),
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
	DestServerUrl = @DestServerUrl,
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
	DestServerUrl,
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
	DestServerUrl,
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
	DestServerUrl,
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
            // Migrating the database down below this version stops here with
            // NotSupportedException.
            throw new System.NotSupportedException();
        }
    }
}
