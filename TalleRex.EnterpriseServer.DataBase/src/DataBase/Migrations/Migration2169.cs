/*
 * Replaces the GetAuditLogRecordsPaged stored procedure so that audit log pages also return each
 * record's decrypted ExecutionLog. The procedure checks the actor's rights and cleans up and
 * validates the sort expression. It then builds a dynamic SQL batch that fills a numbered table
 * variable with matching record IDs, returns the total count, and returns the requested page
 * joined back to AuditLog and UsersDecrypted. Filter values reach the batch as sp_executesql
 * parameters. Besides fixed literals, only the quoted ORDER BY and the organization item type ID
 * are joined into the SQL text.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2169, "#1452: Audit Log - Filtering is not working. Add ExecutionLog column")]
    public class Migration2169 : Migration
    {
        /// <summary>
        /// Up drops any existing GetAuditLogRecordsPaged and recreates it, and the GO separators
        /// make CREATE PROCEDURE the first statement of its own batch. Inside, null text filters
        /// become '' and null customer filters become 0, which the dynamic WHERE reads as no
        /// filter. The sort text is trimmed, a trailing ASC or DESC is split off, and PARSENAME
        /// must find one or two name parts. The default 'L.StartDate DESC' becomes [L].[StartDate]
        /// DESC, while 'Username' is first prefixed to 'L.Username' and becomes [L].[Username]. A
        /// three-part name raises 'Invalid sort column' and returns after closing the key.
        /// </summary>
        public override void Up()
        {
            // The batch numbers the matches through the IDENTITY ItemPosition column in ORDER BY
            // order, and positions StartRow+1 to StartRow+MaximumRows form the page, so StartRow
            // 20 with MaximumRows 10 gives positions 21 to 30. Two result sets come back: the
            // total match count, then the page rows with ExecutionLog passed through
            // dbo.NewBigFieldDecrypt. Actors without RoleID 1 get an extra clause limiting rows to
            // users under @UserID or to @PackageID. Each set severity flag adds a value to an IN
            // list seeded with -1 (IsInformation adds 0, IsWarning 1, IsError 2), and with no flag
            // set no severity filter is added.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAuditLogRecordsPaged')
DROP PROCEDURE GetAuditLogRecordsPaged
GO
CREATE PROCEDURE [dbo].[GetAuditLogRecordsPaged]
(
	@ActorID int,
	@UserID int,
	@PackageID int,
	@ItemID int,
	@ItemName nvarchar(100),
	@StartDate datetime,
	@EndDate datetime,
	@SourceName varchar(100),
	@TaskName varchar(100),
	@CustomerID int,
	@CustomerOrganizationID int,
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@IsInformation bit,
	@IsWarning bit,
	@IsError bit
)
AS
EXEC OpenCYNEDEXKey


IF dbo.CheckActorUserRights(@ActorID, @UserID) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

DECLARE @OrganizationItemTypeID int
SELECT @OrganizationItemTypeID = ISNULL(ItemTypeID, -1) FROM ServiceItemTypes WHERE DisplayName = 'Organization'

IF @SourceName IS NULL SET @SourceName = ''
IF @TaskName IS NULL SET @TaskName = ''
IF @ItemName IS NULL SET @ItemName = ''
IF @CustomerID IS NULL SET @CustomerID = 0
IF @CustomerOrganizationID IS NULL SET @CustomerOrganizationID = 0

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'L.StartDate DESC'


IF @SortColumn IN ('ItemName', 'Username') SET @SortColumn = 'L.' + @SortColumn

DECLARE @SortDirection nvarchar(5)
SET @SortDirection = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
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

IF PARSENAME(@SortColumn, 1) IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	EXEC CloseCYNEDEXKey
	RETURN
END

DECLARE @OrderBy nvarchar(600)
IF PARSENAME(@SortColumn, 2) IS NULL
	SET @OrderBy = QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection
ELSE
	SET @OrderBy = QUOTENAME(PARSENAME(@SortColumn, 2)) + '.' + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection


DECLARE @sql nvarchar(4000)

DECLARE @IsAdmin bit
SET @IsAdmin = 0
IF EXISTS(SELECT UserID FROM UsersDecrypted WHERE UserID = @ActorID AND RoleID = 1)
SET @IsAdmin = 1

SET @sql = '
DECLARE @EndRow int
SET @EndRow = @StartRow + @MaximumRows
DECLARE @Records TABLE
(
	ItemPosition int IDENTITY(1,1),
	RecordID varchar(32),
	UsernameCustomerOrganization varchar(max)
)
INSERT INTO @Records (RecordID, UsernameCustomerOrganization) 
SELECT
	L.RecordID,
	CASE ISNULL(SI.ItemName, '''')		
		WHEN '''' THEN 
			CASE ISNULL(U.FullName, '''')
				WHEN '''' THEN ISNULL(U.UserName, '''')			
				ELSE ISNULL(U.UserName, '''') + '' / '' + U.FullName
			END
		ELSE
			CASE ISNULL(U.FullName, '''')
				WHEN '''' THEN ISNULL(U.UserName, '''') + '' / / '' + SI.ItemName
				ELSE ISNULL(U.UserName, '''') + '' / '' + U.FullName + '' / '' + SI.ItemName
			END
	END UsernameCustomerOrganization
FROM AuditLog AS L WITH (NOLOCK)
LEFT OUTER JOIN UsersDecrypted AS U ON L.UserID = U.UserID
LEFT OUTER JOIN ServiceItems AS SI ON L.ItemID = SI.ItemID AND SI.ItemTypeID = ' + CAST(@OrganizationItemTypeID AS varchar(max)) + ' 
WHERE L.StartDate BETWEEN @StartDate AND @EndDate
AND ((@SourceName = '''') OR (@SourceName <> '''' AND L.SourceName = @SourceName))
AND ((@TaskName = '''') OR (@TaskName <> '''' AND L.TaskName = @TaskName))
AND ((@ItemID = 0) OR (@ItemID > 0 AND L.ItemID = @ItemID))
AND ((@ItemName = '''') OR (@ItemName <> '''' AND L.ItemName LIKE @ItemName)) 
AND ((@CustomerID = 0) OR (@CustomerID > 0 AND U.UserID = @CustomerID)) 
AND ((@CustomerOrganizationID = 0) OR (@CustomerOrganizationID > 0 AND L.ItemID = @CustomerOrganizationID)) '

IF @IsAdmin = 0
	SET @sql = @sql + '
	AND 
	(
		(
			@PackageID = 0 AND dbo.CheckUserParent(@UserID, L.UserID) = 1 
			OR (L.UserID IS NULL AND @IsAdmin = 1 AND @UserID = 1) 
			OR (L.UserID IS NULL AND dbo.CheckUserParent(@UserID, (SELECT UserID FROM UsersDecrypted Where Username=L.ItemName)) = 1)
		) 
		OR (@PackageID > 0 AND L.PackageID = @PackageID)
	) '

IF @IsInformation = 1 OR @IsWarning = 1 OR @IsError = 1
	SET @sql = @sql + ' AND ( L.SeverityID IN (-1 '

IF @IsInformation = 1
	SET @sql = @sql + ' ,0 '

IF @IsWarning = 1
	SET @sql = @sql + ' ,1 '

IF @IsError = 1
	SET @sql = @sql + ' ,2 '

IF @IsInformation = 1 OR @IsWarning = 1 OR @IsError = 1
	SET @sql = @sql + ' ))'


IF @OrderBy <> '' AND @OrderBy IS NOT NULL
SET @sql = @sql + ' ORDER BY ' + @OrderBy + ' '

SET @sql = @sql + ' SELECT COUNT(RecordID) FROM @Records;
SELECT
	TL.RecordID,
    L.SeverityID,
    L.StartDate,
    L.FinishDate,
    L.ItemID,
    L.SourceName,
    L.TaskName,
    L.ItemName,
	ExecutionLog = dbo.NewBigFieldDecrypt(L.ExecutionLog),
    ISNULL(L.UserID, 0) AS UserID,
	L.Username,
	U.FirstName,
	U.LastName,
	U.FullName,
	TL.UsernameCustomerOrganization,
	ISNULL(U.RoleID, 0) AS RoleID,
	U.Email,
	CASE U.IsPeer
		WHEN 1 THEN U.OwnerID
		ELSE U.UserID
	END EffectiveUserID
FROM @Records AS TL
INNER JOIN AuditLog AS L WITH (NOLOCK) ON TL.RecordID COLLATE Latin1_General_CI_AS = L.RecordID 
LEFT OUTER JOIN UsersDecrypted AS U ON L.UserID = U.UserID 
WHERE TL.ItemPosition BETWEEN @StartRow + 1 AND @EndRow'

exec sp_executesql @sql, N'@TaskName varchar(100), @SourceName varchar(100), @PackageID int, @ItemID int, @ItemName nvarchar(100), @StartDate datetime,
@EndDate datetime, @CustomerID int, @CustomerOrganizationID int, @StartRow int, @MaximumRows int, @UserID int, @ActorID int, @IsInformation bit, @IsWarning bit, @IsError bit, @IsAdmin bit',
@TaskName, @SourceName, @PackageID, @ItemID, @ItemName, @StartDate, @EndDate, @CustomerID, @CustomerOrganizationID, @StartRow, @MaximumRows, @UserID, @ActorID,
@IsInformation, @IsWarning, @IsError, @IsAdmin

EXEC CloseCYNEDEXKey
RETURN");
        }

        /// <summary>
        /// Down is empty, so rolling back this version leaves the new procedure in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
