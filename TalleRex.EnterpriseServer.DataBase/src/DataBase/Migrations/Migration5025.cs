/*
 * Up sends one SQL script in three batches separated by GO. The first batch adds the three indexes
 * only together with the table, so a second run skips both. The copy batch adds nothing once the
 * table holds any row. The procedure fills #Rows from both sources, deletes the rows the search
 * rejects, returns their count, then a second result set with one page: StartRow 20 and
 * MaximumRows 10 give rows 21 to 30. A SortColumn with no direction gets ' ASC', and a value no
 * CASE arm matches leaves only the order CreatedDate DESC, RowType, Id DESC.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    // Access requests: creates the DocumentationAccessRequests history table and fills it once, while it is still
    // empty, from the AccessItems rows that raised a request. It then (re)creates GetAccessRequestsPaged, which pages
    // Privileged Access requests and documentation requests together with search, filters and sorting.
    [Migration(5025, "#18167 Access Requests: DocumentationAccessRequests history, GetAccessRequestsPaged")]
    public class Migration5025 : Migration
    {
        public override void Up()
        {
            // Documentation rows get values in the Privileged Access columns. ViewHours 2 becomes
            // TimeToLeave 7200 seconds, a negative value becomes -1, and NULL or 0 becomes 0. A
            // pending request (Status 1) reports 4 once ExpiresDateUtc has passed, and 5 when no
            // AccessItems row with AccessStatus 1 exists for the same record and requester.
            // CurrentAccessStatus is 1 unless the request is approved. With ViewHours 2 and a
            // review at 10:00 UTC it becomes 4 from 12:00. It is 3, or 4 when ViewHours is NULL,
            // when no AccessItems row with AccessStatus 2 exists, and 2 otherwise. Dates are
            // shifted by the server's UTC offset.
            Execute.Sql(@"
IF OBJECT_ID(N'[dbo].[DocumentationAccessRequests]', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[DocumentationAccessRequests]
    (
        [Id]                 int IDENTITY(1,1) NOT NULL CONSTRAINT [PK_DocumentationAccessRequests] PRIMARY KEY CLUSTERED,
        [LinkedItemType]     int           NOT NULL,
        [LinkedItemId]       int           NOT NULL,
        [AccessItemId]       int           NULL,
        [OwnerUserId]        int           NULL,
        [OwnerUsername]      nvarchar(50)  NULL,
        [ItemName]           nvarchar(max) NULL,
        [RequesterUserId]    int           NOT NULL,
        [RequesterUsername]  nvarchar(50)  NULL,
        [Reason]             nvarchar(max) NULL,
        [IPAddress]          varchar(50)   NULL,
        [CreatedDateUtc]     datetime      NOT NULL,
        [ExpiresDateUtc]     datetime      NULL,
        [Status]             int           NOT NULL,
        [ReviewedBy]         int           NULL,
        [ReviewedByUsername] nvarchar(50)  NULL,
        [ReviewedDateUtc]    datetime      NULL,
        [ReviewComment]      nvarchar(max) NULL,
        [ViewHours]          int           NULL
    );

    CREATE NONCLUSTERED INDEX [IX_DocumentationAccessRequests_Request]
        ON [dbo].[DocumentationAccessRequests] ([LinkedItemType], [LinkedItemId], [RequesterUserId])
        INCLUDE ([Status]);

    CREATE NONCLUSTERED INDEX [IX_DocumentationAccessRequests_Status]
        ON [dbo].[DocumentationAccessRequests] ([Status], [ExpiresDateUtc])
        INCLUDE ([OwnerUserId], [LinkedItemType], [LinkedItemId], [RequesterUserId]);

    CREATE NONCLUSTERED INDEX [IX_DocumentationAccessRequests_Owner]
        ON [dbo].[DocumentationAccessRequests] ([OwnerUserId]);
END
GO

IF NOT EXISTS (SELECT 1 FROM [dbo].[DocumentationAccessRequests])
BEGIN
    INSERT INTO [dbo].[DocumentationAccessRequests]
        ([LinkedItemType], [LinkedItemId], [AccessItemId], [OwnerUserId], [OwnerUsername], [ItemName],
         [RequesterUserId], [RequesterUsername], [Reason], [IPAddress], [CreatedDateUtc], [ExpiresDateUtc], [Status],
         [ReviewedBy], [ReviewedByUsername], [ReviewedDateUtc], [ReviewComment], [ViewHours])
    SELECT
        ai.[LinkedItemType],
        ai.[LinkedItemId],
        ai.[ID],
        item.OwnerUserId,
        ou.[Username],
        item.ItemName,
        ai.[AccessUserId],
        ru.[Username],
        ai.[RequestReason],
        ai.[IPAddress],
        ai.[CreatedDate],
        CASE WHEN ai.[RequestExpirationDateUtc] IS NULL AND ai.[RequestReviewedResult] IS NULL AND ai.[AccessStatus] = 1
             THEN ai.[CreatedDate] ELSE ai.[RequestExpirationDateUtc] END,
        st.[Status],
        CASE WHEN st.[Status] IN (2, 3) THEN COALESCE(ai.[RequestReviewedBy], ai.[UpdatedBy]) END,
        rb.[Username],
        CASE WHEN st.[Status] IN (2, 3) THEN COALESCE(ai.[RequestReviewedDateUtc], ai.[UpdatedDate]) END,
        CASE WHEN st.[Status] = 2 THEN ai.[Comment] END,
        CASE WHEN st.[Status] = 2 THEN ai.[ViewAvaialbleHours] END
    FROM [dbo].[AccessItems] ai
    CROSS APPLY (SELECT CASE
        WHEN ai.[RequestReviewedResult] = 1 THEN 2
        WHEN ai.[RequestReviewedResult] = 0 THEN 3
        WHEN ai.[AccessStatus] = 2 THEN 2
        WHEN ai.[RequestExpirationDateUtc] IS NULL THEN 4
        ELSE 1 END AS [Status]) st
    OUTER APPLY (
        SELECT TOP (1) x.OwnerUserId, x.ItemName FROM (
            SELECT p.[UserId] AS OwnerUserId, CAST(p.[Description] AS nvarchar(max)) AS ItemName
              FROM [dbo].[Passwords] p WHERE ai.[LinkedItemType] = 2 AND p.[ID] = ai.[LinkedItemId]
            UNION ALL
            SELECT c.[UserId], CAST(c.[Description] AS nvarchar(max))
              FROM [dbo].[Certificates] c WHERE ai.[LinkedItemType] = 5 AND c.[ID] = ai.[LinkedItemId]
            UNION ALL
            SELECT n.[UserId], N'Note #' + CAST(n.[ID] AS nvarchar(20))
              FROM [dbo].[Notes] n WHERE ai.[LinkedItemType] = 1 AND n.[ID] = ai.[LinkedItemId]
            UNION ALL
            SELECT a.[UserId], CAST(a.[Name] AS nvarchar(max))
              FROM [dbo].[AssetManagerAssets] a WHERE ai.[LinkedItemType] = 7 AND a.[Id] = ai.[LinkedItemId]
            UNION ALL
            SELECT g.[UserId], CAST(g.[Name] AS nvarchar(max))
              FROM [dbo].[GalleryAlbum] g WHERE ai.[LinkedItemType] = 4 AND g.[Id] = ai.[LinkedItemId]
        ) x
    ) item
    LEFT JOIN [dbo].[Users] ou ON ou.[UserID] = item.OwnerUserId
    LEFT JOIN [dbo].[Users] ru ON ru.[UserID] = ai.[AccessUserId]
    LEFT JOIN [dbo].[Users] rb ON rb.[UserID] = CASE WHEN st.[Status] IN (2, 3)
                                                     THEN COALESCE(ai.[RequestReviewedBy], ai.[UpdatedBy]) END
    WHERE ai.[RequestReason] IS NOT NULL
       OR ai.[RequestExpirationDateUtc] IS NOT NULL
       OR ai.[RequestReviewedResult] IS NOT NULL
       OR ai.[AccessStatus] = 1;
END
GO

CREATE OR ALTER PROCEDURE [dbo].[GetAccessRequestsPaged]
(
    @ActorId int,
    @FilterColumn nvarchar(50) = '',
    @FilterValue nvarchar(50) = '',
    @SortColumn nvarchar(100) = '',
    @StartRow int,
    @MaximumRows int,
    @UserId int = 0,
    @AccessStatusId int = 0,
    @CurrentAccessStatusId int = 0,
    @DateFrom datetime = NULL,
    @DateTo datetime = NULL,
    @CustomerId int = 0,
    @RequestType int = 0
)
AS
BEGIN
    SET NOCOUNT ON;

    EXEC OpenCYNEDEXKey

    EXEC [dbo].[UpdateExpiredPAMRequests]
    EXEC [dbo].[UpdateExpiredPAMCurrentAccessStatus]

    SELECT @ActorId = CASE WHEN IsPeer = 1 THEN OwnerID ELSE @ActorId END FROM Users WHERE UserID = @ActorId

    -- RequestType: 0 = all, 100 = Privileged Access, otherwise the documentation LinkedItemType
    DECLARE @PamType int = 100;
    DECLARE @Now datetime = GETUTCDATE();
    DECLARE @LocalOffsetMinutes int = DATEDIFF(minute, GETUTCDATE(), GETDATE());

    SET @FilterColumn = ISNULL(@FilterColumn, N'');
    IF @FilterValue = N'' SET @FilterValue = NULL;
    SET @SortColumn = LTRIM(RTRIM(ISNULL(@SortColumn, N'')));
    IF @SortColumn <> N'' AND @SortColumn NOT LIKE N'% ASC' AND @SortColumn NOT LIKE N'% DESC'
        SET @SortColumn = @SortColumn + N' ASC';

    DECLARE @Tree TABLE (UserID int PRIMARY KEY);
    INSERT INTO @Tree (UserID) SELECT DISTINCT UserID FROM dbo.UsersTree(@ActorId, 1) WHERE UserID IS NOT NULL;

    DECLARE @CustomerTree TABLE (UserID int PRIMARY KEY);
    IF @CustomerId > 0
        INSERT INTO @CustomerTree (UserID) SELECT DISTINCT UserID FROM dbo.UsersTree(@CustomerId, 1) WHERE UserID IS NOT NULL;

    -- COLLATE DATABASE_DEFAULT: #Rows lives in tempdb, whose collation can differ from this database; without it
    -- CASE pam.Comment / r.Comment in the page query fails with a collation conflict (error 451, dry run 3)
    CREATE TABLE #Rows
    (
        RowType               int            NOT NULL,
        Id                    int            NOT NULL,
        AccessTokenGuid       uniqueidentifier NOT NULL,
        CustomerId            int            NOT NULL,
        AccessUserId          int            NOT NULL,
        TimeToLeave           int            NOT NULL,
        AccessStatus          int            NOT NULL,
        CurrentAccessStatus   int            NOT NULL,
        Comment               nvarchar(max)  COLLATE DATABASE_DEFAULT NULL,
        CreatedDate           datetime       NOT NULL,
        UpdatedDate           datetime       NULL,
        UpdatedBy             int            NULL,
        ReasonForElevation    nvarchar(max)  COLLATE DATABASE_DEFAULT NULL,
        -- nvarchar(max): a value longer than expected must never make the whole page fail with a truncation error
        IPAddress             nvarchar(max)  COLLATE DATABASE_DEFAULT NULL,
        CustomerUsername      nvarchar(max)  COLLATE DATABASE_DEFAULT NULL,
        AccessUserUsername    nvarchar(max)  COLLATE DATABASE_DEFAULT NULL,
        AccessUserEmail       nvarchar(max)  COLLATE DATABASE_DEFAULT NULL,
        AccessUserPAMIdentity nvarchar(max)  COLLATE DATABASE_DEFAULT NULL,
        UpdatedByUsername     nvarchar(max)  COLLATE DATABASE_DEFAULT NULL,
        UpdatedByEmail        nvarchar(max)  COLLATE DATABASE_DEFAULT NULL,
        RequestType           int            NOT NULL,
        LinkedItemId          int            NOT NULL,
        ItemName              nvarchar(max)  COLLATE DATABASE_DEFAULT NULL
    );

    -- Privileged Access: the same rows and scope as GetPAMRequestsPaged. Like it, the first pass takes no long text
    -- and decrypts nothing: Comment / ReasonForElevation / IPAddress and the encrypted email and PAM identity are read
    -- for every row only when the search or the sort needs them, otherwise only for the page (the production dry runs
    -- took 11-17 s, then 6-9 s, while every one of ~14,000 rows carried them; GetPAMRequestsPaged takes ~0.7 s).
    -- Users instead of UsersDecrypted for the names: the view is Users plus decrypted columns, Username is not encrypted.
    IF @RequestType = 0 OR @RequestType = @PamType
    INSERT INTO #Rows
    SELECT
        1, pam.Id, pam.AccessTokenGuid, pam.CustomerId, pam.AccessUserId, pam.TimeToLeave, pam.AccessStatus,
        pam.CurrentAccessStatus, NULL, pam.CreatedDate, pam.UpdatedDate, pam.UpdatedBy,
        NULL, NULL, c.Username, ua.Username, NULL, NULL,
        uaupdatedby.Username, NULL, @PamType, 0, NULL
    FROM PrivilegedAccessManagementRequest pam
    INNER JOIN @Tree AS UsersTree ON pam.AccessUserID = UsersTree.UserID
    INNER JOIN Users AS ua ON pam.AccessUserID = ua.UserID
    LEFT JOIN Users c ON pam.CustomerId = c.UserID
    LEFT JOIN Users uaupdatedby ON pam.UpdatedBy = uaupdatedby.UserID
    WHERE (@UserId = 0 OR pam.AccessUserId = @UserId)
      AND (@AccessStatusId = 0 OR pam.AccessStatus = @AccessStatusId)
      AND (@CurrentAccessStatusId = 0 OR pam.CurrentAccessStatus = @CurrentAccessStatusId)
      AND (@CustomerId = 0 OR pam.CustomerId IN (SELECT UserID FROM @CustomerTree))
      AND (@DateFrom IS NULL OR CAST(pam.CreatedDate AS DATE) >= @DateFrom)
      AND (@DateTo IS NULL OR CAST(pam.CreatedDate AS DATE) <= @DateTo)
    OPTION (RECOMPILE);

    -- Documentation requests: scoped by the record's owner (a request of a since-deleted technician stays visible)
    IF @RequestType <> @PamType
    INSERT INTO #Rows
    SELECT
        2, h.Id, CAST('00000000-0000-0000-0000-000000000000' AS uniqueidentifier), ISNULL(h.OwnerUserId, 0),
        h.RequesterUserId,
        CASE WHEN h.ViewHours > 0 THEN h.ViewHours * 3600 WHEN h.ViewHours < 0 THEN -1 ELSE 0 END,
        s.RequestStatus, a.AccessState, h.ReviewComment,
        DATEADD(minute, @LocalOffsetMinutes, h.CreatedDateUtc),
        DATEADD(minute, @LocalOffsetMinutes, h.ReviewedDateUtc),
        h.ReviewedBy, h.Reason, h.IPAddress,
        ISNULL(ou.Username, h.OwnerUsername),
        ISNULL(ua.Username, h.RequesterUsername), NULL, NULL,
        ISNULL(ub.Username, h.ReviewedByUsername), NULL,
        h.LinkedItemType, h.LinkedItemId, ISNULL(dbo.CYNEDEXDecryptString(h.ItemName), h.ItemName)
    FROM DocumentationAccessRequests h
    INNER JOIN @Tree AS UsersTree ON h.OwnerUserId = UsersTree.UserID
    LEFT JOIN Users ou ON ou.UserID = h.OwnerUserId
    LEFT JOIN Users ua ON ua.UserID = h.RequesterUserId
    LEFT JOIN Users ub ON ub.UserID = h.ReviewedBy
    CROSS APPLY (SELECT CASE
        WHEN h.Status = 1 AND h.ExpiresDateUtc <= @Now THEN 4
        WHEN h.Status = 1 AND NOT EXISTS (SELECT 1 FROM AccessItems ai
                                          WHERE ai.LinkedItemType = h.LinkedItemType AND ai.LinkedItemId = h.LinkedItemId
                                            AND ai.AccessUserId = h.RequesterUserId AND ai.AccessStatus = 1) THEN 5
        ELSE h.Status END AS RequestStatus) s
    CROSS APPLY (SELECT CASE
        WHEN s.RequestStatus <> 2 THEN 1
        WHEN h.ViewHours > 0 AND DATEADD(hour, h.ViewHours, ISNULL(h.ReviewedDateUtc, h.CreatedDateUtc)) <= @Now THEN 4
        WHEN NOT EXISTS (SELECT 1 FROM AccessItems ai
                         WHERE ai.LinkedItemType = h.LinkedItemType AND ai.LinkedItemId = h.LinkedItemId
                           AND ai.AccessUserId = h.RequesterUserId AND ai.AccessStatus = 2)
            THEN CASE WHEN h.ViewHours IS NULL THEN 4 ELSE 3 END
        ELSE 2 END AS AccessState) a
    WHERE (@RequestType = 0 OR h.LinkedItemType = @RequestType)
      AND (@UserId = 0 OR h.RequesterUserId = @UserId)
      AND (@AccessStatusId = 0 OR s.RequestStatus = @AccessStatusId)
      AND (@CurrentAccessStatusId = 0 OR a.AccessState = @CurrentAccessStatusId)
      AND (@CustomerId = 0 OR h.OwnerUserId IN (SELECT UserID FROM @CustomerTree))
      AND (@DateFrom IS NULL OR CAST(DATEADD(minute, @LocalOffsetMinutes, h.CreatedDateUtc) AS DATE) >= @DateFrom)
      AND (@DateTo IS NULL OR CAST(DATEADD(minute, @LocalOffsetMinutes, h.CreatedDateUtc) AS DATE) <= @DateTo)
    OPTION (RECOMPILE);

    -- The long text of the Privileged Access rows, for every row only when the search or the sort reads it
    IF @FilterValue IS NOT NULL
       OR @SortColumn LIKE N'ReasonForElevation %' OR @SortColumn LIKE N'IPAddress %' OR @SortColumn LIKE N'Comment %'
        UPDATE r SET
            r.Comment = pam.Comment,
            r.ReasonForElevation = pam.ReasonForElevation,
            r.IPAddress = pam.IPAddress
        FROM #Rows r
        INNER JOIN PrivilegedAccessManagementRequest pam ON r.RowType = 1 AND pam.Id = r.Id;

    -- The encrypted email and PAM identity, for every row only when the search or the sort reads them; decrypted once
    -- per person (at most the number of users), not once per request
    IF (@FilterValue IS NOT NULL AND @FilterColumn NOT IN (N'CustomerUsername', N'AccessUserUsername',
                                                           N'ReasonForElevation', N'IPAddress', N'Comment', N'ItemName'))
       OR @SortColumn LIKE N'AccessUserEmail %' OR @SortColumn LIKE N'AccessUserPAMIdentity %'
    BEGIN
        CREATE TABLE #People (UserID int PRIMARY KEY, Email nvarchar(max) COLLATE DATABASE_DEFAULT NULL,
                              PAMIdentity nvarchar(max) COLLATE DATABASE_DEFAULT NULL);
        INSERT INTO #People (UserID, Email, PAMIdentity)
        SELECT ud.UserId, ud.Email, ud.PAMIdentity
        FROM UsersDecrypted ud
        WHERE ud.UserId IN (SELECT AccessUserId FROM #Rows);

        UPDATE r SET
            r.AccessUserEmail = p.Email,
            r.AccessUserPAMIdentity = CASE WHEN r.RowType = 1 THEN p.PAMIdentity END
        FROM #Rows r
        INNER JOIN #People p ON p.UserID = r.AccessUserId;

        DROP TABLE #People;
    END

    -- Search: one named column, or (no or unknown column) the same columns GetPAMRequestsPaged searches plus the record name
    DELETE r FROM #Rows r
    WHERE @FilterValue IS NOT NULL AND NOT (
        (@FilterColumn = N'CustomerUsername' AND ISNULL(r.CustomerUsername, N'') LIKE @FilterValue)
     OR (@FilterColumn = N'AccessUserUsername' AND ISNULL(r.AccessUserUsername, N'') LIKE @FilterValue)
     OR (@FilterColumn = N'AccessUserEmail' AND ISNULL(r.AccessUserEmail, N'') LIKE @FilterValue)
     OR (@FilterColumn = N'AccessUserPAMIdentity' AND ISNULL(r.AccessUserPAMIdentity, N'') LIKE @FilterValue)
     OR (@FilterColumn = N'ReasonForElevation' AND ISNULL(r.ReasonForElevation, N'') LIKE @FilterValue)
     OR (@FilterColumn = N'IPAddress' AND ISNULL(r.IPAddress, N'') LIKE @FilterValue)
     OR (@FilterColumn = N'Comment' AND ISNULL(r.Comment, N'') LIKE @FilterValue)
     OR (@FilterColumn = N'ItemName' AND ISNULL(r.ItemName, N'') LIKE @FilterValue)
     OR (@FilterColumn NOT IN (N'CustomerUsername', N'AccessUserUsername', N'AccessUserEmail', N'AccessUserPAMIdentity',
                               N'ReasonForElevation', N'IPAddress', N'Comment', N'ItemName')
         AND (ISNULL(r.CustomerUsername, N'') LIKE @FilterValue
           OR ISNULL(r.IPAddress, N'') LIKE @FilterValue
           OR ISNULL(r.ReasonForElevation, N'') LIKE @FilterValue
           OR ISNULL(r.AccessUserUsername, N'') LIKE @FilterValue
           OR ISNULL(r.AccessUserEmail, N'') LIKE @FilterValue
           OR ISNULL(r.AccessUserPAMIdentity, N'') LIKE @FilterValue
           OR ISNULL(r.ItemName, N'') LIKE @FilterValue)))
    OPTION (RECOMPILE);

    SELECT COUNT(*) FROM #Rows;

    -- The page: row numbers over the keys only, then the page rows get their text and decrypted values
    CREATE TABLE #Page (RowNumber bigint NOT NULL, RowType int NOT NULL, Id int NOT NULL);

    ;WITH Ordered AS (
        SELECT r.RowType, r.Id, ROW_NUMBER() OVER (ORDER BY
            CASE WHEN @SortColumn = N'CustomerUsername ASC' THEN r.CustomerUsername END ASC,
            CASE WHEN @SortColumn = N'CustomerUsername DESC' THEN r.CustomerUsername END DESC,
            CASE WHEN @SortColumn = N'AccessUserUsername ASC' THEN r.AccessUserUsername END ASC,
            CASE WHEN @SortColumn = N'AccessUserUsername DESC' THEN r.AccessUserUsername END DESC,
            CASE WHEN @SortColumn = N'AccessUserEmail ASC' THEN r.AccessUserEmail END ASC,
            CASE WHEN @SortColumn = N'AccessUserEmail DESC' THEN r.AccessUserEmail END DESC,
            CASE WHEN @SortColumn = N'AccessUserPAMIdentity ASC' THEN r.AccessUserPAMIdentity END ASC,
            CASE WHEN @SortColumn = N'AccessUserPAMIdentity DESC' THEN r.AccessUserPAMIdentity END DESC,
            CASE WHEN @SortColumn = N'ItemName ASC' THEN r.ItemName END ASC,
            CASE WHEN @SortColumn = N'ItemName DESC' THEN r.ItemName END DESC,
            CASE WHEN @SortColumn = N'RequestType ASC' THEN r.RequestType END ASC,
            CASE WHEN @SortColumn = N'RequestType DESC' THEN r.RequestType END DESC,
            CASE WHEN @SortColumn = N'TimeToLeave ASC' THEN r.TimeToLeave END ASC,
            CASE WHEN @SortColumn = N'TimeToLeave DESC' THEN r.TimeToLeave END DESC,
            CASE WHEN @SortColumn = N'AccessStatus ASC' THEN r.AccessStatus END ASC,
            CASE WHEN @SortColumn = N'AccessStatus DESC' THEN r.AccessStatus END DESC,
            CASE WHEN @SortColumn = N'CurrentAccessStatus ASC' THEN r.CurrentAccessStatus END ASC,
            CASE WHEN @SortColumn = N'CurrentAccessStatus DESC' THEN r.CurrentAccessStatus END DESC,
            CASE WHEN @SortColumn = N'CreatedDate ASC' THEN r.CreatedDate END ASC,
            CASE WHEN @SortColumn = N'UpdatedDate ASC' THEN r.UpdatedDate END ASC,
            CASE WHEN @SortColumn = N'UpdatedDate DESC' THEN r.UpdatedDate END DESC,
            CASE WHEN @SortColumn = N'ReasonForElevation ASC' THEN r.ReasonForElevation END ASC,
            CASE WHEN @SortColumn = N'ReasonForElevation DESC' THEN r.ReasonForElevation END DESC,
            CASE WHEN @SortColumn = N'IPAddress ASC' THEN r.IPAddress END ASC,
            CASE WHEN @SortColumn = N'IPAddress DESC' THEN r.IPAddress END DESC,
            CASE WHEN @SortColumn = N'Comment ASC' THEN r.Comment END ASC,
            CASE WHEN @SortColumn = N'Comment DESC' THEN r.Comment END DESC,
            r.CreatedDate DESC, r.RowType, r.Id DESC) AS RowNumber
        FROM #Rows r
    )
    INSERT INTO #Page (RowNumber, RowType, Id)
    SELECT RowNumber, RowType, Id
    FROM Ordered
    WHERE RowNumber BETWEEN @StartRow + 1 AND @StartRow + @MaximumRows
    OPTION (RECOMPILE);

    SELECT
        r.Id, r.AccessTokenGuid, r.CustomerId, r.AccessUserId, r.TimeToLeave, r.AccessStatus, r.CurrentAccessStatus,
        CASE WHEN r.RowType = 1 THEN pam.Comment ELSE r.Comment END AS Comment,
        r.CreatedDate, r.UpdatedDate, r.UpdatedBy,
        CASE WHEN r.RowType = 1 THEN pam.ReasonForElevation ELSE r.ReasonForElevation END AS ReasonForElevation,
        CASE WHEN r.RowType = 1 THEN pam.IPAddress ELSE r.IPAddress END AS IPAddress,
        r.CustomerUsername, r.AccessUserUsername,
        ua.Email AS AccessUserEmail,
        CASE WHEN r.RowType = 1 THEN ua.PAMIdentity END AS AccessUserPAMIdentity,
        r.UpdatedByUsername,
        ub.Email AS UpdatedByEmail,
        r.RequestType, r.LinkedItemId, r.ItemName
    FROM #Page p
    INNER JOIN #Rows r ON r.RowType = p.RowType AND r.Id = p.Id
    LEFT JOIN PrivilegedAccessManagementRequest pam ON r.RowType = 1 AND pam.Id = r.Id
    LEFT JOIN UsersDecrypted ua ON ua.UserId = r.AccessUserId
    LEFT JOIN UsersDecrypted ub ON ub.UserId = r.UpdatedBy
    ORDER BY p.RowNumber;

    DROP TABLE #Page;
    DROP TABLE #Rows;

    EXEC CloseCYNEDEXKey
END
GO
");
        }

        /// <summary>
        /// Rolling back through this migration stops here with NotSupportedException, and the
        /// table, its copied rows and the procedure remain.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
