/*
 * A FluentMigrator migration whose Up runs one SQL Server script. The script adds a
 * CurrentAccessStatus column to privileged-access requests and backfills it. It also creates a
 * procedure that marks active grants as expired once TimeToLeave seconds have passed since
 * UpdatedDate. GetPAMRequestsPaged and GetPrivilegedAccessManagementRequestByGuid are recreated so
 * that both run UpdateExpiredPAMRequests and then the new expiry procedure before reading, which
 * keeps the status they return current at query time. The paged procedure builds dynamic SQL that
 * returns a total count, then one page of rows filtered by user, both statuses, creation date and
 * free text.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Privileged Access History enhancements
    /// - Adds CurrentAccessStatus column to track actual state (Pending/Approved/Active/Declined/Expired)
    /// - Updates GetPAMRequestsPaged: adds CurrentAccessStatus, adds date range filter,
    ///   supports sorting by all server-side columns, and adds Access Status and Current Access Status filtering
    /// </summary>
    [Migration(4800, "#12353. Privileged Access History. Add CurrentAccessStatus column, update GetPAMRequestsPaged with date filter, full sorting, and Access Status filter")]
    public class Migration4800 : Migration
    {
        /// <summary>
        /// The column and its backfill run only when the column is absent, so a rerun never
        /// reclassifies rows; only approved rows (AccessStatus 2) change, and the rest keep the
        /// default 1. Example: UpdatedDate 10:00 and TimeToLeave 3600 give a deadline of 11:00, so
        /// the row gets 2 at 10:30 and 4 from 11:00, as the check uses &lt;=. A zero UserId or
        /// status id means no filter, and DateTo is compared with CreatedDate cast to a date, so it
        /// covers its whole day. StartRow is a zero-based offset: StartRow 20 with MaximumRows 10
        /// selects rows 21 to 30.
        /// </summary>
        public override void Up()
        {
            // Add CurrentAccessStatus column and backfill existing data
            Execute.Sql(@"IF NOT EXISTS (SELECT NULL FROM sys.columns WHERE [object_id] = OBJECT_ID(N'[dbo].[PrivilegedAccessManagementRequest]') AND [name] = N'CurrentAccessStatus')
BEGIN
    ALTER TABLE [dbo].[PrivilegedAccessManagementRequest] ADD [CurrentAccessStatus] INT NOT NULL DEFAULT 1

    -- Use EXEC so SQL Server parses the UPDATE statements after the column exists
    EXEC(N'
        -- Backfill: Approved rows where TTL has not elapsed yet - Active (2)
        UPDATE [dbo].[PrivilegedAccessManagementRequest]
        SET [CurrentAccessStatus] = 2
        WHERE [AccessStatus] = 2
          AND [UpdatedDate] IS NOT NULL
          AND DATEADD(SECOND, [TimeToLeave], [UpdatedDate]) > GETDATE()

        -- Backfill: Approved rows where TTL already elapsed - Expired (4)
        UPDATE [dbo].[PrivilegedAccessManagementRequest]
        SET [CurrentAccessStatus] = 4
        WHERE [AccessStatus] = 2
          AND ([UpdatedDate] IS NULL OR DATEADD(SECOND, [TimeToLeave], [UpdatedDate]) <= GETDATE())
    ')
END
GO

IF EXISTS (SELECT NULL FROM sys.objects WHERE [object_id] = OBJECT_ID(N'[dbo].[UpdateExpiredPAMCurrentAccessStatus]') AND [type] = 'P')
BEGIN
    DROP PROCEDURE [dbo].[UpdateExpiredPAMCurrentAccessStatus]
END
GO

CREATE PROCEDURE [dbo].[UpdateExpiredPAMCurrentAccessStatus]
AS
BEGIN
    UPDATE [dbo].[PrivilegedAccessManagementRequest]
    SET [CurrentAccessStatus] = 4,
        [UpdatedDate] = GETDATE(),
        [UpdatedBy] = 1,
        [Comment] = 'Access has expired.'
    WHERE [CurrentAccessStatus] = 2
      AND DATEADD(SECOND, [TimeToLeave], [UpdatedDate]) <= GETDATE()
END
GO

IF EXISTS (SELECT NULL FROM sys.objects WHERE [object_id] = OBJECT_ID(N'[dbo].[GetPAMRequestsPaged]') AND [type] = 'P')
BEGIN
    DROP PROCEDURE [dbo].[GetPAMRequestsPaged]
END
GO

CREATE PROCEDURE [dbo].[GetPAMRequestsPaged]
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
    @DateTo datetime = NULL
)
AS
BEGIN
    EXEC OpenCYNEDEXKey

    EXEC [dbo].[UpdateExpiredPAMRequests]
    EXEC [dbo].[UpdateExpiredPAMCurrentAccessStatus]

    SELECT @ActorId = CASE WHEN IsPeer=1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId

    DECLARE @condition nvarchar(1200)
    DECLARE @OrderSortColumn nvarchar(100)
    SET @condition = '(@UserId = 0 OR pam.[AccessUserId] = @UserId) AND (@AccessStatusId = 0 OR pam.[AccessStatus] = @AccessStatusId) AND (@CurrentAccessStatusId = 0 OR pam.[CurrentAccessStatus] = @CurrentAccessStatusId)'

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
        N'@ActorId int, @UserId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50), @AccessStatusId int, @CurrentAccessStatusId int, @DateFrom date, @DateTo date',
        @ActorId, @UserId, @StartRow, @MaximumRows, @FilterValue, @AccessStatusId, @CurrentAccessStatusId, @DateFrom, @DateTo

    EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT NULL FROM sys.objects WHERE [object_id] = OBJECT_ID(N'[dbo].[GetPrivilegedAccessManagementRequestByGuid]') AND [type] = 'P')
BEGIN
    DROP PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByGuid]
END
GO

CREATE PROCEDURE [dbo].[GetPrivilegedAccessManagementRequestByGuid]
(
	@AccessTokenGuid uniqueidentifier
)
AS
BEGIN
    EXEC [dbo].[UpdateExpiredPAMRequests]
    EXEC [dbo].[UpdateExpiredPAMCurrentAccessStatus]

	SELECT [Id]
		,[AccessTokenGuid]
		,[CustomerId]
        ,[AccessUserId]
		,[TimeToLeave]
        ,[AccessStatus]
		,[CurrentAccessStatus]
        ,[Comment]
        ,[CreatedDate]
        ,[UpdatedDate]
        ,[UpdatedBy]
		,[ReasonForElevation]
		,[IPAddress]
	FROM [dbo].[PrivilegedAccessManagementRequest]
	WHERE AccessTokenGuid = @AccessTokenGuid
END
GO");
        }

        /// <summary>
        /// Down is empty, so rolling back leaves the column, its backfilled values and the
        /// recreated procedures in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
