/*
 * Alters GetPAMRequestsPaged, which returns the count of privileged-access requests visible to the
 * actor and one sorted page of them. It first runs UpdateExpiredPAMRequests and swaps a peer actor
 * for its owner. It then assembles a WHERE condition and a FROM clause as strings and runs them
 * through sp_executesql with the values passed as parameters. Visibility comes from joining
 * dbo.UsersTree(@ActorId, 1) on the requesting user.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Priveleged Access History - show active users + fixes
    /// </summary>
    [Migration(3275, "#7185: Priveleged Access History - show active users + fixes")]
    public class Migration3275 : Migration
    {
        public override void Up()
        {
            // When a filter value is given without a column, it is matched with LIKE against
            // customer name, IP, reason, and the requester's name, email and PAM identity; the
            // caller supplies any wildcards. The default sort is newest CreatedDate first. Rows
            // are numbered in sort order, and numbers @StartRow+1 through @StartRow+@MaximumRows
            // are kept, so StartRow 20 and MaximumRows 10 give rows 21–30. Their IDs are joined
            // back to fetch the full columns, and the rows are sorted again because the join does
            // not preserve order.
            Execute.Sql(@"ALTER PROCEDURE [dbo].[GetPAMRequestsPaged]	
(
	@ActorId int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@UserId int,
	@AccessStatusId int,
	@IsActive bit = 0
)
AS

BEGIN
	EXEC OpenCYNEDEXKey

	EXEC [dbo].[UpdateExpiredPAMRequests]

	SELECT @ActorId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId

	DECLARE @condition nvarchar(700)
	DECLARE @OrderSortColumn nvarchar(50)
	SET @condition = '(@UserId = 0 OR pam.[AccessUserId] = @UserId) AND (@AccessStatusId = 0 OR pam.[AccessStatus] = @AccessStatusId)'

	IF @IsActive = 1
	BEGIN
		SET @condition = @condition + '
			 AND (pam.[UpdatedDate] is not null and DATEADD(hour,pam.[TimeToLeave]/60/60,pam.[UpdatedDate]) > GETDATE())
		'
	END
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
END");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
