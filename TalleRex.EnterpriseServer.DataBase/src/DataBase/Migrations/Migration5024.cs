/*
 * Replaces the GetPAMRequestsPaged stored procedure, which returns a total count and then one page
 * of privileged access requests visible to an actor. The procedure cleans the filter and sort
 * column names, brings expired requests up to date, and maps a peer actor to its owner. It then
 * builds a WHERE condition and runs three statements through sp_executesql: a count, a numbered
 * list of page ids, and a final select that joins the user details onto those ids. Filter values
 * travel as sp_executesql parameters; only the checked column names and fixed text are joined into
 * the statement.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator records 5024 as this migration's version and runs migrations in version
    /// order.
    /// </summary>
    [Migration(5024, "#18165 Privileged Access History: GetPAMRequestsPaged recompiles per call, final select from page ids")]
    public class Migration5024 : Migration
    {
        /// <summary>
        /// CREATE OR ALTER lets the script replace the procedure whether or not it already exists.
        /// </summary>
        public override void Up()
        {
            // Rows are numbered from StartRow + 1, so StartRow 20 and MaximumRows 10 return rows
            // 21 to 30. For the default sort 'pam.[CreatedDate] DESC', the ID check strips the
            // direction and spaces to get ',pam.[CreatedDate],'. That text does not match
            // '[,.]ID,', so ', pam.[ID] DESC' is appended as the tie-breaker. DateFrom and DateTo
            // are declared as date in the sp_executesql parameter list, so their time part is
            // dropped. Compared against CAST(CreatedDate AS DATE), DateTo therefore takes in the
            // whole of its day. The result sets come back in this order: the count first, then the
            // page rows sorted by their row number.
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
    DECLARE @OrderSortColumn nvarchar(200)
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

    -- #18165: a unique last sort key, so rows with equal sort values keep one order across pages.
    -- SqlSafeSort returns terms as [alias.]column [ASC|DESC] separated by commas; skip it when a term already is ID.
    IF N',' + REPLACE(REPLACE(REPLACE(@SortColumn, N' DESC', N''), N' ASC', N''), N' ', N'') + N',' NOT LIKE N'%[,.]ID,%'
        SET @OrderSortColumn = @OrderSortColumn + ', pam.[ID] DESC'

    DECLARE @fromSql nvarchar(700)
    SET @fromSql = '
    FROM PrivilegedAccessManagementRequest pam
    INNER JOIN dbo.UsersTree(@ActorId, 1) as UsersTree ON pam.AccessUserID=UsersTree.UserId
    INNER JOIN UsersDecrypted AS ua ON pam.AccessUserID = ua.UserId
    LEFT JOIN Users c ON pam.CustomerId = c.UserId
    LEFT JOIN UsersDecrypted uaupdatedby ON pam.UpdatedBy = uaupdatedby.UserId'

    DECLARE @sql nvarchar(max)

    -- #18165: OPTION (RECOMPILE) - the text is the same for every status, a cached plan built for a status with
    -- no rows (Pending) timed out for Approved / All.
    -- CAST to max first: a concatenation of non-max strings is cut at 4000 characters before it is assigned
    SET @sql = CAST(N'' AS nvarchar(max)) + N'
    SELECT COUNT(pam.Id) ' + @fromSql + ' WHERE ' + @condition + '
    OPTION (RECOMPILE);

    DECLARE @Items AS TABLE (ID int, [Row] bigint);

    WITH TempItems AS (
        SELECT ROW_NUMBER() OVER (ORDER BY ' + @OrderSortColumn + ') AS [Row], pam.[ID] '
        + @fromSql + ' WHERE ' + @condition + '
    )
    INSERT INTO @Items (ID, [Row])
    SELECT ID, [Row] FROM TempItems
    WHERE TempItems.[Row] BETWEEN @StartRow + 1 AND @StartRow + @MaximumRows
    OPTION (RECOMPILE);

    -- #18165: start from the page ids; they are already limited by UsersTree and the condition above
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
    FROM @Items I
    INNER JOIN PrivilegedAccessManagementRequest pam ON pam.[ID] = I.ID
    INNER JOIN UsersDecrypted AS ua ON pam.AccessUserID = ua.UserId
    LEFT JOIN Users c ON pam.CustomerId = c.UserId
    LEFT JOIN UsersDecrypted uaupdatedby ON pam.UpdatedBy = uaupdatedby.UserId
    ORDER BY I.[Row]
    OPTION (RECOMPILE);'

    EXEC sp_executesql @sql,
        N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50), @AccessStatusId int, @CurrentAccessStatusId int, @DateFrom date, @DateTo date, @CustomerId int',
        @ActorId, @UserId, @StartRow, @MaximumRows, @FilterValue, @AccessStatusId, @CurrentAccessStatusId, @DateFrom, @DateTo, @CustomerId

    EXEC CloseCYNEDEXKey
END
GO
");
        }

        /// <summary>
        /// Down does nothing, so rolling this migration back leaves the procedure defined by Up in
        /// place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
