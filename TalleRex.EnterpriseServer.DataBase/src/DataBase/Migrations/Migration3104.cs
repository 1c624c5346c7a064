/*
 * Recreates GetPeersInvitationsPaged with a caller check. @ActorId must have @UserId within its
 * users tree before any query runs, and user 1 now sees every invitation. Filtering, sorting and
 * paging are unchanged.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3104L, "#3157: Peer invitation is shown for other customer - fix1")]
    public class Migration3104 : Migration
    {
        public override void Up()
        {
            // @UserId 0 is treated as 1. If @UserId isn't in dbo.UsersTree(@ActorId, 1), the
            // procedure raises an error and returns no result sets. With '(@UserId=1 OR U.OwnerId
            // = @UserId)', user 1 skips the owner filter. @ActorId is used only in this check and
            // isn't passed into the dynamic SQL. It is now the first parameter and has no default,
            // so callers that pass arguments by position must add it.
            this.Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPeersInvitationsPaged')
DROP PROCEDURE GetPeersInvitationsPaged
GO

CREATE PROCEDURE [dbo].[GetPeersInvitationsPaged]
(
	@ActorId int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@UserId INT
)
AS
BEGIN
IF @UserId=0 SET @UserId=1;
IF NOT EXISTS (SELECT * FROM dbo.UsersTree(@ActorId, 1) WHERE UserId=@UserId)
BEGIN
	RAISERROR('You are not allowed to access this user', 16, 1);
	RETURN;
END
DECLARE @condition nvarchar(700)
SET @condition = '(@UserId=1 OR U.OwnerId = @UserId)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL					
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(u.Username LIKE @FilterValue OR ud.Username LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'u.Username ASC'

DECLARE @SortField nvarchar(50)
SET @SortField = RTRIM(@SortColumn)
IF UPPER(RIGHT(@SortField, 4)) = ' ASC'
	SET @SortField = RTRIM(LEFT(@SortField, LEN(@SortField) - 4))
ELSE IF UPPER(RIGHT(@SortField, 5)) = ' DESC'
	SET @SortField = RTRIM(LEFT(@SortField, LEN(@SortField) - 5))

IF @SortField = '' OR @SortField LIKE '%[^a-zA-Z0-9_.]%'
	OR (@FilterValue <> '' AND @FilterColumn <> '' AND @FilterColumn LIKE '%[^a-zA-Z0-9_.]%')
BEGIN
	RAISERROR('Invalid sort or filter column', 16, 1);
	RETURN;
END

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM [dbo].[PeerInvitations] peer
INNER JOIN [dbo].[UsersDecrypted] u ON peer.UserId = u.UserId 
INNER JOIN UsersDecrypted ud ON u.OwnerID = ud.UserID'


DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(peer.ID) ' + @fromSql + ' WHERE ' + @condition + '

DECLARE @Items AS TABLE
(
	ID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row, peer.ID '
	+ @fromSql + ' WHERE ' + @condition + '
)

INSERT INTO @Items
SELECT ID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT
	peer.[UserId],
	peer.[InviteCode],
	peer.[CreatedCode],
	peer.[ExpiredCode],
	u.[Username],
	u.[Email],
	u.[PrimaryPhone],
	u.[OwnerID],
	ud.[username] AS ''CustomerName''
' +	@fromSql +'
	JOIN @Items I ON I.ID = peer.ID
	ORDER BY ' + @SortColumn

print @sql
	
EXEC OpenCYNEDEXKey
exec sp_executesql @sql, N'@UserId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@UserId, @StartRow, @MaximumRows, @FilterValue
EXEC CloseCYNEDEXKey

END
GO
");
        }

        /// <summary>
        /// No rollback: Down throws NotSupportedException.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
