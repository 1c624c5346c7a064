/*
 * Adds a nullable IPAddress column to PrivilegedAccessManagementRequest and recreates the four
 * procedures that write or read those rows so that they carry it. The column add is skipped when
 * the column already exists, and each procedure is dropped before it is created, so running the
 * script again does not fail on existing objects. AddPrivilegedAccessManagementRequest inserts a
 * row and returns the new Id through an output parameter. The three Get procedures return the same
 * column list, now ending in IPAddress, looked up by user, by token GUID, or by user and status.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3157, "#3884. PAM - Request Review Page. Add Geolocation data and map")]
public class Migration3157 : Migration
{
    /// <summary>
    /// Up runs one script that FluentMigrator splits on its GO lines. Each CREATE PROCEDURE must
    /// start a batch of its own, and the SET ANSI_NULLS and QUOTED_IDENTIFIER just before it are
    /// stored with the procedure.
    /// </summary>
    public override void Up()
    {
        // New rows get CreatedDate from GETDATE(), with NULL Comment, UpdatedDate and UpdatedBy.
        // The lookup by user takes TOP 1 ordered by the first selected column, Id, so with rows 7
        // and 9 for a user, row 9 is returned. The lookup by user and status sorts by UpdatedDate
        // first, and SQL Server puts NULLs last in a descending sort, so a request that was never
        // updated comes after any updated one, even if it is newer.
        Execute.Sql(@"IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'IPAddress' AND Object_ID = Object_ID(N'dbo.PrivilegedAccessManagementRequest'))
BEGIN
	ALTER TABLE [dbo].[PrivilegedAccessManagementRequest]
	ADD IPAddress varchar(50) NULL
END

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddPrivilegedAccessManagementRequest')
DROP PROCEDURE [dbo].[AddPrivilegedAccessManagementRequest]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[AddPrivilegedAccessManagementRequest]
(
	@AccessTokenGuid uniqueidentifier,
	@CustomerId int,
	@AccessUserId int,
	@TimeToLeave int,
	@AccessStatus int,
	@ReasonForElevation nvarchar(max),
	@IPAddress varchar(50),
	@Id INT OUTPUT
)
AS
BEGIN
	INSERT INTO [dbo].[PrivilegedAccessManagementRequest]
           ([AccessTokenGuid]
		   ,[CustomerId]
           ,[AccessUserId]
		   ,[TimeToLeave] 
           ,[AccessStatus]
           ,[Comment]
           ,[CreatedDate]
           ,[UpdatedDate]
           ,[UpdatedBy]
		   ,[ReasonForElevation]
		   ,[IPAddress])
     VALUES
           (@AccessTokenGuid
		   ,@CustomerId
           ,@AccessUserId
		   ,@TimeToLeave
           ,@AccessStatus
           ,NULL
           ,GETDATE()
           ,NULL
           ,NULL
		   ,@ReasonForElevation
		   ,@IPAddress)

	SET @Id = SCOPE_IDENTITY()
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPrivilegedAccessManagementRequestByAccessUserId')
DROP PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByAccessUserId]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByAccessUserId]
(
	@AccessUserId int
)
AS
BEGIN
	SELECT TOP 1 [Id]
		,[AccessTokenGuid]
		,[CustomerId]
        ,[AccessUserId]
		,[TimeToLeave]
        ,[AccessStatus]
        ,[Comment]
        ,[CreatedDate]
        ,[UpdatedDate]
        ,[UpdatedBy]
		,[ReasonForElevation]
		,[IPAddress]
	FROM [dbo].[PrivilegedAccessManagementRequest]
	WHERE AccessUserId = @AccessUserId
	ORDER BY 1 DESC
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPrivilegedAccessManagementRequestByGuid')
DROP PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByGuid]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByGuid]
(
	@AccessTokenGuid uniqueidentifier
)
AS
BEGIN
	SELECT [Id]
		,[AccessTokenGuid]
		,[CustomerId]
        ,[AccessUserId]
		,[TimeToLeave]
        ,[AccessStatus]
        ,[Comment]
        ,[CreatedDate]
        ,[UpdatedDate]
        ,[UpdatedBy]
		,[ReasonForElevation]
		,[IPAddress]
	FROM [dbo].[PrivilegedAccessManagementRequest]
	WHERE AccessTokenGuid = @AccessTokenGuid
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPrivilegedAccessManagementRequestByUserIdAndStatus')
DROP PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByUserIdAndStatus]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByUserIdAndStatus]
(
	@AccessUserId int,
	@AccessStatus int
)
AS
BEGIN
	SELECT TOP 1 [Id]
		,[AccessTokenGuid]
		,[CustomerId]
        ,[AccessUserId]
		,[TimeToLeave]
        ,[AccessStatus]
        ,[Comment]
        ,[CreatedDate]
        ,[UpdatedDate]
        ,[UpdatedBy]
		,[ReasonForElevation]
		,[IPAddress]
	FROM [dbo].[PrivilegedAccessManagementRequest]
	WHERE AccessUserId = @AccessUserId
	AND [AccessStatus] = @AccessStatus
	ORDER BY UpdatedDate DESC, CreatedDate DESC
END
GO");
    }

    public override void Down()
    {
        // Rollback is not supported, so migrating down past this version throws.
        throw new System.NotSupportedException();
    }
}
