/*
 * Adds an ExpirationDate to every privileged access request row and rebuilds the request
 * procedures around it. Existing rows are backfilled and the column is then made NOT NULL.
 * Requests still in status 1 past that time are moved to status 4 by UpdateExpiredPAMRequests. The
 * paged list, by-guid and by-access-user lookups each run that procedure before reading, so their
 * results reflect expiry as of the call. Each procedure is dropped if present and then created, so
 * the script runs whether or not an earlier copy exists.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// FluentMigrator runs migrations in ascending version order and records 3170 once Up succeeds,
	/// so this script runs once per database.
	/// </summary>
	[FluentMigrator.Migration(3170, "#4171. Documentation and PAM Requets links - Expiration.")]
	public class Migration3170 : FluentMigrator.Migration
	{
		/// <summary>
		/// The column is added as nullable, then filled, then tightened, because a NOT NULL column
		/// without a default cannot be added to a table that already has rows. The GO between the
		/// steps starts a new batch, so the later UPDATE can compile against the new column. The
		/// backfill touches only NULL rows, so a rerun keeps earlier values. For example, a request
		/// created at 08:00 gets an ExpirationDate of 20:00 the same day.
		/// </summary>
		public override void Up()
		{
			// AddPrivilegedAccessManagementRequest stamps CreatedDate from the server clock,
			// leaves Comment and the Updated fields NULL, and returns the new identity through
			// @Id. GetPAMRequestsPaged swaps a peer actor for its owner and builds dynamic SQL.
			// The filter value goes in as a parameter, while the filter column and sort text are
			// spliced into the string. Its first result set is the total count and the second is
			// the page: StartRow 20 with MaximumRows 10 gives rows 21 to 30. The
			// by-user-id-and-status procedure is dropped and not recreated. ORDER BY 1 DESC with
			// TOP 1 picks the highest Id.
			Execute.Sql(@"IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ExpirationDate' AND Object_ID = Object_ID(N'dbo.PrivilegedAccessManagementRequest'))
BEGIN
	ALTER TABLE [dbo].[PrivilegedAccessManagementRequest]
	ADD ExpirationDate datetime NULL
END
GO

IF EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ExpirationDate' AND Object_ID = Object_ID(N'dbo.PrivilegedAccessManagementRequest'))
BEGIN
	UPDATE [dbo].[PrivilegedAccessManagementRequest]
	SET ExpirationDate = DATEADD(HOUR, 12, CreatedDate)
	WHERE ExpirationDate is null

	ALTER TABLE [dbo].[PrivilegedAccessManagementRequest]
	ALTER COLUMN ExpirationDate datetime NOT NULL
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddPrivilegedAccessManagementRequest')
DROP PROCEDURE [dbo].[AddPrivilegedAccessManagementRequest]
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
	@ExpirationDate datetime,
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
		   ,[IPAddress]
		   ,[ExpirationDate])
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
		   ,@IPAddress
		   ,@ExpirationDate)

	SET @Id = SCOPE_IDENTITY()
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateExpiredPAMRequests')
DROP PROCEDURE [dbo].[UpdateExpiredPAMRequests]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[UpdateExpiredPAMRequests]
AS
BEGIN
	UPDATE [dbo].[PrivilegedAccessManagementRequest]
	SET AccessStatus = 4,
		UpdatedDate = GETDATE(),
		UpdatedBy = 1,
		Comment = 'Request has been expired.'
	WHERE AccessStatus = 1 AND ExpirationDate < getdate()
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPAMRequestsPaged')
DROP PROCEDURE [dbo].[GetPAMRequestsPaged]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetPAMRequestsPaged]	
(
	@ActorId int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@UserId int,
	@AccessStatusId int
)
AS

BEGIN
	EXEC OpenCYNEDEXKey

	EXEC [dbo].[UpdateExpiredPAMRequests]

	SELECT @ActorId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId

	DECLARE @condition nvarchar(700)
	DECLARE @OrderSortColumn nvarchar(50)
	SET @condition = '(@UserId = 0 OR pam.[AccessUserId] = @UserId) AND (@AccessStatusId = 0 OR pam.[AccessStatus] = @AccessStatusId)'

	IF @FilterValue <> '' AND @FilterValue IS NOT NULL
	BEGIN
		IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
			SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
		ELSE
			IF @FilterValue <> ''
			BEGIN
					SET @condition = @condition + '
						AND (c.UserName LIKE @FilterValue

						OR pam.IPAddress LIKE @FilterValue
						OR pam.ReasonForElevation LIKE @FilterValue

						OR ua.UserName LIKE @FilterValue
						OR ua.Email LIKE @FilterValue
						OR ua.PAMIdentity LIKE @FilterValue) '
			END
	END

	IF @SortColumn IS NULL OR @SortColumn = ''
	SET @SortColumn = 'pam.[CreatedDate] DESC'

	SET @OrderSortColumn = @SortColumn

	DECLARE @fromSql nvarchar(700)
	SET @fromSql = '
	FROM PrivilegedAccessManagementRequest pam
	INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON pam.AccessUserID=UsersTree.UserId
	INNER JOIN UsersDecrypted AS ua ON pam.AccessUserID = ua.UserId
	LEFT JOIN Users c ON pam.CustomerId = c.UserId
	LEFT JOIN UsersDecrypted uaupdatedby ON pam.UpdatedBy = uaupdatedby.UserId'

	DECLARE @sql nvarchar(3500)

	set @sql = '
	SELECT COUNT(pam.Id) ' + @fromSql + ' WHERE ' + @condition + '

	DECLARE @Items AS TABLE
	(
		ID int
	);

	WITH TempItems AS (
		SELECT ROW_NUMBER() OVER (ORDER BY ' + @OrderSortColumn + ') as Row, pam.[ID] '
		+ @fromSql + ' WHERE ' + @condition + '
	)

	INSERT INTO @Items
	SELECT ID FROM TempItems
	WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

	SELECT 
		pam.Id
		,pam.[AccessTokenGuid]
		,pam.[CustomerId]
		,pam.[AccessUserId]
		,pam.[TimeToLeave]
		,pam.[AccessStatus]
		,pam.[Comment]
		,pam.[CreatedDate]
		,pam.[UpdatedDate]
		,pam.[UpdatedBy]
		,pam.[ReasonForElevation]
		,pam.[IPAddress]

		,c.UserName as [CustomerUsername]
		,ua.UserName AS [AccessUserUsername]
		,ua.Email AS [AccessUserEmail]
		,ua.PAMIdentity AS [AccessUserPAMIdentity]

		,uaupdatedby.UserName AS [UpdatedByUsername]
		,uaupdatedby.Email AS [UpdatedByEmail]
	' +	@fromSql +'
		JOIN @Items I ON I.ID = pam.[ID]
		ORDER BY ' + @SortColumn

	exec sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50), @AccessStatusId int', @ActorId, @UserId, @StartRow, @MaximumRows, @FilterValue, @AccessStatusId

	EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPrivilegedAccessManagementRequestByUserIdAndStatus')
DROP PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByUserIdAndStatus]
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
	EXEC [dbo].[UpdateExpiredPAMRequests]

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
	EXEC [dbo].[UpdateExpiredPAMRequests]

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
GO");
		}

		/// <summary>
		/// Down runs no SQL, so stepping back below this version leaves the column and the
		/// procedures as Up left them.
		/// </summary>
		public override void Down()
		{
		}
	}
}
