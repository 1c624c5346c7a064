/*
 * Creates or replaces the GetPAMRequestsPaged stored procedure, which returns a total count and
 * then one page of privileged access requests an actor may see, now with a @CustomerId filter. It
 * first passes @FilterColumn and @SortColumn through dbo.SqlSafeColumn and dbo.SqlSafeSort. It
 * then builds the WHERE condition and FROM clause as text and runs both queries in one
 * sp_executesql call, with values passed as parameters. The work sits between OpenCYNEDEXKey and
 * CloseCYNEDEXKey, and the two UpdateExpired procedures run before any reads.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4990, "#17487 Privileged Access History: GetPAMRequestsPaged customer filter")]
    public class Migration4990 : Migration
    {
        public override void Up()
        {
            // SET ANSI_NULLS and QUOTED_IDENTIFIER are stored with the procedure when it is
            // created. A peer actor is replaced by its OwnerID, and UsersTree(@ActorId, 1) then
            // limits rows to access users in that tree. The @UserId, @AccessStatusId,
            // @CurrentAccessStatusId and @CustomerId filters are each skipped when the value is 0.
            // Dates compare against CreatedDate cast to DATE, so a @DateTo day includes the whole
            // day. @FilterValue is used with LIKE as given, so callers supply any wildcards.
            // Without a column, it is matched against six name, email, IP and reason fields.
            Execute.Sql(@"SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE OR ALTER PROCEDURE [dbo].[GetPAMRequestsPaged]
(
    @ActorId int,
    @FilterColumn nvarchar(50) = '',
    @FilterValue nvarchar(50) = '',
    @SortColumn nvarchar(100),
    @StartRow int,
    @MaximumRows int,
    @UserId int,
    @AccessStatusId int,
    @IsActive bit = 0,
    @CurrentAccessStatusId int = 0,
    @DateFrom datetime = NULL,
    @DateTo datetime = NULL,
    @CustomerId int = 0
)
AS
-- Epic 16970 group 4: only real, non-secret columns of the tables this procedure reads reach the dynamic statement
SET @FilterColumn = dbo.SqlSafeColumn(@FilterColumn, N'Users,PrivilegedAccessManagementRequest,UsersDecrypted', N'BEGIN,UsersTree,ua,CustomerUsername,AccessUserUsername,AccessUserEmail,AccessUserPAMIdentity,UpdatedByUsername,UpdatedByEmail')
SET @SortColumn = dbo.SqlSafeSort(@SortColumn, N'Users,PrivilegedAccessManagementRequest,UsersDecrypted', N'BEGIN,UsersTree,ua,CustomerUsername,AccessUserUsername,AccessUserEmail,AccessUserPAMIdentity,UpdatedByUsername,UpdatedByEmail')
BEGIN
    EXEC OpenCYNEDEXKey

    EXEC [dbo].[UpdateExpiredPAMRequests]
    EXEC [dbo].[UpdateExpiredPAMCurrentAccessStatus]

    SELECT @ActorId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId

    DECLARE @condition nvarchar(1200)
    DECLARE @OrderSortColumn nvarchar(100)
    SET @condition = '(@UserId = 0 OR pam.[AccessUserId] = @UserId) AND (@AccessStatusId = 0 OR pam.[AccessStatus] = @AccessStatusId) AND (@CurrentAccessStatusId = 0 OR pam.[CurrentAccessStatus] = @CurrentAccessStatusId)'

    -- #17487: inside a customer, only the requests created inside that customer or an account under it
    IF @CustomerId > 0
        SET @condition = @condition + ' AND pam.[CustomerId] IN (SELECT UserID FROM dbo.UsersTree(@CustomerId, 1))'

    IF @DateFrom IS NOT NULL
        SET @condition = @condition + ' AND CAST(pam.[CreatedDate] AS DATE) >= @DateFrom'
    IF @DateTo IS NOT NULL
        SET @condition = @condition + ' AND CAST(pam.[CreatedDate] AS DATE) <= @DateTo'

    IF @FilterValue <> '' AND @FilterValue IS NOT NULL
    BEGIN
        IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
            SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
        ELSE
            SET @condition = @condition + '
                AND (c.UserName LIKE @FilterValue
                OR pam.IPAddress LIKE @FilterValue
                OR pam.ReasonForElevation LIKE @FilterValue
                OR ua.UserName LIKE @FilterValue
                OR ua.Email LIKE @FilterValue
                OR ua.PAMIdentity LIKE @FilterValue) '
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

    DECLARE @sql nvarchar(4000)

    SET @sql = '
    SELECT COUNT(pam.Id) ' + @fromSql + ' WHERE ' + @condition + '

    DECLARE @Items AS TABLE (ID int);

    WITH TempItems AS (
        SELECT ROW_NUMBER() OVER (ORDER BY ' + @OrderSortColumn + ') AS Row, pam.[ID] '
        + @fromSql + ' WHERE ' + @condition + '
    )
    INSERT INTO @Items
    SELECT ID FROM TempItems
    WHERE TempItems.Row BETWEEN @StartRow + 1 AND @StartRow + @MaximumRows

    SELECT
        pam.Id
        ,pam.[AccessTokenGuid]
        ,pam.[CustomerId]
        ,pam.[AccessUserId]
        ,pam.[TimeToLeave]
        ,pam.[AccessStatus]
        ,pam.[CurrentAccessStatus]
        ,pam.[Comment]
        ,pam.[CreatedDate]
        ,pam.[UpdatedDate]
        ,pam.[UpdatedBy]
        ,pam.[ReasonForElevation]
        ,pam.[IPAddress]
        ,c.UserName AS [CustomerUsername]
        ,ua.UserName AS [AccessUserUsername]
        ,ua.Email AS [AccessUserEmail]
        ,ua.PAMIdentity AS [AccessUserPAMIdentity]
        ,uaupdatedby.UserName AS [UpdatedByUsername]
        ,uaupdatedby.Email AS [UpdatedByEmail]
    ' + @fromSql + '
        JOIN @Items I ON I.ID = pam.[ID]
        ORDER BY ' + @SortColumn

    EXEC sp_executesql @sql,
        N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50), @AccessStatusId int, @CurrentAccessStatusId int, @DateFrom date, @DateTo date, @CustomerId int',
        @ActorId, @UserId, @StartRow, @MaximumRows, @FilterValue, @AccessStatusId, @CurrentAccessStatusId, @DateFrom, @DateTo, @CustomerId

    EXEC CloseCYNEDEXKey
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
