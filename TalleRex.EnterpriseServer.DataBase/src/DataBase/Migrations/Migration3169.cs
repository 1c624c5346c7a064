using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3169, "#3584. Privileged Access Management - Ability to review existing/past requests.")]
    public class Migration3169 : Migration
    {
        public override void Up()
        {
            // Sorting: an empty @SortColumn becomes 'pam.[CreatedDate] DESC'. A trailing ' DESC'
            // or ' ASC', in any case, is cut off and kept as the direction. The rest is rebuilt
            // through PARSENAME and QUOTENAME, so 'pam.[CreatedDate] DESC' yields
            // '[pam].[CreatedDate] DESC'. Paging: rows are numbered in that order, and rows
            // @StartRow + 1 to @StartRow + @MaximumRows are kept. With StartRow 20 and MaximumRows
            // 10, that means rows 21 to 30. The final SELECT sorts again, since joining @Items
            // carries no row order. The customer and updater joins are LEFT joins, so requests
            // lacking either still appear, with NULL names.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPAMRequestsPaged')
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

	SELECT @ActorId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId

	DECLARE @condition nvarchar(700)
	DECLARE @OrderSortColumn nvarchar(300)
	DECLARE @SortDirection nvarchar(5)
	SET @condition = '(@UserId = 0 OR pam.[AccessUserId] = @UserId) AND (@AccessStatusId = 0 OR pam.[AccessStatus] = @AccessStatusId)'

	IF @FilterValue <> '' AND @FilterValue IS NOT NULL
	BEGIN
		IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
			SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 1)), QUOTENAME(@FilterColumn)) + ' LIKE @FilterValue'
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

	SET @SortDirection = ''
	SET @SortColumn = RTRIM(LTRIM(@SortColumn))
	IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
	BEGIN
		SET @SortDirection = ' DESC'
		SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
	END
	ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
	BEGIN
		SET @SortDirection = ' ASC'
		SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
	END

	SET @OrderSortColumn = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + ISNULL(QUOTENAME(PARSENAME(@SortColumn, 1)), QUOTENAME(@SortColumn)) + @SortDirection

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
		ORDER BY ' + @OrderSortColumn

	exec sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50), @AccessStatusId int', @ActorId, @UserId, @StartRow, @MaximumRows, @FilterValue, @AccessStatusId

	EXEC CloseCYNEDEXKey
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPAMRequestShadowGroupsByRequestIds')
DROP PROCEDURE [dbo].[GetPAMRequestShadowGroupsByRequestIds]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetPAMRequestShadowGroupsByRequestIds]	
(
	@Ids nvarchar(max)
)
AS

BEGIN
	SELECT DISTINCT [Id]
		,[PAMRequestId]
		,[GroupId]
		,[DisplayNameHistory]
	FROM [dbo].[PAMRequestShadowGroup]
	WHERE [PAMRequestId] IN (SELECT [Value] FROM GetStringValues(@Ids, ','))
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPAMAccessUserActionsHistoryPaged')
DROP PROCEDURE [dbo].[GetPAMAccessUserActionsHistoryPaged]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetPAMAccessUserActionsHistoryPaged]	
(
	@ActorId int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@UserId int,
	@ActionId int
)
AS

BEGIN
	EXEC OpenCYNEDEXKey

	SELECT @ActorId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId

	DECLARE @condition nvarchar(700)
	DECLARE @OrderSortColumn nvarchar(300)
	DECLARE @SortDirection nvarchar(5)
	SET @condition = '(@UserId = 0 OR pam.[AccessUserId] = @UserId) AND (@ActionId = 0 OR pam.[ActionId] = @ActionId)'

	IF @FilterValue <> '' AND @FilterValue IS NOT NULL
	BEGIN
		IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
			SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 1)), QUOTENAME(@FilterColumn)) + ' LIKE @FilterValue'
		ELSE
			IF @FilterValue <> ''
			BEGIN
					SET @condition = @condition + '
						AND (pam.ShadowGroupDisplayName LIKE @FilterValue

						OR ua.UserName LIKE @FilterValue
						OR ua.Email LIKE @FilterValue
						OR ua.PAMIdentity LIKE @FilterValue) '
			END
	END

	IF @SortColumn IS NULL OR @SortColumn = ''
	SET @SortColumn = 'pam.[CreatedDate] DESC'

	SET @SortDirection = ''
	SET @SortColumn = RTRIM(LTRIM(@SortColumn))
	IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
	BEGIN
		SET @SortDirection = ' DESC'
		SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
	END
	ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
	BEGIN
		SET @SortDirection = ' ASC'
		SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
	END

	SET @OrderSortColumn = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + ISNULL(QUOTENAME(PARSENAME(@SortColumn, 1)), QUOTENAME(@SortColumn)) + @SortDirection

	DECLARE @fromSql nvarchar(700)
	SET @fromSql = '
	FROM PrivilegedAccessManagementRequestHistory pam
	INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON pam.AccessUserID=UsersTree.UserId
	INNER JOIN UsersDecrypted AS ua ON pam.AccessUserID = ua.UserId'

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
		pam.[Id]
		,pam.[AccessUserId]
		,pam.[GroupId]
		,pam.[ShadowGroup]
		,pam.[ShadowGroupDisplayName]
		,pam.[Comments]
		,pam.[ActionId]
		,pam.[CreatedBy]
		,pam.[CreatedByFullName]
		,pam.[CreatedDate]

		,ua.UserName AS [AccessUserUsername]
		,ua.Email AS [AccessUserEmail]
		,ua.PAMIdentity AS [AccessUserPAMIdentity]
	' +	@fromSql +'
		JOIN @Items I ON I.ID = pam.[ID]
		ORDER BY ' + @OrderSortColumn

	exec sp_executesql @sql, N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50), @ActionId int', @ActorId, @UserId, @StartRow, @MaximumRows, @FilterValue, @ActionId

	EXEC CloseCYNEDEXKey
END
GO");
        }
        public override void Down()
        {
        }
    }
}
